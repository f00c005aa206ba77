/*
 * A grid control shows a title label and a value label. Their text and font sizes are bindable
 * properties whose change callbacks copy each new value into the child labels that
 * InitializeComponent builds. A callback runs only when a value changes, so the 10.0 font-size
 * defaults never reach the labels until a different size is set.
 */
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Controls
{
    public partial class LabelText : Grid
    {
        /// <summary>
        /// The callback casts its target to LabelText, so these attached properties only work on
        /// this control.
        /// </summary>
        public static readonly BindableProperty TitleProperty = BindableProperty.CreateAttached("Title", typeof(string), typeof(LabelText), default(string), BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((LabelText)bindable).title.Text = (string)newValue;
        });

        public static readonly BindableProperty TitleFontSizeProperty = BindableProperty.CreateAttached("TitleFontSize", typeof(double), typeof(LabelText), 10.0, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((LabelText)bindable).title.FontSize = (double)newValue;
        });

        /// <summary>
        /// Unlike the other three, Value binds OneWay by default, so changes flow from the source
        /// into the label only.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.CreateAttached("Value", typeof(string), typeof(LabelText), default(string), BindingMode.OneWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((LabelText)bindable).value.Text = (string)newValue;
        });

        public static readonly BindableProperty ValueFontSizeProperty = BindableProperty.CreateAttached("ValueFontSize", typeof(double), typeof(LabelText), 10.0, BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) =>
        {
            ((LabelText)bindable).value.FontSize = (double)newValue;
        });

        public LabelText()
        {
            // InitializeComponent has to run first, because title and value are null until it
            // creates them.
            InitializeComponent();

            // Title still holds its default here, since bound or XAML-set values arrive after
            // construction through the callback.
            title.Text = Title;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public double TitleFontSize
        {
            get => (double)GetValue(TitleFontSizeProperty);
            set => SetValue(TitleFontSizeProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double ValueFontSize
        {
            get => (double)GetValue(ValueFontSizeProperty);
            set => SetValue(ValueFontSizeProperty, value);
        }
    }
}
