/*
 * Describes how one item property is read from a named source field, with an optional value
 * converter and a conversion direction. XAML strings become Mappings through the type converter.
 */
using System;
using System.Linq.Expressions;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.Forms;
namespace DevExpress.XamarinForms.Scheduler {
	[TypeConverter(typeof(MappingConverter))]
	public class Mapping : FreezableBase{
		/// <summary>
		/// Fills the static name fields used for change notification; they have no initializers, so
		/// their textual position after this constructor does not matter.
		/// </summary>
		static Mapping() {
			FieldNameName = BindableBase.GetPropertyName(() => ((Mapping) null).FieldName);
			ConverterName = BindableBase.GetPropertyName(() => ((Mapping) null).Converter);
			ConversionBehaviorName = BindableBase.GetPropertyName(() => ((Mapping) null).ConversionBehavior);
		}
		static readonly string FieldNameName;
		static readonly string ConverterName;
		static readonly string ConversionBehaviorName;
		string fieldName;
		IValueConverter converter;
		MappingConversionBehavior conversionBehavior;
		/// <summary>
		/// Lets a plain field name stand for a mapping; a null or empty name gives null, which
		/// leaves the property unmapped.
		/// </summary>
		public static implicit operator Mapping(string fieldName) {
			if(string.IsNullOrEmpty(fieldName))
				return null;
			return new Mapping(fieldName);
		}
		/// <summary>
		/// Both constructors start with BetweenFieldAndMapping as the conversion behavior.
		/// </summary>
		public Mapping() {
			conversionBehavior = MappingConversionBehavior.BetweenFieldAndMapping;
		}
		public Mapping(string fieldName) {
			this.fieldName = fieldName;
			conversionBehavior = MappingConversionBehavior.BetweenFieldAndMapping;
		}
		public string FieldName {
			get { return fieldName; }
			set {
				this.SetProperty(ref fieldName, value, FieldNameName);
			}
		}
		public IValueConverter Converter {
			get { return converter; }
			set {
				this.SetProperty(ref converter, value, ConverterName);
			}
		}
		public MappingConversionBehavior ConversionBehavior {
			get { return conversionBehavior; }
			set {
				this.SetProperty(ref conversionBehavior, value, ConversionBehaviorName);
			}
		}
		/// <summary>
		/// Set by MappingsBase.Freeze to a wrapper built from this mapping and the storage.
		/// </summary>
		internal IValueConverter ActualConverter { get; set; }
		protected override void FreezeCore() {
		}
	}
}
