// Stand-in for the scheduler views of DevExpress.XamarinForms.Scheduler (package not served here): DayView and
// MonthView show the appointments of their day or month as plain labels (no renderer draws a calendar here), and
// raise Tap with the appointment or time interval tapped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler
{
    /// <summary>
    /// A time interval [Start, End).
    /// </summary>
    public class IntervalInfo
    {
        public IntervalInfo(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public DateTime Start { get; }
        public DateTime End { get; }

        public TimeSpan Duration
        {
            get { return End - Start; }
        }
    }

    /// <summary>
    /// An appointment as shown in a view: the item and the interval it occupies there.
    /// </summary>
    public class AppointmentInfo
    {
        public AppointmentInfo(AppointmentItem appointment, IntervalInfo interval)
        {
            Appointment = appointment;
            Interval = interval;
        }

        public AppointmentItem Appointment { get; }
        public IntervalInfo Interval { get; }
    }

    public class SchedulerHitInfo
    {
        public SchedulerHitInfo(AppointmentHitPart appointmentPart)
        {
            AppointmentPart = appointmentPart;
        }

        public AppointmentHitPart AppointmentPart { get; }
    }

    /// <summary>
    /// What a gesture hit: an appointment (<see cref="AppointmentInfo"/>, with the interval it lies in) or a time
    /// interval alone (<see cref="AppointmentInfo"/> null).
    /// </summary>
    public class SchedulerGestureEventArgs : EventArgs
    {
        public SchedulerGestureEventArgs(AppointmentInfo appointmentInfo, IntervalInfo intervalInfo)
        {
            AppointmentInfo = appointmentInfo;
            IntervalInfo = intervalInfo;
            HitInfo = new SchedulerHitInfo(appointmentInfo != null ? AppointmentHitPart.Body : AppointmentHitPart.None);
        }

        public AppointmentInfo AppointmentInfo { get; }
        public IntervalInfo IntervalInfo { get; }
        public SchedulerHitInfo HitInfo { get; }
    }

    /// <summary>
    /// A range of times of day, such as working hours.
    /// </summary>
    public struct TimeSpanRange
    {
        public TimeSpanRange(TimeSpan start, TimeSpan end)
        {
            Start = start;
            End = end;
        }

        public TimeSpan Start { get; }
        public TimeSpan End { get; }
    }

    /// <summary>
    /// A view of the appointments of a <see cref="SchedulerDataStorage"/> from <see cref="Start"/> on. Its content is
    /// a list of labels, one per row, each tappable; tapping one selects it and raises <see cref="Tap"/>.
    /// </summary>
    public abstract class ViewBase : ContentView
    {
        public static readonly BindableProperty StartProperty = BindableProperty.Create(nameof(Start), typeof(DateTime), typeof(ViewBase), DateTime.Today, BindingMode.TwoWay, propertyChanged: OnDisplayChanged);
        public static readonly BindableProperty DataStorageProperty = BindableProperty.Create(nameof(DataStorage), typeof(SchedulerDataStorage), typeof(ViewBase), null, propertyChanged: OnDataStorageChanged);
        public static readonly BindableProperty SnapToCellsModeProperty = BindableProperty.Create(nameof(SnapToCellsMode), typeof(SnapToCellsMode), typeof(ViewBase), SnapToCellsMode.Auto);

        readonly StackLayout rows = new StackLayout { Spacing = 0 };
        readonly List<AppointmentItem> selectedItems = new List<AppointmentItem>();

        protected ViewBase()
        {
            Content = rows;
        }

        public DateTime Start
        {
            get { return (DateTime)GetValue(StartProperty); }
            set { SetValue(StartProperty, value); }
        }

        public SchedulerDataStorage DataStorage
        {
            get { return (SchedulerDataStorage)GetValue(DataStorageProperty); }
            set { SetValue(DataStorageProperty, value); }
        }

        public SnapToCellsMode SnapToCellsMode
        {
            get { return (SnapToCellsMode)GetValue(SnapToCellsModeProperty); }
            set { SetValue(SnapToCellsModeProperty, value); }
        }

        /// <summary>
        /// The number of appointments (occurrences counted one by one) the view shows.
        /// </summary>
        public int DataItemCount { get; private set; }

        /// <summary>
        /// The appointment last tapped, or none.
        /// </summary>
        public IReadOnlyList<AppointmentItem> SelectedItems
        {
            get { return selectedItems; }
        }

        /// <summary>
        /// The interval last tapped, or null.
        /// </summary>
        public IntervalInfo SelectedInterval { get; private set; }

        public event EventHandler<SchedulerGestureEventArgs> Tap;
        public event EventHandler<SchedulerGestureEventArgs> LongPress;

        /// <summary>
        /// The interval the view shows.
        /// </summary>
        protected abstract IntervalInfo GetVisibleInterval();

        /// <summary>
        /// The view's rows for the appointments of its interval (sorted by start).
        /// </summary>
        protected abstract IEnumerable<View> CreateRows(IList<AppointmentItem> appointments);

        /// <summary>
        /// Rebuilds the rows from the storage.
        /// </summary>
        protected void Refresh()
        {
            rows.Children.Clear();
            var interval = GetVisibleInterval();
            var appointments = DataStorage?.GetAppointments(interval.Start, interval.End) ?? new List<AppointmentItem>();
            DataItemCount = appointments.Count;
            foreach (var row in CreateRows(appointments))
            {
                rows.Children.Add(row);
            }
        }

        /// <summary>
        /// A label row; tapping it raises <see cref="Tap"/> for <paramref name="appointment"/> (may be null) within
        /// <paramref name="interval"/>.
        /// </summary>
        protected View CreateRow(string text, AppointmentItem appointment, IntervalInfo interval)
        {
            var label = new Label { Text = text };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) => OnRowTapped(appointment, interval);
            label.GestureRecognizers.Add(tap);
            return label;
        }

        protected View CreateHeader(string text)
        {
            return new Label { Text = text, FontAttributes = FontAttributes.Bold };
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (DataStorage != null)
            {
                SetInheritedBindingContext(DataStorage, BindingContext);
            }
        }

        protected static void OnDisplayChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ViewBase)bindable).Refresh();
        }

        void OnRowTapped(AppointmentItem appointment, IntervalInfo interval)
        {
            selectedItems.Clear();
            if (appointment != null)
            {
                selectedItems.Add(appointment);
            }
            SelectedInterval = interval;
            var appointmentInfo = appointment == null ? null : new AppointmentInfo(appointment, new IntervalInfo(appointment.Start, appointment.End));
            Tap?.Invoke(this, new SchedulerGestureEventArgs(appointmentInfo, interval));
        }

        static void OnDataStorageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ViewBase)bindable;
            if (oldValue is SchedulerDataStorage oldStorage)
            {
                oldStorage.AppointmentsChanged -= view.OnAppointmentsChanged;
            }
            if (newValue is SchedulerDataStorage newStorage)
            {
                newStorage.AppointmentsChanged += view.OnAppointmentsChanged;
                if (view.BindingContext != null)
                {
                    SetInheritedBindingContext(newStorage, view.BindingContext);
                }
            }
            view.Refresh();
        }

        void OnAppointmentsChanged(object sender, EventArgs e)
        {
            Refresh();
        }
    }

    public abstract class DayViewBase : ViewBase
    {
        public static readonly BindableProperty WorkTimeProperty = BindableProperty.Create(nameof(WorkTime), typeof(TimeSpanRange), typeof(DayViewBase), new TimeSpanRange(TimeSpan.FromHours(8), TimeSpan.FromHours(18)), propertyChanged: OnDisplayChanged);

        /// <summary>
        /// The working hours; the view lists a free-time row per hour of them.
        /// </summary>
        public TimeSpanRange WorkTime
        {
            get { return (TimeSpanRange)GetValue(WorkTimeProperty); }
            set { SetValue(WorkTimeProperty, value); }
        }
    }

    /// <summary>
    /// The day of <see cref="ViewBase.Start"/>: a header, then in time order a row per appointment ("09:00-10:00
    /// Subject") and a row per working hour ("11:00"), whose tap gives that hour's interval.
    /// </summary>
    public class DayView : DayViewBase
    {
        protected override IntervalInfo GetVisibleInterval()
        {
            return new IntervalInfo(Start.Date, Start.Date.AddDays(1));
        }

        protected override IEnumerable<View> CreateRows(IList<AppointmentItem> appointments)
        {
            var day = Start.Date;
            var rows = new List<KeyValuePair<DateTime, View>>();
            foreach (var appointment in appointments)
            {
                var hourStart = appointment.Start < day ? day : new DateTime(appointment.Start.Year, appointment.Start.Month, appointment.Start.Day, appointment.Start.Hour, 0, 0);
                var text = appointment.Start.ToString("HH:mm", CultureInfo.CurrentCulture) + "-" + appointment.End.ToString("HH:mm", CultureInfo.CurrentCulture) + " " + appointment.Subject;
                rows.Add(new KeyValuePair<DateTime, View>(appointment.Start, CreateRow(text, appointment, new IntervalInfo(hourStart, hourStart.AddHours(1)))));
            }
            var workTime = WorkTime;
            for (var hour = day + workTime.Start; hour < day + workTime.End; hour = hour.AddHours(1))
            {
                rows.Add(new KeyValuePair<DateTime, View>(hour, CreateRow(hour.ToString("HH:mm", CultureInfo.CurrentCulture), null, new IntervalInfo(hour, hour.AddHours(1)))));
            }
            yield return CreateHeader(day.ToString("D", CultureInfo.CurrentCulture));
            foreach (var row in rows.OrderBy(row => row.Key))
            {
                yield return row.Value;
            }
        }
    }

    /// <summary>
    /// The month of <see cref="ViewBase.Start"/>: a header, then a row per day ("Mon 05"), whose tap gives that
    /// day's interval, each followed by a row per appointment of the day.
    /// </summary>
    public class MonthView : ViewBase
    {
        protected override IntervalInfo GetVisibleInterval()
        {
            var first = new DateTime(Start.Year, Start.Month, 1);
            return new IntervalInfo(first, first.AddMonths(1));
        }

        protected override IEnumerable<View> CreateRows(IList<AppointmentItem> appointments)
        {
            var interval = GetVisibleInterval();
            yield return CreateHeader(interval.Start.ToString("Y", CultureInfo.CurrentCulture));
            for (var day = interval.Start; day < interval.End; day = day.AddDays(1))
            {
                var dayInterval = new IntervalInfo(day, day.AddDays(1));
                yield return CreateRow(day.ToString("ddd dd", CultureInfo.CurrentCulture), null, dayInterval);
                foreach (var appointment in appointments.Where(item => item.Start < dayInterval.End && (item.End > day || item.Start >= day)))
                {
                    yield return CreateRow("    " + appointment.Start.ToString("HH:mm", CultureInfo.CurrentCulture) + " " + appointment.Subject, appointment, dayInterval);
                }
            }
        }
    }

    /// <summary>
    /// Prepares the scheduler at application start.
    /// </summary>
    public static class Initializer
    {
        /// <summary>
        /// Loads this assembly, so that XAML read at run time finds the scheduler's XAML namespace.
        /// </summary>
        public static void Init()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(SchedulerDataStorage).TypeHandle);
        }
    }

    /// <summary>
    /// Turns a field name written in XAML (End="EndTime") into a <see cref="Mapping"/>.
    /// </summary>
    public class MappingConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            return (Mapping)value;
        }
    }
}
