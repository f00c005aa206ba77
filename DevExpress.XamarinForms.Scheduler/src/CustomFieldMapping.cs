/*
 * Names one extra source field to carry along with an item. The Name falls back to the field name
 * when the mapping is frozen.
 */
using System.Linq.Expressions;
using DevExpress.XamarinForms.Scheduler.Internal;
namespace DevExpress.XamarinForms.Scheduler {
	public class CustomFieldMapping : FreezableBase {
		static readonly string NameName;
		static readonly string MappingName;
		string name;
		Mapping mapping;
		/// <summary>
		/// Takes the property names from expressions, so renaming a property keeps its change
		/// notification in step.
		/// </summary>
		static CustomFieldMapping() {
			NameName = BindableBase.GetPropertyName(() => ((CustomFieldMapping) null).Name);
			MappingName = BindableBase.GetPropertyName(() => ((CustomFieldMapping) null).Mapping);
		}
		public string Name {
			get { return name; }
			set { this.SetProperty(ref name, value, NameName); }
		}
		public Mapping Mapping {
			get { return mapping; }
			set { this.SetProperty(ref mapping, value, MappingName); }
		}
		/// <summary>
		/// An empty Name becomes the mapping's FieldName, so a custom field named only by its
		/// mapping still gets a key. Mapping must be set by this point.
		/// </summary>
		protected override void FreezeCore() {
			if(string.IsNullOrEmpty(Name))
				Name = this.Mapping.FieldName;
			Mapping.Freeze();
		}
	}
}
