// Stand-in for XamForms.Controls.Calendar's event arguments and visibility states, as the app's
// report pages read them.
using System;

namespace XamForms.Controls
{
    /// <summary>
    /// The day that was tapped.
    /// </summary>
    public class DateTimeEventArgs : EventArgs
    {
        public DateTimeEventArgs(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; }
    }

    /// <summary>
    /// A range picked with two taps, first day before last.
    /// </summary>
    public class DateRangeEventArgs : EventArgs
    {
        public DateRangeEventArgs(DateTime? startDate, DateTime? endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime? StartDate { get; }

        public DateTime? EndDate { get; }
    }

    /// <summary>
    /// Whether the calendar shows its days (expanded) or only its title (collapsed).
    /// </summary>
    public enum CalendarVisibility
    {
        Expanded,
        Collapsed
    }
}
