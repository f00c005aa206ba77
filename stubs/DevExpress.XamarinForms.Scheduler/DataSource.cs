// Stand-in for DataSource of DevExpress.XamarinForms.Scheduler (package not served here): the app's lists of
// appointments, labels and statuses, with 001's mappings that say which of their fields mean what.
using System;
using System.Collections;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler
{
    /// <summary>
    /// Where a <see cref="SchedulerDataStorage"/> takes its items from. A source left unset gives no appointments,
    /// the default labels or the default statuses.
    /// </summary>
    public class DataSource : BindableObject
    {
        public static readonly BindableProperty AppointmentsSourceProperty = BindableProperty.Create(nameof(AppointmentsSource), typeof(IEnumerable), typeof(DataSource), null, propertyChanged: OnSourceChanged);
        public static readonly BindableProperty AppointmentLabelsSourceProperty = BindableProperty.Create(nameof(AppointmentLabelsSource), typeof(IEnumerable), typeof(DataSource), null, propertyChanged: OnSourceChanged);
        public static readonly BindableProperty AppointmentStatusesSourceProperty = BindableProperty.Create(nameof(AppointmentStatusesSource), typeof(IEnumerable), typeof(DataSource), null, propertyChanged: OnSourceChanged);

        AppointmentMappings appointmentMappings;
        AppointmentLabelMappings appointmentLabelMappings;
        AppointmentStatusMappings appointmentStatusMappings;

        /// <summary>
        /// The app's appointment objects.
        /// </summary>
        public IEnumerable AppointmentsSource
        {
            get { return (IEnumerable)GetValue(AppointmentsSourceProperty); }
            set { SetValue(AppointmentsSourceProperty, value); }
        }

        public AppointmentMappings AppointmentMappings
        {
            get { return appointmentMappings; }
            set
            {
                appointmentMappings = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable AppointmentLabelsSource
        {
            get { return (IEnumerable)GetValue(AppointmentLabelsSourceProperty); }
            set { SetValue(AppointmentLabelsSourceProperty, value); }
        }

        public AppointmentLabelMappings AppointmentLabelMappings
        {
            get { return appointmentLabelMappings; }
            set
            {
                appointmentLabelMappings = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public IEnumerable AppointmentStatusesSource
        {
            get { return (IEnumerable)GetValue(AppointmentStatusesSourceProperty); }
            set { SetValue(AppointmentStatusesSourceProperty, value); }
        }

        public AppointmentStatusMappings AppointmentStatusMappings
        {
            get { return appointmentStatusMappings; }
            set
            {
                appointmentStatusMappings = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the storage needs a new source object (an appointment saved for the first time, a label or
        /// status added); the handler sets <see cref="CreateSourceObjectEventArgs.Instance"/>.
        /// </summary>
        public event EventHandler<CreateSourceObjectEventArgs> CreateSourceObject;

        /// <summary>
        /// Raised when a source or a mapping set is replaced.
        /// </summary>
        internal event EventHandler Changed;

        internal void RaiseCreateSourceObject(CreateSourceObjectEventArgs e)
        {
            CreateSourceObject?.Invoke(this, e);
        }

        static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var dataSource = (DataSource)bindable;
            dataSource.Changed?.Invoke(dataSource, EventArgs.Empty);
        }
    }
}
