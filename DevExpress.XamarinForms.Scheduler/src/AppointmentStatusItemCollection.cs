/*
 * Keeps the scheduler's appointment statuses in sync with their data storage: it creates status
 * items from source objects and relays list and item changes to the storage. Unlike labels,
 * statuses carry their own colors and are never recolored by position. Items are subscribed to
 * PropertyChanged when added and unsubscribed when removed.
 */
using System.Collections.Specialized;
using System.Text;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.Forms.Internals;
using System.ComponentModel;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Scheduler {
	public class AppointmentStatusItemCollection : SchedulerBoundCollectionBase<AppointmentStatusItem> {		
		public AppointmentStatusItemCollection(SchedulerDataStorage storage)
			: base(storage) {
		}
		/// <summary>
		/// Adds five statuses with Ids 0 through 4, localized captions, and a fixed color for each.
		/// </summary>
		internal void FillDefaultStatuses() {
			AddRange(new AppointmentStatusItem[] { new AppointmentStatusItem() { Id = 0, Caption = SchedulerLocalizer.GetString(SchedulerStringId.Caption_Free), Color = Color.FromHex("#38852B") },
				new AppointmentStatusItem() { Id = 1, Caption = SchedulerLocalizer.GetString(SchedulerStringId.Caption_Tentative),  Color = Color.FromHex("#BFBFBF") },
				new AppointmentStatusItem() { Id = 2, Caption = SchedulerLocalizer.GetString(SchedulerStringId.Caption_Busy), Color = Color.FromHex("#2088FF") },
				new AppointmentStatusItem() { Id = 3, Caption = SchedulerLocalizer.GetString(SchedulerStringId.Caption_OutOfOffice), Color = Color.FromHex("#DC0B86") },
				new AppointmentStatusItem() { Id = 4, Caption = SchedulerLocalizer.GetString(SchedulerStringId.Caption_WorkingElsewhere), Color = Color.FromHex("#F6FF00") } });
		}
		protected override AppointmentStatusItem CreateItemCore(object sourceObject) {
			var item = new AppointmentStatusItem();
			item.Bind(sourceObject, Mappings);
			return item;
		}
		/// <summary>
		/// Same pattern as for labels, but asks the data source for a StatusItem object.
		/// </summary>
		protected override object CreateSourceObjectCore() {
			DataSource dataSource = DataStorage.DataSource;
			if(dataSource == null)
				return base.CreateSourceObjectCore();
			var e = new CreateSourceObjectEventArgs(ItemType.StatusItem);
			dataSource.RaiseCreateSourceObject(e);
			return e.Instance ?? base.CreateSourceObjectCore();
		}
		/// <summary>
		/// The base handler runs first, then the storage is notified. After that, removed items are
		/// unsubscribed and added ones are subscribed.
		/// </summary>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
			base.OnCollectionChanged(e);
			DataStorage.RaiseItemsCollectionChanged(new ItemsCollectionChangedEventArgs(ItemType.StatusItem, e, this));
			if(e.OldItems != null) {
				foreach(AppointmentStatusItem oldItem in e.OldItems) {
					Unsubscribe(oldItem);
				}
			}
			if(e.NewItems != null) {
				foreach(AppointmentStatusItem newItem in e.NewItems) {
					Subscribe(newItem);
				}
			}
		}
		void Subscribe(AppointmentStatusItem item) {
			item.PropertyChanged += OnItemPropertyChanged;
		}
		void Unsubscribe(AppointmentStatusItem item) {
			item.PropertyChanged -= OnItemPropertyChanged;
		}
		/// <summary>
		/// Forwards an item's property change to the storage as a StatusItem change. The sender
		/// must be a SourceObjectContainer.
		/// </summary>
		void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) {
			DataStorage.RaiseItemPropertyChanged(new ItemPropertyChangedEventArgs(ItemType.StatusItem, (SourceObjectContainer) sender, e.PropertyName));
		}
	}
}
