// Stand-in for the occurrence calculation of DevExpress.XamarinForms.Scheduler (package not served here): the dates
// on which a recurring appointment falls, as the rule 001's recurrence editor writes describes them.
using System;
using System.Collections.Generic;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    static class RecurrenceCalculator
    {
        /// <summary>
        /// The start times of the occurrences of a series whose pattern starts at <paramref name="patternStart"/>, in
        /// order: each at the pattern's time of day, on or after the pattern's date, as many as
        /// <see cref="IRecurrenceInfo.Range"/> allows (without end, the sequence does not end).
        /// </summary>
        public static IEnumerable<DateTime> GetOccurrenceStarts(IRecurrenceInfo info, DateTime patternStart)
        {
            int count = 0;
            foreach (var date in GetCandidateDates(info, patternStart.Date))
            {
                if (info.Range == RecurrenceRange.OccurrenceCount && count >= Math.Max(1, info.OccurrenceCount))
                {
                    yield break;
                }
                if (info.Range == RecurrenceRange.EndByDate && date > info.End.Date)
                {
                    yield break;
                }
                count++;
                yield return date + patternStart.TimeOfDay;
            }
        }

        static IEnumerable<DateTime> GetCandidateDates(IRecurrenceInfo info, DateTime firstDate)
        {
            int periodicity = Math.Max(1, info.Periodicity);
            var weekDays = info.WeekDays == 0 ? DateTimeHelper.ToWeekDays(firstDate.DayOfWeek) : info.WeekDays;
            switch (info.Type)
            {
                case RecurrenceType.Daily:
                    return weekDays == WeekDays.EveryDay ? EveryNthDay(firstDate, periodicity) : EveryMatchingDay(firstDate, weekDays);
                case RecurrenceType.Weekly:
                    return EveryNthWeek(firstDate, periodicity, weekDays);
                case RecurrenceType.Monthly:
                    return EveryNthMonth(firstDate, periodicity, info, weekDays);
                case RecurrenceType.Yearly:
                    return EveryNthYear(firstDate, periodicity, info, weekDays);
                default:
                    throw new ArgumentOutOfRangeException(nameof(info), info.Type, "Unknown recurrence type.");
            }
        }

        /// <summary>
        /// Every <paramref name="periodicity"/>-th day from the first.
        /// </summary>
        static IEnumerable<DateTime> EveryNthDay(DateTime firstDate, int periodicity)
        {
            for (var date = firstDate; date.Year < 9999; date = date.AddDays(periodicity))
            {
                yield return date;
            }
        }

        /// <summary>
        /// Every day whose day of the week is one of <paramref name="weekDays"/> (every weekday, for instance).
        /// </summary>
        static IEnumerable<DateTime> EveryMatchingDay(DateTime firstDate, WeekDays weekDays)
        {
            for (var date = firstDate; date.Year < 9999; date = date.AddDays(1))
            {
                if (IsOneOf(date, weekDays))
                {
                    yield return date;
                }
            }
        }

        /// <summary>
        /// The <paramref name="weekDays"/> of every <paramref name="periodicity"/>-th week, counted from the week that
        /// holds the first date.
        /// </summary>
        static IEnumerable<DateTime> EveryNthWeek(DateTime firstDate, int periodicity, WeekDays weekDays)
        {
            var weekStart = DateTimeHelper.WeekStart(firstDate, DateTimeHelper.FirstDayOfWeek);
            for (; weekStart.Year < 9999; weekStart = weekStart.AddDays(7 * periodicity))
            {
                for (int day = 0; day < 7; day++)
                {
                    var date = weekStart.AddDays(day);
                    if (date >= firstDate && IsOneOf(date, weekDays))
                    {
                        yield return date;
                    }
                }
            }
        }

        static IEnumerable<DateTime> EveryNthMonth(DateTime firstDate, int periodicity, IRecurrenceInfo info, WeekDays weekDays)
        {
            for (var month = new DateTime(firstDate.Year, firstDate.Month, 1); month.Year < 9999; month = month.AddMonths(periodicity))
            {
                var date = DayInMonth(month.Year, month.Month, info, weekDays);
                if (date.HasValue && date.Value >= firstDate)
                {
                    yield return date.Value;
                }
            }
        }

        static IEnumerable<DateTime> EveryNthYear(DateTime firstDate, int periodicity, IRecurrenceInfo info, WeekDays weekDays)
        {
            int month = Math.Min(12, Math.Max(1, info.Month));
            for (int year = firstDate.Year; year < 9999; year += periodicity)
            {
                var date = DayInMonth(year, month, info, weekDays);
                if (date.HasValue && date.Value >= firstDate)
                {
                    yield return date.Value;
                }
            }
        }

        /// <summary>
        /// With <see cref="WeekOfMonth.None"/>: day <see cref="IRecurrenceInfo.DayNumber"/> (the last day in shorter
        /// months). Otherwise the first to fourth, or the last, day of the month that is one of
        /// <paramref name="weekDays"/>.
        /// </summary>
        static DateTime? DayInMonth(int year, int month, IRecurrenceInfo info, WeekDays weekDays)
        {
            int daysInMonth = DateTime.DaysInMonth(year, month);
            if (info.WeekOfMonth == WeekOfMonth.None)
            {
                return new DateTime(year, month, Math.Min(daysInMonth, Math.Max(1, info.DayNumber)));
            }
            var matches = new List<DateTime>();
            for (int day = 1; day <= daysInMonth; day++)
            {
                var date = new DateTime(year, month, day);
                if (IsOneOf(date, weekDays))
                {
                    matches.Add(date);
                }
            }
            if (info.WeekOfMonth == WeekOfMonth.Last)
            {
                return matches.Count > 0 ? matches[matches.Count - 1] : (DateTime?)null;
            }
            int index = (int)info.WeekOfMonth - 1;
            return index < matches.Count ? matches[index] : (DateTime?)null;
        }

        static bool IsOneOf(DateTime date, WeekDays weekDays)
        {
            return (weekDays & DateTimeHelper.ToWeekDays(date.DayOfWeek)) != 0;
        }
    }
}
