// Stand-in for the enumerations of DevExpress.XamarinForms.Scheduler (package not served here) that 001 and the app name.
using System;

namespace DevExpress.XamarinForms.Scheduler
{
    /// <summary>
    /// How a label or status color is kept in its data field. <see cref="Auto"/> reads a Color, an ARGB integer or a
    /// color text ("#AARRGGBB", "0xAARRGGBB" or a color name) and writes back the kind the field has.
    /// </summary>
    public enum ColorSavingType
    {
        Auto
    }

    /// <summary>
    /// When a mapping's converter is used: <see cref="BetweenFieldAndMapping"/> converts field values on reading and
    /// converts back on writing.
    /// </summary>
    public enum MappingConversionBehavior
    {
        BetweenFieldAndMapping
    }

    /// <summary>
    /// How a recurrence ends.
    /// </summary>
    public enum RecurrenceRange
    {
        NoEndDate,
        OccurrenceCount,
        EndByDate
    }

    public enum RecurrenceType
    {
        Daily,
        Weekly,
        Monthly,
        Yearly
    }

    /// <summary>
    /// Days of the week as flags; <see cref="WorkDays"/> is Monday to Friday.
    /// </summary>
    [Flags]
    public enum WeekDays
    {
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        Saturday = 64,
        WeekendDays = Sunday | Saturday,
        WorkDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        EveryDay = WeekendDays | WorkDays
    }

    /// <summary>
    /// Which matching day of a month a monthly or yearly recurrence falls on; <see cref="None"/> means a day number
    /// is used instead.
    /// </summary>
    public enum WeekOfMonth
    {
        None,
        First,
        Second,
        Third,
        Fourth,
        Last
    }

    public enum MonthOfYear
    {
        January = 1,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December
    }

    /// <summary>
    /// A plain appointment, the pattern of a recurring series, or one occurrence of a series.
    /// </summary>
    public enum AppointmentType
    {
        Normal,
        Pattern,
        Occurrence
    }

    /// <summary>
    /// The kind of item a storage event is about.
    /// </summary>
    public enum ItemType
    {
        AppointmentItem,
        LabelItem,
        StatusItem
    }

    /// <summary>
    /// Whether appointments are drawn snapped to the view's time cells.
    /// </summary>
    public enum SnapToCellsMode
    {
        Auto,
        Always,
        Never
    }

    /// <summary>
    /// The part of an appointment a gesture hit; <see cref="None"/> when it hit a time cell.
    /// </summary>
    public enum AppointmentHitPart
    {
        None,
        Body
    }
}
