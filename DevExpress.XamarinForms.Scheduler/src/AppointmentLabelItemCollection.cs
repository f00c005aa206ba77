/*
 * Keeps the scheduler's appointment labels in sync with their data storage: it creates label items
 * from source objects, gives each label a color by its position, and relays list and item changes
 * to the storage. New items get a color from the storage's label palette and a PropertyChanged
 * subscription when they enter the list, and lose the subscription when they leave. The storage,
 * given to the constructor and read as DataStorage, supplies the palette and the data source, and
 * receives every change event.
 */
using System.Collections.Specialized;
using System.Text;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Scheduler { 
	public class AppointmentLabelItemCollection : SchedulerBoundCollectionBase<AppointmentLabelItem> {
		public AppointmentLabelItemCollection(SchedulerDataStorage storage)
			: base(storage) {
		}
		/// <summary>
		/// Adds eleven labels with Ids 0 through 10 and localized captions. No color is set here;
		/// each label gets its color from its position through UpdateColor.
		/// </summary>
		internal void FillDefaultLabels() {
			AddRange(new AppointmentLabelItem[] { new AppointmentLabelItem() { Id = 0, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_None) }, new AppointmentLabelItem() { Id = 1, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_Important) },
				new AppointmentLabelItem() { Id = 2, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_Business) }, new AppointmentLabelItem() { Id = 3, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_Personal) },
				new AppointmentLabelItem() { Id = 4, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_Vacation) }, new AppointmentLabelItem() { Id = 5, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_MustAttend) },
				new AppointmentLabelItem() { Id = 6, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_TravelRequired) }, new AppointmentLabelItem() { Id = 7, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_NeedsPreparation) },
				new AppointmentLabelItem() { Id = 8, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_Birthday) }, new AppointmentLabelItem() { Id = 9, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_Anniversary) },
				new AppointmentLabelItem() { Id = 10, Caption = SchedulerLocalizer.GetString(SchedulerStringId.AppointmentLabel_PhoneCall)} });
		}
		/// <summary>
		/// Recolors every label by its current index, so the whole list follows the current
		/// ActualLabelColors.
		/// </summary>
		internal void UpdateColors() {
			for(int i = 0; i < Count; i++) {
				UpdateColor(this[i], i);
			}
		}
		void UpdateColor(AppointmentLabelItem item, int index) {
			item.SetColor(GetLabelColor(index), true);
		}
		/// <summary>
		/// Cycles through the palette: with 11 labels and 8 colors, index 9 gets colors[9 % 8] =
		/// colors[1]. A null or empty palette gives White for every label.
		/// </summary>
		Color GetLabelColor(int index) {
			LabelColorCollection colors = DataStorage.ActualLabelColors;
			if(colors == null || colors.Count == 0)
				return Color.White;
			return colors[index % colors.Count];
		}
		/// <summary>
		/// A data source may supply its own source object by setting Instance in its
		/// CreateSourceObject handler. With no data source, or when no handler sets Instance, the
		/// base object is used.
		/// </summary>
		protected override object CreateSourceObjectCore() {
			DataSource dataSource = DataStorage.DataSource;
			if(dataSource == null) 
				return base.CreateSourceObjectCore();
			var e = new CreateSourceObjectEventArgs(ItemType.LabelItem);
			dataSource.RaiseCreateSourceObject(e);
			return e.Instance ?? base.CreateSourceObjectCore();
		}
		/// <summary>
		/// Builds a label that reads its values from the source object through the collection's
		/// Mappings.
		/// </summary>
		protected override AppointmentLabelItem CreateItemCore(object sourceObject) {
			var item = new AppointmentLabelItem();
			item.Bind(sourceObject, Mappings);
			return item;
		}
		/// <summary>
		/// The base handler runs first, then the storage hears about the change. Removed items are
		/// unsubscribed before new items are colored and subscribed.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
			base.OnCollectionChanged(e);
			DataStorage.RaiseItemsCollectionChanged(new ItemsCollectionChangedEventArgs(ItemType.LabelItem, e, this));
			if(e.OldItems != null) {
				foreach(AppointmentLabelItem oldItem in e.OldItems) {
					Unsubscribe(oldItem);
				}
			}
			if(e.NewItems != null) {
				// NewStartingIndex is the position of the first inserted item; the counter
				// advances so each inserted item gets the color for its own position.
				int index = e.NewStartingIndex;
				foreach(AppointmentLabelItem newItem in e.NewItems) {
					UpdateColor(newItem, index);
					Subscribe(newItem);
					index++;
				}
			}
		}
		void Subscribe(AppointmentLabelItem item) {
			item.PropertyChanged += OnItemPropertyChanged;
		}
		void Unsubscribe(AppointmentLabelItem item) {
			item.PropertyChanged -= OnItemPropertyChanged;
		}
		/// <summary>
		/// Forwards an item's property change to the storage as a LabelItem change. The sender is
		/// cast to SourceObjectContainer, so items must be of that type.
		/// </summary>
		void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
			DataStorage.RaiseItemPropertyChanged(new ItemPropertyChangedEventArgs(ItemType.LabelItem, (SourceObjectContainer) sender, e.PropertyName));
		}
	}
}
