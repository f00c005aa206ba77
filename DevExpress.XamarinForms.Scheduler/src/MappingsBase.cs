/*
 * Base for the label, status and appointment mapping sets. It holds the Id mapping and a list of
 * custom field mappings, and prepares all of them for use by attaching storage-aware converters
 * before freezing.
 */
namespace DevExpress.XamarinForms.Scheduler {
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq.Expressions;
	using Internal;
	using Xamarin.Forms;
	/// <summary>
	/// In XAML, child elements of a mappings object go into CustomFieldMappings.
	/// </summary>
	[DefaultProperty("CustomFieldMappings")]
	[ContentProperty("CustomFieldMappings")]
	public abstract class MappingsBase : FreezableBase {
		Mapping id;
		readonly FreezableBase.FreezableCollectionBase<CustomFieldMapping> customFieldMappings = new FreezableBase.FreezableCollectionBase<CustomFieldMapping>();
		protected MappingsBase() {
			this.customFieldMappings = new FreezableBase.FreezableCollectionBase<CustomFieldMapping>();
		}
		public Mapping Id {
			get { return id; }
			set { this.SetProperty(ref id, value, "Id"); }
		}
		public ObservableCollection<CustomFieldMapping> CustomFieldMappings {
			get {
				return this.customFieldMappings;
			}
		}
		protected abstract IEnumerable<Mapping> Mappings { get; }
		/// <summary>
		/// Wraps each mapped property's converter, and each custom field's converter, with the
		/// storage before calling Freeze(), so every mapping has its ActualConverter by the time it
		/// is frozen. Null mappings are skipped.
		/// </summary>
		internal void Freeze(SchedulerDataStorage scheduler) {
			foreach(Mapping mapping in Mappings) {
				if(mapping != null)
					mapping.ActualConverter = SchedulerMappingConverterWrapper.Create(mapping, scheduler);
			}
			foreach(CustomFieldMapping customFieldMapping in CustomFieldMappings) {
				if(customFieldMapping.Mapping != null)
					customFieldMapping.Mapping.ActualConverter = SchedulerMappingConverterWrapper.Create(customFieldMapping.Mapping, scheduler);
			}
			Freeze();
		}
		internal abstract bool CheckRequiredMappings();
		/// <summary>
		/// Freezes each non-null mapping from the subclass list, then the custom field collection.
		/// </summary>
		protected override void FreezeCore() {
			foreach(Mapping mapping in Mappings) {
				if(mapping != null)
					mapping.Freeze();
			}
			this.customFieldMappings.Freeze();
		}
	}
}
