// Stand-in for SchedulerDataStorage of DevExpress.XamarinForms.Scheduler (package not served here): holds the
// appointments, labels and statuses made from a DataSource, answers which appointments fall in a time range (recurring
// ones expanded into their occurrences), and saves edited appointments back into the app's objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler
{
    public class SchedulerDataStorage : BindableObject
    {
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(DataSource), typeof(SchedulerDataStorage), null, propertyChanged: OnDataSourceChanged);

        readonly List<AppointmentItem> appointmentItems = new List<AppointmentItem>();
        readonly AppointmentLabelItemCollection labelItems;
        readonly AppointmentStatusItemCollection statusItems;
        INotifyCollectionChanged observedSource;
        readonly List<INotifyPropertyChanged> observedSourceObjects = new List<INotifyPropertyChanged>();
        bool loaded;
        bool loading;

        public SchedulerDataStorage()
        {
            ActualLabelColors = LabelColorCollection.CreateDefault();
            labelItems = new AppointmentLabelItemCollection(this);
            statusItems = new AppointmentStatusItemCollection(this);
        }

        public DataSource DataSource
        {
            get { return (DataSource)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// The palette labels take their colors from, by position.
        /// </summary>
        public LabelColorCollection ActualLabelColors { get; }

        /// <summary>
        /// The appointments read from the data source: plain ones and the patterns of recurring series.
        /// </summary>
        public IReadOnlyList<AppointmentItem> AppointmentItems
        {
            get
            {
                EnsureLoaded();
                return appointmentItems;
            }
        }

        public AppointmentLabelItemCollection LabelItems
        {
            get
            {
                EnsureLoaded();
                return labelItems;
            }
        }

        public AppointmentStatusItemCollection StatusItems
        {
            get
            {
                EnsureLoaded();
                return statusItems;
            }
        }

        /// <summary>
        /// Raised when the appointments may have changed: a source was replaced or changed, or an appointment was
        /// saved or removed.
        /// </summary>
        public event EventHandler AppointmentsChanged;

        public event EventHandler<ItemsCollectionChangedEventArgs> ItemsCollectionChanged;
        public event EventHandler<ItemPropertyChangedEventArgs> ItemPropertyChanged;

        internal void RaiseItemsCollectionChanged(ItemsCollectionChangedEventArgs e)
        {
            ItemsCollectionChanged?.Invoke(this, e);
        }

        internal void RaiseItemPropertyChanged(ItemPropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The appointments that overlap [<paramref name="start"/>, <paramref name="end"/>), by start time: plain
        /// appointments, and an occurrence item for each occurrence of a recurring series in the range.
        /// </summary>
        public IList<AppointmentItem> GetAppointments(DateTime start, DateTime end)
        {
            var result = new List<AppointmentItem>();
            foreach (var item in AppointmentItems)
            {
                if (item.Type == AppointmentType.Pattern && item.RecurrenceInfo != null)
                {
                    AddOccurrences(item, start, end, result);
                }
                else if (item.Start < end && (item.End > start || (item.End == item.Start && item.Start >= start)))
                {
                    result.Add(item);
                }
            }
            return result.OrderBy(item => item.Start).ThenBy(item => item.End).ToList();
        }

        public AppointmentLabelItem GetLabelItemById(object id)
        {
            return LabelItems.FirstOrDefault(label => IdEquals(label.Id, id));
        }

        public AppointmentStatusItem GetStatusItemById(object id)
        {
            return StatusItems.FirstOrDefault(status => IdEquals(status.Id, id));
        }

        /// <summary>
        /// Writes an edited appointment (for an occurrence: its series' pattern) back into its source object through
        /// the appointment mappings. One with no source object yet gets one from
        /// <see cref="DataSource.CreateSourceObject"/>, added to the appointments source list.
        /// </summary>
        public void SaveAppointment(AppointmentItem appointment)
        {
            var item = appointment.RecurrencePattern ?? appointment;
            var mappings = CheckedMappings();
            var sourceObject = item.SourceObject;
            bool isNew = sourceObject == null;
            if (isNew)
            {
                var e = new CreateSourceObjectEventArgs(ItemType.AppointmentItem);
                DataSource.RaiseCreateSourceObject(e);
                sourceObject = e.Instance ?? throw new InvalidOperationException("A new appointment needs a source object: handle DataSource.CreateSourceObject.");
                if (!(DataSource.AppointmentsSource is IList))
                {
                    throw new InvalidOperationException("A new appointment can be saved only when AppointmentsSource is a list.");
                }
                item.SourceObject = sourceObject;
            }
            MappingValues.Write(sourceObject, mappings.Id, item.Id);
            MappingValues.Write(sourceObject, mappings.Start, item.Start);
            MappingValues.Write(sourceObject, mappings.End, item.End);
            MappingValues.Write(sourceObject, mappings.AllDay, item.AllDay);
            MappingValues.Write(sourceObject, mappings.Subject, item.Subject);
            MappingValues.Write(sourceObject, mappings.Description, item.Description);
            MappingValues.Write(sourceObject, mappings.Location, item.Location);
            MappingValues.Write(sourceObject, mappings.LabelId, item.LabelId);
            MappingValues.Write(sourceObject, mappings.StatusId, item.StatusId);
            MappingValues.Write(sourceObject, mappings.TimeZoneId, item.TimeZoneId);
            MappingValues.Write(sourceObject, mappings.Reminder, item.Reminder);
            if (mappings.SupportsRecurrence)
            {
                bool recurring = item.Type == AppointmentType.Pattern && item.RecurrenceInfo != null;
                MappingValues.Write(sourceObject, mappings.Type, recurring ? AppointmentType.Pattern : AppointmentType.Normal);
                MappingValues.Write(sourceObject, mappings.RecurrenceInfo, recurring ? item.RecurrenceInfo : null);
            }
            foreach (var customField in mappings.CustomFieldMappings)
            {
                if (item.CustomFields.TryGetValue(customField.Name ?? customField.Mapping.FieldName, out var value))
                {
                    MappingValues.Write(sourceObject, customField.Mapping, value);
                }
            }
            if (isNew)
            {
                ((IList)DataSource.AppointmentsSource).Add(sourceObject);
            }
            Invalidate();
        }

        /// <summary>
        /// Removes an appointment (for an occurrence: its whole series) by removing its source object from the
        /// appointments source list.
        /// </summary>
        public void RemoveAppointment(AppointmentItem appointment)
        {
            var item = appointment.RecurrencePattern ?? appointment;
            if (item.SourceObject != null)
            {
                if (!(DataSource?.AppointmentsSource is IList list))
                {
                    throw new InvalidOperationException("An appointment can be removed only when AppointmentsSource is a list.");
                }
                list.Remove(item.SourceObject);
            }
            Invalidate();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (DataSource != null)
            {
                SetInheritedBindingContext(DataSource, BindingContext);
            }
        }

        static void OnDataSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var storage = (SchedulerDataStorage)bindable;
            if (oldValue is DataSource oldDataSource)
            {
                oldDataSource.Changed -= storage.OnDataSourceContentChanged;
            }
            if (newValue is DataSource newDataSource)
            {
                newDataSource.Changed += storage.OnDataSourceContentChanged;
                if (storage.BindingContext != null)
                {
                    SetInheritedBindingContext(newDataSource, storage.BindingContext);
                }
            }
            storage.Invalidate();
        }

        void OnDataSourceContentChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Invalidate();
        }

        void OnSourceObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Invalidate();
        }

        void Invalidate()
        {
            if (loading)
            {
                return;
            }
            loaded = false;
            AppointmentsChanged?.Invoke(this, EventArgs.Empty);
        }

        AppointmentMappings CheckedMappings()
        {
            var mappings = DataSource?.AppointmentMappings ?? throw new InvalidOperationException("The data source has no appointment mappings.");
            if (!mappings.CheckRequiredMappings())
            {
                throw new InvalidOperationException("The appointment mappings must map Start and End.");
            }
            mappings.Freeze(this);
            return mappings;
        }

        void EnsureLoaded()
        {
            if (loaded || loading)
            {
                return;
            }
            loading = true;
            try
            {
                LoadAppointments();
                LoadLabels();
                LoadStatuses();
                loaded = true;
            }
            finally
            {
                loading = false;
            }
        }

        void LoadAppointments()
        {
            if (observedSource != null)
            {
                observedSource.CollectionChanged -= OnSourceCollectionChanged;
                observedSource = null;
            }
            foreach (var sourceObject in observedSourceObjects)
            {
                sourceObject.PropertyChanged -= OnSourceObjectPropertyChanged;
            }
            observedSourceObjects.Clear();
            appointmentItems.Clear();
            var source = DataSource?.AppointmentsSource;
            if (source == null || DataSource.AppointmentMappings == null)
            {
                return;
            }
            observedSource = source as INotifyCollectionChanged;
            if (observedSource != null)
            {
                observedSource.CollectionChanged += OnSourceCollectionChanged;
            }
            var mappings = CheckedMappings();
            foreach (var sourceObject in source)
            {
                if (sourceObject is INotifyPropertyChanged observed)
                {
                    observed.PropertyChanged += OnSourceObjectPropertyChanged;
                    observedSourceObjects.Add(observed);
                }
                appointmentItems.Add(CreateAppointmentItem(sourceObject, mappings));
            }
        }

        /// <summary>
        /// An appointment item with the values of <paramref name="sourceObject"/>'s mapped fields. It is a recurring
        /// pattern only when the mappings support recurrence and the object's type says Pattern and it has a rule.
        /// </summary>
        AppointmentItem CreateAppointmentItem(object sourceObject, AppointmentMappings mappings)
        {
            var item = new AppointmentItem
            {
                Id = MappingValues.Read(sourceObject, mappings.Id, typeof(object)),
                Start = (DateTime)MappingValues.Read(sourceObject, mappings.Start, typeof(DateTime)),
                End = (DateTime)MappingValues.Read(sourceObject, mappings.End, typeof(DateTime)),
                AllDay = (bool?)MappingValues.Read(sourceObject, mappings.AllDay, typeof(bool)) ?? false,
                Subject = MappingValues.ReadString(sourceObject, mappings.Subject),
                Description = MappingValues.ReadString(sourceObject, mappings.Description),
                Location = MappingValues.ReadString(sourceObject, mappings.Location),
                LabelId = MappingValues.Read(sourceObject, mappings.LabelId, typeof(object)),
                StatusId = MappingValues.Read(sourceObject, mappings.StatusId, typeof(object)),
                TimeZoneId = MappingValues.ReadString(sourceObject, mappings.TimeZoneId),
                Reminder = (TimeSpan?)MappingValues.Read(sourceObject, mappings.Reminder, typeof(TimeSpan?))
            };
            item.SourceObject = sourceObject;
            if (mappings.SupportsRecurrence)
            {
                var type = (AppointmentType?)MappingValues.Read(sourceObject, mappings.Type, typeof(AppointmentType?)) ?? AppointmentType.Normal;
                var rule = MappingValues.Read(sourceObject, mappings.RecurrenceInfo, typeof(object));
                item.RecurrenceInfo = rule is IRecurrenceInfo info ? RecurrenceInfo.CopyOf(info) : rule is string text && text.Length > 0 ? RecurrenceInfo.Parse(text) : null;
                item.Type = type == AppointmentType.Pattern && item.RecurrenceInfo != null ? AppointmentType.Pattern : AppointmentType.Normal;
            }
            foreach (var customField in mappings.CustomFieldMappings)
            {
                item.CustomFields[customField.Name] = MappingValues.Read(sourceObject, customField.Mapping, typeof(object));
            }
            return item;
        }

        void LoadLabels()
        {
            var source = DataSource?.AppointmentLabelsSource;
            var mappings = DataSource?.AppointmentLabelMappings;
            if (source == null || mappings == null)
            {
                if (labelItems.Count == 0)
                {
                    labelItems.FillDefaultLabels();
                }
                return;
            }
            if (!mappings.CheckRequiredMappings())
            {
                throw new InvalidOperationException("The label mappings must map Id.");
            }
            mappings.Freeze(this);
            labelItems.Load(source, mappings);
        }

        void LoadStatuses()
        {
            var source = DataSource?.AppointmentStatusesSource;
            var mappings = DataSource?.AppointmentStatusMappings;
            if (source == null || mappings == null)
            {
                if (statusItems.Count == 0)
                {
                    statusItems.FillDefaultStatuses();
                }
                return;
            }
            if (!mappings.CheckRequiredMappings())
            {
                throw new InvalidOperationException("The status mappings must map Id.");
            }
            mappings.Freeze(this);
            statusItems.Load(source, mappings);
        }

        void AddOccurrences(AppointmentItem pattern, DateTime start, DateTime end, List<AppointmentItem> result)
        {
            var duration = pattern.Duration;
            int index = 0;
            foreach (var occurrenceStart in RecurrenceCalculator.GetOccurrenceStarts(pattern.RecurrenceInfo, pattern.Start))
            {
                if (occurrenceStart >= end)
                {
                    break;
                }
                var occurrenceEnd = occurrenceStart + duration;
                if (occurrenceEnd > start || (duration == TimeSpan.Zero && occurrenceStart >= start))
                {
                    result.Add(CreateOccurrence(pattern, occurrenceStart, occurrenceEnd, index));
                }
                index++;
            }
        }

        static AppointmentItem CreateOccurrence(AppointmentItem pattern, DateTime start, DateTime end, int index)
        {
            var occurrence = new AppointmentItem
            {
                Id = pattern.Id,
                Start = start,
                End = end,
                AllDay = pattern.AllDay,
                Subject = pattern.Subject,
                Description = pattern.Description,
                Location = pattern.Location,
                LabelId = pattern.LabelId,
                StatusId = pattern.StatusId,
                TimeZoneId = pattern.TimeZoneId,
                Reminder = pattern.Reminder,
                Type = AppointmentType.Occurrence,
                RecurrenceInfo = pattern.RecurrenceInfo,
                RecurrencePattern = pattern,
                RecurrenceIndex = index
            };
            occurrence.SourceObject = pattern.SourceObject;
            foreach (var customField in pattern.CustomFields)
            {
                occurrence.CustomFields[customField.Key] = customField.Value;
            }
            return occurrence;
        }

        static bool IdEquals(object first, object second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }
            if (first.Equals(second))
            {
                return true;
            }
            return Convert.ToString(first, System.Globalization.CultureInfo.InvariantCulture) == Convert.ToString(second, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
