// Stand-in for the recurrence rule of DevExpress.XamarinForms.Scheduler (package not served here): IRecurrenceInfo as
// 001's recurrence editor reads and writes it, a plain implementation, and its text form for the app's string fields.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using DevExpress.XamarinForms.Scheduler.Internal;

namespace DevExpress.XamarinForms.Scheduler
{
    /// <summary>
    /// A recurrence rule: every <see cref="Periodicity"/> days, weeks, months or years (<see cref="Type"/>), on
    /// <see cref="WeekDays"/> / <see cref="DayNumber"/> / the <see cref="WeekOfMonth"/>-th matching day of
    /// <see cref="Month"/>, ending as <see cref="Range"/> says.
    /// </summary>
    public interface IRecurrenceInfo
    {
        RecurrenceType Type { get; set; }
        int Periodicity { get; set; }
        RecurrenceRange Range { get; set; }
        int OccurrenceCount { get; set; }
        DateTime End { get; set; }
        WeekDays WeekDays { get; set; }
        WeekOfMonth WeekOfMonth { get; set; }
        int DayNumber { get; set; }
        int Month { get; set; }
    }

    /// <summary>
    /// A recurrence rule kept as plain values. <see cref="ToString"/> gives a text that <see cref="Parse"/> reads back,
    /// for apps that keep the rule in a string field.
    /// </summary>
    public class RecurrenceInfo : IRecurrenceInfo
    {
        public RecurrenceInfo()
        {
            Periodicity = 1;
            OccurrenceCount = 10;
            WeekDays = WeekDays.Monday;
            DayNumber = 1;
            Month = 1;
            End = DateTime.Today.AddMonths(1);
        }

        /// <summary>
        /// A rule of <paramref name="type"/> whose days follow <paramref name="start"/>: its day of the week, day of
        /// the month and month; ending a month after it when ended by date.
        /// </summary>
        public RecurrenceInfo(DateTime start, RecurrenceType type)
            : this()
        {
            Type = type;
            WeekDays = DateTimeHelper.ToWeekDays(start.DayOfWeek);
            DayNumber = start.Day;
            Month = start.Month;
            End = start.Date.AddMonths(1);
        }

        public RecurrenceType Type { get; set; }
        public int Periodicity { get; set; }
        public RecurrenceRange Range { get; set; }
        public int OccurrenceCount { get; set; }
        public DateTime End { get; set; }
        public WeekDays WeekDays { get; set; }
        public WeekOfMonth WeekOfMonth { get; set; }
        public int DayNumber { get; set; }
        public int Month { get; set; }

        public static RecurrenceInfo CopyOf(IRecurrenceInfo source)
        {
            return new RecurrenceInfo
            {
                Type = source.Type,
                Periodicity = source.Periodicity,
                Range = source.Range,
                OccurrenceCount = source.OccurrenceCount,
                End = source.End,
                WeekDays = source.WeekDays,
                WeekOfMonth = source.WeekOfMonth,
                DayNumber = source.DayNumber,
                Month = source.Month
            };
        }

        /// <summary>
        /// "Type=Weekly;Periodicity=1;WeekDays=Monday, Friday;WeekOfMonth=None;DayNumber=1;Month=1;Range=OccurrenceCount;OccurrenceCount=10;End=2025-06-01T00:00:00".
        /// </summary>
        public override string ToString()
        {
            var text = new StringBuilder();
            text.Append("Type=").Append(Type);
            text.Append(";Periodicity=").Append(Periodicity.ToString(CultureInfo.InvariantCulture));
            text.Append(";WeekDays=").Append(WeekDays);
            text.Append(";WeekOfMonth=").Append(WeekOfMonth);
            text.Append(";DayNumber=").Append(DayNumber.ToString(CultureInfo.InvariantCulture));
            text.Append(";Month=").Append(Month.ToString(CultureInfo.InvariantCulture));
            text.Append(";Range=").Append(Range);
            text.Append(";OccurrenceCount=").Append(OccurrenceCount.ToString(CultureInfo.InvariantCulture));
            text.Append(";End=").Append(End.ToString("s", CultureInfo.InvariantCulture));
            return text.ToString();
        }

        /// <summary>
        /// Reads the text of <see cref="ToString"/>; names missing from it keep their defaults.
        /// </summary>
        public static RecurrenceInfo Parse(string text)
        {
            var info = new RecurrenceInfo();
            foreach (var part in text.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = part.IndexOf('=');
                if (equals <= 0)
                {
                    throw new FormatException("Not a recurrence rule part: '" + part + "'.");
                }
                var name = part.Substring(0, equals).Trim();
                var value = part.Substring(equals + 1).Trim();
                switch (name)
                {
                    case "Type": info.Type = (RecurrenceType)Enum.Parse(typeof(RecurrenceType), value); break;
                    case "Periodicity": info.Periodicity = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "WeekDays": info.WeekDays = (WeekDays)Enum.Parse(typeof(WeekDays), value); break;
                    case "WeekOfMonth": info.WeekOfMonth = (WeekOfMonth)Enum.Parse(typeof(WeekOfMonth), value); break;
                    case "DayNumber": info.DayNumber = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "Month": info.Month = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "Range": info.Range = (RecurrenceRange)Enum.Parse(typeof(RecurrenceRange), value); break;
                    case "OccurrenceCount": info.OccurrenceCount = int.Parse(value, CultureInfo.InvariantCulture); break;
                    case "End": info.End = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
                    default: throw new FormatException("Unknown recurrence rule part: '" + name + "'.");
                }
            }
            return info;
        }
    }
}
