/*
 * Picker that carries bindable styling values for a normal and a highlighted state: border,
 * background, cursor, insets and text alignment. Because the values sit in the bindable property
 * system, styles, bindings and XAML can set them. The class only stores the values and does no
 * rendering.
 */
using DevExpress.XamarinForms.Core.Internal;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal {
	public class PickerEx : Picker, IHighlightable {
		/// <summary>
		/// Every color property starts as Color.Default, which leaves the platform's usual color in
		/// place until one is assigned.
		/// </summary>
		public static readonly BindableProperty BorderColorProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, Color>(o => o.BorderColor, Color.Default);
		public static readonly BindableProperty HighlightedBorderColorProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, Color>(o => o.HighlightedBorderColor, Color.Default);
		public static readonly BindableProperty HighlightedBackgroundColorProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, Color>(o => o.HighlightedBackgroundColor, Color.Default);
		public static readonly BindableProperty CursorColorProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, Color>(o => o.CursorColor, Color.Default);
		/// <summary>
		/// The corner radius starts at 4 units.
		/// </summary>
		public static readonly BindableProperty BorderRadiusProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, double>(o => o.BorderRadius, 4);
		/// <summary>
		/// Both thicknesses start at 1, so the normal and highlighted looks differ only by color
		/// until one thickness is set.
		/// </summary>
		public static readonly BindableProperty BorderThicknessProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, double>(o => o.BorderThickness, 1);
		public static readonly BindableProperty HighlightedBorderThicknessProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, double>(o => o.HighlightedBorderThickness, 1);
		/// <summary>
		/// A Thickness of 0 means no inner padding on any side.
		/// </summary>
		public static readonly BindableProperty InsetsProperty = BindingUtils.Instance.CreateBindableProperty<PickerEx, Thickness>(o => o.Insets, new Thickness(0));
		/// <summary>
		/// default(TextAlignment) is Start, the enum's first member.
		/// </summary>
		public static readonly BindableProperty HorizontalTextAlignmentProperty =
			BindingUtils.Instance.CreateBindableProperty<PickerEx, TextAlignment>((PickerEx o) => o.HorizontalTextAlignment, default(TextAlignment));

		/// <summary>
		/// These accessors only forward to GetValue/SetValue, so a styled or bound value is exactly
		/// what they return.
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
