/*
 * Date picker that adds bindable styling values for a normal and a highlighted state, covering the
 * border, background, cursor, inner insets and text alignment. Each value is stored in the
 * bindable property system, so styles, bindings and XAML can set it. The class itself only holds
 * these values and contains no drawing code.
 */
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal {
	public class DatePickerEx : DatePicker, IHighlightable {
		/// <summary>
		/// All color properties default to Color.Default, which means the platform's usual color
		/// until a value is assigned.
		/// </summary>
		public static readonly BindableProperty BorderColorProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, Color>(o => o.BorderColor, Color.Default);
		public static readonly BindableProperty HighlightedBorderColorProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, Color>(o => o.HighlightedBorderColor, Color.Default);
		public static readonly BindableProperty HighlightedBackgroundColorProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, Color>(o => o.HighlightedBackgroundColor, Color.Default);
		public static readonly BindableProperty CursorColorProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, Color>(o => o.CursorColor, Color.Default);
		/// <summary>
		/// The corner radius defaults to 4 units when nothing else is set.
		/// </summary>
		public static readonly BindableProperty BorderRadiusProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, double>(o => o.BorderRadius, 4);
		/// <summary>
		/// The normal and highlighted thicknesses both default to 1, so the two states differ only
		/// in color until one thickness is changed.
		/// </summary>
		public static readonly BindableProperty BorderThicknessProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, double>(o => o.BorderThickness, 1);
		public static readonly BindableProperty HighlightedBorderThicknessProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, double>(o => o.HighlightedBorderThickness, 1);
		/// <summary>
		/// A Thickness of 0 means zero padding on all four sides.
		/// </summary>
		public static readonly BindableProperty InsetsProperty = BindingUtils.Instance.CreateBindableProperty<DatePickerEx, Thickness>(o => o.Insets, new Thickness(0));
		/// <summary>
		/// default(TextAlignment) is the enum's first member, Start.
		/// </summary>
		public static readonly BindableProperty HorizontalTextAlignmentProperty = 
			BindingUtils.Instance.CreateBindableProperty<DatePickerEx, TextAlignment>((DatePickerEx o) => o.HorizontalTextAlignment, default(TextAlignment));

		/// <summary>
		/// Each wrapper goes only through GetValue/SetValue, so a value applied by a style or
		/// binding is exactly what the getter returns.
		/// </summary>
		public Color BorderColor {
			get { return (Color)GetValue(BorderColorProperty); }
			set { SetValue(BorderColorProperty, value); }
		}
		public Color HighlightedBorderColor {
			get { return (Color)GetValue(HighlightedBorderColorProperty); }
			set { SetValue(HighlightedBorderColorProperty, value); }
		}
		public Color HighlightedBackgroundColor {
			get { return (Color)GetValue(HighlightedBackgroundColorProperty); }
			set { SetValue(HighlightedBackgroundColorProperty, value); }
		}
		public double BorderThickness {
			get { return (double)GetValue(BorderThicknessProperty); }
			set { SetValue(BorderThicknessProperty, value); }
		}
		public double HighlightedBorderThickness {
			get { return (double)GetValue(HighlightedBorderThicknessProperty); }
			set { SetValue(HighlightedBorderThicknessProperty, value); }
		}
		public double BorderRadius {
			get { return (double)GetValue(BorderRadiusProperty); }
			set { SetValue(BorderRadiusProperty, value); }
		}
		public Color CursorColor {
			get { return (Color)GetValue(CursorColorProperty); }
			set { SetValue(CursorColorProperty, value); }
		}
		public Thickness Insets {
			get { return (Thickness)GetValue(InsetsProperty); }
			set { SetValue(InsetsProperty, value); }
		}
		public TextAlignment HorizontalTextAlignment {
			get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
			set { SetValue(HorizontalTextAlignmentProperty, value); }
		}
	}
}
