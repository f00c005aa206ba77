// Stand-in for the item classes of DevExpress.XamarinForms.Scheduler (package not served here): appointments, labels
// and statuses made from the app's objects through 001's mappings, and the storage events about them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler
{
    /// <summary>
    /// An item made from one of the app's objects (<see cref="SourceObject"/>), or standing alone when it has none.
    /// </summary>
    public class SourceObjectContainer : BindableBase
    {
        object sourceObject;

        public object SourceObject
        {
            get { return sourceObject; }
            internal set { SetProperty(ref sourceObject, value, nameof(SourceObject)); }
        }

        /// <summary>
        /// Makes <paramref name="sourceObject"/> this item's source and writes the item's values into it through
        /// <paramref name="mappings"/>.
        /// </summary>
        internal virtual void WriteTo(object sourceObject, MappingsBase mappings)
        {
            SourceObject = sourceObject;
        }
    }

    /// <summary>
    /// One appointment: read from a source object through <see cref="AppointmentMappings"/>, or an occurrence of a
    /// recurring pattern (<see cref="RecurrencePattern"/>), which shares the pattern's source object.
    /// </summary>
    public class AppointmentItem : SourceObjectContainer
    {
        public object Id { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public bool AllDay { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public object LabelId { get; set; }
        public object StatusId { get; set; }
        public string TimeZoneId { get; set; }

        /// <summary>
        /// How long before <see cref="Start"/> the reminder is due; null when there is none.
        /// </summary>
        public TimeSpan? Reminder { get; set; }

        public AppointmentType Type { get; set; }

        /// <summary>
        /// The rule of a <see cref="AppointmentType.Pattern"/>; for an occurrence, the rule of its pattern.
        /// </summary>
        public IRecurrenceInfo RecurrenceInfo { get; set; }

        /// <summary>
        /// The pattern an occurrence belongs to; null for other appointments.
        /// </summary>
        public AppointmentItem RecurrencePattern { get; internal set; }

        /// <summary>
        /// The 0-based number of an occurrence within its series.
        /// </summary>
        public int RecurrenceIndex { get; internal set; }

        /// <summary>
        /// The values of the custom field mappings, by custom field name.
        /// </summary>
        public IDictionary<string, object> CustomFields { get; } = new Dictionary<string, object>();

        public TimeSpan Duration
        {
            get { return End - Start; }
        }

        public override string ToString()
        {
            return Start.ToString("g") + " - " + End.ToString("t") + " " + Subject;
        }
    }

    /// <summary>
    /// An appointment label: id, caption and color. Unless a color is set on the label or read from its source
    /// object, the storage's palette gives it one.
    /// </summary>
    public class AppointmentLabelItem : SourceObjectContainer
    {
        object id;
        string caption;
        Color color = Color.White;
        bool hasOwnColor;

        public object Id
        {
            get { return id; }
            set { SetProperty(ref id, value, nameof(Id)); }
        }

        public string Caption
        {
            get { return caption; }
            set { SetProperty(ref caption, value, nameof(Caption)); }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                hasOwnColor = true;
                SetProperty(ref color, value, nameof(Color));
            }
        }

        /// <summary>
        /// A color from the storage's palette (<paramref name="fromStorage"/>) does not replace the label's own color.
        /// </summary>
        internal void SetColor(Color value, bool fromStorage)
        {
            if (fromStorage && hasOwnColor)
            {
                return;
            }
            SetProperty(ref color, value, nameof(Color));
        }

        /// <summary>
        /// Takes id, caption and (if mapped) color from <paramref name="sourceObject"/> through
        /// <paramref name="mappings"/>.
        /// </summary>
        internal override void WriteTo(object sourceObject, MappingsBase mappings)
        {
            base.WriteTo(sourceObject, mappings);
            if (mappings is AppointmentLabelMappings labelMappings)
            {
                MappingValues.Write(sourceObject, labelMappings.Id, Id);
                MappingValues.Write(sourceObject, labelMappings.Caption, Caption);
                MappingValues.Write(sourceObject, labelMappings.Color, Color);
            }
        }

        internal void Bind(object sourceObject, MappingsBase mappings)
        {
            SourceObject = sourceObject;
            var labelMappings = mappings as AppointmentLabelMappings;
            if (sourceObject == null || labelMappings == null)
            {
                return;
            }
            Id = MappingValues.Read(sourceObject, labelMappings.Id, typeof(object));
            Caption = MappingValues.ReadString(sourceObject, labelMappings.Caption);
            if (MappingValues.TryReadColor(sourceObject, labelMappings.Color, out var mappedColor))
            {
                Color = mappedColor;
            }
        }
    }

    /// <summary>
    /// An appointment status (free, busy, ...): id, caption and its own color.
    /// </summary>
    public class AppointmentStatusItem : SourceObjectContainer
    {
        object id;
        string caption;
        Color color = Color.White;

        public object Id
        {
            get { return id; }
            set { SetProperty(ref id, value, nameof(Id)); }
        }

        public string Caption
        {
            get { return caption; }
            set { SetProperty(ref caption, value, nameof(Caption)); }
        }

        public Color Color
        {
            get { return color; }
            set { SetProperty(ref color, value, nameof(Color)); }
        }

        internal override void WriteTo(object sourceObject, MappingsBase mappings)
        {
            base.WriteTo(sourceObject, mappings);
            if (mappings is AppointmentStatusMappings statusMappings)
            {
                MappingValues.Write(sourceObject, statusMappings.Id, Id);
                MappingValues.Write(sourceObject, statusMappings.Caption, Caption);
                MappingValues.Write(sourceObject, statusMappings.Color, Color);
            }
        }

        internal void Bind(object sourceObject, MappingsBase mappings)
        {
            SourceObject = sourceObject;
            var statusMappings = mappings as AppointmentStatusMappings;
            if (sourceObject == null || statusMappings == null)
            {
                return;
            }
            Id = MappingValues.Read(sourceObject, statusMappings.Id, typeof(object));
            Caption = MappingValues.ReadString(sourceObject, statusMappings.Caption);
            if (MappingValues.TryReadColor(sourceObject, statusMappings.Color, out var mappedColor))
            {
                Color = mappedColor;
            }
        }
    }

    /// <summary>
    /// The palette label colors are taken from, by label position.
    /// </summary>
    public class LabelColorCollection : ObservableCollection<Color>
    {
        /// <summary>
        /// A palette of the eleven default colors, one per default label.
        /// </summary>
        public static LabelColorCollection CreateDefault()
        {
            var colors = new LabelColorCollection();
            foreach (var hex in new[] { "#FFFFFF", "#FF8A80", "#82B1FF", "#B9F6CA", "#FFFF8D", "#FFD180", "#80D8FF", "#CCFF90", "#EA80FC", "#A7FFEB", "#FF80AB" })
            {
                colors.Add(Color.FromHex(hex));
            }
            return colors;
        }
    }

    /// <summary>
    /// Asks the app for a new source object of an item; a handler sets <see cref="Instance"/>.
    /// </summary>
    public class CreateSourceObjectEventArgs : EventArgs
    {
        public CreateSourceObjectEventArgs(ItemType itemType)
        {
            ItemType = itemType;
        }

        public ItemType ItemType { get; }
        public object Instance { get; set; }
    }

    public class ItemsCollectionChangedEventArgs : EventArgs
    {
        public ItemsCollectionChangedEventArgs(ItemType itemType, NotifyCollectionChangedEventArgs changeArgs, IList collection)
        {
            ItemType = itemType;
            ChangeArgs = changeArgs;
            Collection = collection;
        }

        public ItemType ItemType { get; }
        public NotifyCollectionChangedEventArgs ChangeArgs { get; }
        public IList Collection { get; }
    }

    public class ItemPropertyChangedEventArgs : EventArgs
    {
        public ItemPropertyChangedEventArgs(ItemType itemType, SourceObjectContainer item, string propertyName)
        {
            ItemType = itemType;
            Item = item;
            PropertyName = propertyName;
        }

        public ItemType ItemType { get; }
        public SourceObjectContainer Item { get; }
        public string PropertyName { get; }
    }
}
