/*
 * Lets XAML declare a Mapping with a field name, converter and conversion behavior in
 * markup-extension syntax.
 */
namespace DevExpress.XamarinForms.Scheduler {
	using System;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	public class MappingExtension : IMarkupExtension {
		public string FieldName { get; set; }
		public IValueConverter Converter { get; set; }
		public MappingConversionBehavior ConversionBehavior { get; set; }
		public MappingExtension() {
		}
		public MappingExtension(string fieldName) {
			this.FieldName = fieldName;
		}
		/// <summary>
		/// Returns a new Mapping on each call, copying the three properties as they are; the
		/// service provider is not used.
		/// </summary>
		public object ProvideValue(IServiceProvider serviceProvider) {
			return new Mapping() {
				FieldName = this.FieldName,
				Converter = this.Converter,
				ConversionBehavior = this.ConversionBehavior
			};
		}
	}
}
