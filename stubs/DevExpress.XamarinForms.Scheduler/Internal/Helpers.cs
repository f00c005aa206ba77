// Stand-in for helpers of DevExpress.XamarinForms.Scheduler.Internal (package not served here) that 001's recurrence
// editor and color serializer call: colors as ARGB numbers, week days, week intervals, and picker items.
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The "no color" value.
        /// </summary>
        public static Color Empty
        {
            get { return Color.Default; }
        }

        /// <summary>
        /// A color from a 32-bit AARRGGBB number (alpha in the top byte).
        /// </summary>
        public static Color FromArgb(int argb)
        {
            return Color.FromRgba((argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF, (argb >> 24) & 0xFF);
        }

        public static int ToArgb(Color color)
        {
            return (ToByte(color.A) << 24) | (ToByte(color.R) << 16) | (ToByte(color.G) << 8) | ToByte(color.B);
        }

        static int ToByte(double component)
        {
            return (int)Math.Round(Math.Max(0, Math.Min(1, component)) * 255);
        }
    }

    public static class DateTimeHelper
    {
        /// <summary>
        /// The current culture's first day of the week.
        /// </summary>
        public static DayOfWeek FirstDayOfWeek
        {
            get { return CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek; }
        }

        public static WeekDays ToWeekDays(DayOfWeek dayOfWeek)
        {
            return (WeekDays)(1 << (int)dayOfWeek);
        }

        /// <summary>
        /// The start of the week that holds <paramref name="date"/>, weeks starting on <paramref name="firstDayOfWeek"/>.
        /// </summary>
        public static DateTime WeekStart(DateTime date, DayOfWeek firstDayOfWeek)
        {
            int daysBack = ((int)date.DayOfWeek - (int)firstDayOfWeek + 7) % 7;
            return date.Date.AddDays(-daysBack);
        }
    }

    public static class VisibleIntervalsHelper
    {
        /// <summary>
        /// The seven day intervals of the week that holds <paramref name="date"/>, from
        /// <paramref name="firstDayOfWeek"/> on.
        /// </summary>
        public static IEnumerable<IntervalInfo> CreateWeekIntervals(DateTime date, DayOfWeek firstDayOfWeek)
        {
            var weekStart = DateTimeHelper.WeekStart(date, firstDayOfWeek);
            for (int day = 0; day < 7; day++)
            {
                yield return new IntervalInfo(weekStart.AddDays(day), weekStart.AddDays(day + 1));
            }
        }
    }

    /// <summary>
    /// Picker items of the recurrence editor, with their display texts.
    /// </summary>
    public static class EnumTextHelper
    {
        public static List<EnumItem<WeekOfMonth>> CreateWeekOfMonthItems()
        {
            return new List<EnumItem<WeekOfMonth>>
            {
                new EnumItem<WeekOfMonth>(WeekOfMonth.First, "first"),
                new EnumItem<WeekOfMonth>(WeekOfMonth.Second, "second"),
                new EnumItem<WeekOfMonth>(WeekOfMonth.Third, "third"),
                new EnumItem<WeekOfMonth>(WeekOfMonth.Fourth, "fourth"),
                new EnumItem<WeekOfMonth>(WeekOfMonth.Last, "last")
            };
        }

        /// <summary>
        /// "day", "weekday", "weekend day", then the seven days from the culture's first day of the week.
        /// </summary>
        public static List<EnumItem<WeekDays>> CreateWeekDaysItems()
        {
            var items = new List<EnumItem<WeekDays>>
            {
                new EnumItem<WeekDays>(WeekDays.EveryDay, "day"),
                new EnumItem<WeekDays>(WeekDays.WorkDays, "weekday"),
                new EnumItem<WeekDays>(WeekDays.WeekendDays, "weekend day")
            };
            var names = CultureInfo.CurrentCulture.DateTimeFormat.DayNames;
            for (int i = 0; i < 7; i++)
            {
                var dayOfWeek = (DayOfWeek)(((int)DateTimeHelper.FirstDayOfWeek + i) % 7);
                items.Add(new EnumItem<WeekDays>(DateTimeHelper.ToWeekDays(dayOfWeek), names[(int)dayOfWeek]));
            }
            return items;
        }
    }
}
