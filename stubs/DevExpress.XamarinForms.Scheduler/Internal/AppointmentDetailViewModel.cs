// Stand-in for the detail page's view model and dialog service of DevExpress.XamarinForms.Scheduler.Internal (package
// not served here): what 001's AppointmentDetailPage binds to, and its edit and delete actions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    /// <summary>
    /// The dialogs a view model asks its page to show.
    /// </summary>
    public interface IDialogService
    {
        Task<bool> DisplayAlertMessage(string title, string message, string accept, string cancel);
        Task<string> DisplaySelectItemDialog(string title, string cancel, params string[] options);
    }

    /// <summary>
    /// An appointment as a view presents it.
    /// </summary>
    public class AppointmentViewModel
    {
    }

    /// <summary>
    /// One reminder row of the detail page.
    /// </summary>
    public class ReminderInfo
    {
        public ReminderInfo(bool isFirst, string timeBeforeStartText)
        {
            IsFirst = isFirst;
            TimeBeforeStartText = timeBeforeStartText;
        }

        public bool IsFirst { get; }
        public string TimeBeforeStartText { get; }
    }

    /// <summary>
    /// What the detail page shows of one appointment (or occurrence), read when the view model is made.
    /// </summary>
    public class AppointmentDetailViewModel
    {
        readonly AppointmentItem appointment;
        readonly SchedulerDataStorage storage;

        public AppointmentDetailViewModel(AppointmentItem appointment, SchedulerDataStorage storage)
        {
            this.appointment = appointment ?? throw new ArgumentNullException(nameof(appointment));
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
            var reminders = new List<ReminderInfo>();
            if (appointment.Reminder.HasValue)
            {
                reminders.Add(new ReminderInfo(true, FormatTimeBeforeStart(appointment.Reminder.Value)));
            }
            Reminders = reminders;
        }

        public AppointmentItem Appointment
        {
            get { return appointment; }
        }

        public IDialogService DialogService { get; set; }

        public string Subject
        {
            get { return appointment.Subject; }
        }

        /// <summary>
        /// The color of the appointment's label (label 0 when it has none).
        /// </summary>
        public Color LabelColor
        {
            get { return storage.GetLabelItemById(appointment.LabelId ?? 0)?.Color ?? Color.White; }
        }

        /// <summary>
        /// "Monday, 5 May 2025 09:00 - 10:00"; the end's date too when it ends on another day; dates only when all day.
        /// </summary>
        public string TimeText
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                if (appointment.AllDay)
                {
                    var lastDay = appointment.End > appointment.Start ? appointment.End.AddTicks(-1).Date : appointment.Start.Date;
                    return lastDay == appointment.Start.Date ? appointment.Start.ToString("D", culture) : appointment.Start.ToString("D", culture) + " - " + lastDay.ToString("D", culture);
                }
                if (appointment.End.Date == appointment.Start.Date)
                {
                    return appointment.Start.ToString("D", culture) + " " + appointment.Start.ToString("t", culture) + " - " + appointment.End.ToString("t", culture);
                }
                return appointment.Start.ToString("f", culture) + " - " + appointment.End.ToString("f", culture);
            }
        }

        public bool HasRecurrence
        {
            get { return appointment.RecurrenceInfo != null; }
        }

        public string FormattedRecurrenceType
        {
            get { return HasRecurrence ? RecurrenceDescription.Describe(appointment.RecurrenceInfo) : string.Empty; }
        }

        public IReadOnlyList<ReminderInfo> Reminders { get; }

        public bool HasReminders
        {
            get { return Reminders.Count > 0; }
        }

        public bool HasTimeZone
        {
            get { return !string.IsNullOrEmpty(appointment.TimeZoneId); }
        }

        /// <summary>
        /// The time zone's display name, or its id when this machine does not know it.
        /// </summary>
        public string TimeZoneName
        {
            get
            {
                if (!HasTimeZone)
                {
                    return string.Empty;
                }
                try
                {
                    return TimeZoneInfo.FindSystemTimeZoneById(appointment.TimeZoneId).DisplayName;
                }
                catch (TimeZoneNotFoundException)
                {
                    return appointment.TimeZoneId;
                }
            }
        }

        public bool HasStatus
        {
            get { return appointment.StatusId != null && storage.GetStatusItemById(appointment.StatusId) != null; }
        }

        public string FormattedStatusCaption
        {
            get { return storage.GetStatusItemById(appointment.StatusId)?.Caption ?? string.Empty; }
        }

        /// <summary>
        /// An editor for the appointment; for an occurrence, for its whole series.
        /// </summary>
        public AppointmentEditViewModel CreateAppointmentEditViewModel()
        {
            return new AppointmentEditViewModel(appointment.RecurrencePattern ?? appointment, storage);
        }

        /// <summary>
        /// Asks through <see cref="DialogService"/> and, when confirmed, removes the appointment (for an occurrence,
        /// its series) from the storage. True when it was removed.
        /// </summary>
        public async Task<bool> RemoveAppointment()
        {
            var message = HasRecurrence ? "Delete every occurrence of \"" + Subject + "\"?" : "Delete \"" + Subject + "\"?";
            if (DialogService != null && !await DialogService.DisplayAlertMessage("Delete appointment", message, "Delete", "Cancel"))
            {
                return false;
            }
            storage.RemoveAppointment(appointment);
            return true;
        }

        static string FormatTimeBeforeStart(TimeSpan timeBeforeStart)
        {
            if (timeBeforeStart <= TimeSpan.Zero)
            {
                return "At start time";
            }
            if (timeBeforeStart.TotalDays >= 1 && timeBeforeStart.TotalDays % 1 == 0)
            {
                return Plural((int)timeBeforeStart.TotalDays, "day") + " before";
            }
            if (timeBeforeStart.TotalHours >= 1 && timeBeforeStart.TotalHours % 1 == 0)
            {
                return Plural((int)timeBeforeStart.TotalHours, "hour") + " before";
            }
            return Plural((int)timeBeforeStart.TotalMinutes, "minute") + " before";
        }

        static string Plural(int count, string unit)
        {
            return count + " " + unit + (count == 1 ? string.Empty : "s");
        }
    }

    /// <summary>
    /// A recurrence rule in words: "Every 2 weeks on Monday, Friday, 10 times".
    /// </summary>
    static class RecurrenceDescription
    {
        public static string Describe(IRecurrenceInfo info)
        {
            int periodicity = Math.Max(1, info.Periodicity);
            string text;
            switch (info.Type)
            {
                case RecurrenceType.Daily:
                    text = info.WeekDays == WeekDays.WorkDays ? "Every weekday"
                        : info.WeekDays == WeekDays.EveryDay || info.WeekDays == 0 ? Every(periodicity, "day")
                        : "Every " + DayNames(info.WeekDays);
                    break;
                case RecurrenceType.Weekly:
                    text = Every(periodicity, "week") + " on " + DayNames(info.WeekDays);
                    break;
                case RecurrenceType.Monthly:
                    text = (info.WeekOfMonth == WeekOfMonth.None ? "Day " + info.DayNumber : "The " + WeekOfMonthText(info.WeekOfMonth) + " " + DayNames(info.WeekDays))
                        + " of " + Every(periodicity, "month").ToLowerInvariant();
                    break;
                default:
                    var monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(Math.Min(12, Math.Max(1, info.Month)));
                    text = (info.WeekOfMonth == WeekOfMonth.None ? monthName + " " + info.DayNumber : "The " + WeekOfMonthText(info.WeekOfMonth) + " " + DayNames(info.WeekDays) + " of " + monthName)
                        + ", " + Every(periodicity, "year").ToLowerInvariant();
                    break;
            }
            switch (info.Range)
            {
                case RecurrenceRange.OccurrenceCount:
                    return text + ", " + Math.Max(1, info.OccurrenceCount) + " times";
                case RecurrenceRange.EndByDate:
                    return text + ", until " + info.End.ToString("d", CultureInfo.CurrentCulture);
                default:
                    return text;
            }
        }

        static string Every(int periodicity, string unit)
        {
            return periodicity == 1 ? "Every " + unit : "Every " + periodicity + " " + unit + "s";
        }

        static string WeekOfMonthText(WeekOfMonth weekOfMonth)
        {
            return weekOfMonth.ToString().ToLowerInvariant();
        }

        static string DayNames(WeekDays weekDays)
        {
            switch (weekDays)
            {
                case WeekDays.EveryDay: return "day";
                case WeekDays.WorkDays: return "weekday";
                case WeekDays.WeekendDays: return "weekend day";
            }
            var names = new List<string>();
            for (int day = 0; day < 7; day++)
            {
                var dayOfWeek = (DayOfWeek)(((int)DateTimeHelper.FirstDayOfWeek + day) % 7);
                if ((weekDays & DateTimeHelper.ToWeekDays(dayOfWeek)) != 0)
                {
                    names.Add(CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(dayOfWeek));
                }
            }
            return string.Join(", ", names);
        }
    }
}
