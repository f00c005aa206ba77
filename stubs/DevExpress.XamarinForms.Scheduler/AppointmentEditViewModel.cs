// Stand-in for AppointmentEditViewModel of DevExpress.XamarinForms.Scheduler (package not served here): the editor
// that 001's detail page opens; it edits subject, times and the recurrence through 001's recurrence view models and
// saves into the storage.
using System;
using System.Collections.Generic;
using DevExpress.XamarinForms.Scheduler.Internal;

namespace DevExpress.XamarinForms.Scheduler
{
    /// <summary>
    /// Edits one appointment (a plain one or a series' pattern). The recurrence is one of
    /// <see cref="Recurrences"/> (never, daily, weekly, monthly, yearly), each loaded from the stored rule or from the
    /// appointment's start, with <see cref="RecurrenceEnding"/>; <see cref="Save"/> writes the choice back.
    /// </summary>
    public class AppointmentEditViewModel : NotifyPropertyChangedBase
    {
        readonly AppointmentItem appointment;
        readonly SchedulerDataStorage storage;
        string subject;
        DateTime startDate;
        TimeSpan startTime;
        DateTime endDate;
        TimeSpan endTime;
        RecurrenceViewModelBase selectedRecurrence;

        public AppointmentEditViewModel(AppointmentItem appointment, SchedulerDataStorage storage)
        {
            this.appointment = appointment ?? throw new ArgumentNullException(nameof(appointment));
            this.storage = storage ?? throw new ArgumentNullException(nameof(storage));
            subject = appointment.Subject;
            startDate = appointment.Start.Date;
            startTime = appointment.Start.TimeOfDay;
            endDate = appointment.End.Date;
            endTime = appointment.End.TimeOfDay;
            Recurrences = new RecurrenceViewModelBase[] { NeverRecurrence, DailyRecurrence, WeeklyRecurrence, MonthlyRecurrence, YearlyRecurrence };

            var start = appointment.Start;
            DailyRecurrence.Assign(new RecurrenceInfo(start, RecurrenceType.Daily) { WeekDays = WeekDays.EveryDay });
            WeeklyRecurrence.Assign(new RecurrenceInfo(start, RecurrenceType.Weekly));
            MonthlyRecurrence.Assign(new RecurrenceInfo(start, RecurrenceType.Monthly));
            YearlyRecurrence.Assign(new RecurrenceInfo(start, RecurrenceType.Yearly));
            RecurrenceEnding.Assign(new RecurrenceInfo(start, RecurrenceType.Daily));
            if (appointment.RecurrenceInfo == null)
            {
                SelectedRecurrence = NeverRecurrence;
                return;
            }
            var stored = appointment.RecurrenceInfo;
            var recurrence = RecurrenceOf(stored.Type);
            // Assign may write into the rule it reads (the daily one sets Type), so it reads a copy.
            recurrence.Assign(RecurrenceInfo.CopyOf(stored));
            RecurrenceEnding.Assign(RecurrenceInfo.CopyOf(stored));
            SelectedRecurrence = recurrence;
        }

        public AppointmentItem Appointment
        {
            get { return appointment; }
        }

        public string Subject
        {
            get { return subject; }
            set { SetProperty(ref subject, value); }
        }

        public DateTime StartDate
        {
            get { return startDate; }
            set { SetProperty(ref startDate, value); }
        }

        public TimeSpan StartTime
        {
            get { return startTime; }
            set { SetProperty(ref startTime, value); }
        }

        public DateTime EndDate
        {
            get { return endDate; }
            set { SetProperty(ref endDate, value); }
        }

        public TimeSpan EndTime
        {
            get { return endTime; }
            set { SetProperty(ref endTime, value); }
        }

        public NeverRecurrenceViewModel NeverRecurrence { get; } = new NeverRecurrenceViewModel();
        public DailyRecurrenceViewModel DailyRecurrence { get; } = new DailyRecurrenceViewModel();
        public WeeklyRecurrenceViewModel WeeklyRecurrence { get; } = new WeeklyRecurrenceViewModel();
        public MonthlyRecurrenceViewModel MonthlyRecurrence { get; } = new MonthlyRecurrenceViewModel();
        public YearlyRecurrenceViewModel YearlyRecurrence { get; } = new YearlyRecurrenceViewModel();
        public RecurrenceEndingViewModel RecurrenceEnding { get; } = new RecurrenceEndingViewModel();

        public IReadOnlyList<RecurrenceViewModelBase> Recurrences { get; }

        /// <summary>
        /// The chosen kind of recurrence; it alone is marked <see cref="RecurrenceViewModelBase.IsSelected"/>.
        /// </summary>
        public RecurrenceViewModelBase SelectedRecurrence
        {
            get { return selectedRecurrence; }
            set
            {
                if (value == null || !SetProperty(ref selectedRecurrence, value))
                {
                    return;
                }
                foreach (var recurrence in Recurrences)
                {
                    recurrence.IsSelected = recurrence == value;
                }
                RaisePropertyChanged(nameof(HasRecurrence));
            }
        }

        public bool HasRecurrence
        {
            get { return !(selectedRecurrence is NeverRecurrenceViewModel); }
        }

        /// <summary>
        /// Writes subject, times and recurrence into the appointment and saves it into the storage (and so into the
        /// app's object). An end before the start becomes the start.
        /// </summary>
        public void Save()
        {
            var start = StartDate.Date + StartTime;
            var end = EndDate.Date + EndTime;
            appointment.Subject = Subject;
            appointment.Start = start;
            appointment.End = end < start ? start : end;
            if (HasRecurrence)
            {
                var info = new RecurrenceInfo(start, TypeOf(SelectedRecurrence));
                SelectedRecurrence.Populate(info);
                RecurrenceEnding.Populate(info);
                appointment.RecurrenceInfo = info;
                appointment.Type = AppointmentType.Pattern;
            }
            else
            {
                appointment.RecurrenceInfo = null;
                appointment.Type = AppointmentType.Normal;
            }
            storage.SaveAppointment(appointment);
        }

        RecurrenceViewModelBase RecurrenceOf(RecurrenceType type)
        {
            switch (type)
            {
                case RecurrenceType.Daily: return DailyRecurrence;
                case RecurrenceType.Weekly: return WeeklyRecurrence;
                case RecurrenceType.Monthly: return MonthlyRecurrence;
                default: return YearlyRecurrence;
            }
        }

        RecurrenceType TypeOf(RecurrenceViewModelBase recurrence)
        {
            if (recurrence == DailyRecurrence)
            {
                return RecurrenceType.Daily;
            }
            if (recurrence == WeeklyRecurrence)
            {
                return RecurrenceType.Weekly;
            }
            return recurrence == MonthlyRecurrence ? RecurrenceType.Monthly : RecurrenceType.Yearly;
        }
    }
}
