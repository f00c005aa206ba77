/*
 * A labelled text input built on a Grid, whose bindable properties push their values into the
 * child elements title, entry and frame created by InitializeComponent. Each property-changed
 * callback casts the target to TextEditor and writes to one of those children, so the properties
 * only work on TextEditor instances. Text and IsValueRequired share the validation styling: both
 * reset the title and frame colors, then mark them red when a value is required and the entry text
 * is null, empty or whitespace. Because both callbacks recompute the colors, the result is the
 * same whichever of the two is set last.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextEditor : Grid
    {
        /// <summary>
        /// Title is shown in the title child; the callback only copies the new string and applies
        /// no styling.
        /// </summary>
        public static readonly BindableProperty TitleProperty =
            BindableProperty.CreateAttached(
                propertyName: "Title",
                returnType: typeof(string),
                declaringType: typeof(TextEditor),
                defaultValue: default(string),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textBox = (TextEditor)bindable;
                    textBox.title.Text = (string)newValue;
                });

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Text defaults to two-way binding. Its callback copies the new value into the entry and
        /// then re-evaluates the required-value styling against that entry text.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.CreateAttached(
                propertyName: "Text",
                returnType: typeof(string),
                declaringType: typeof(TextEditor),
                defaultValue: default(string),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textBox = (TextEditor)bindable;
                    textBox.entry.Text = (string)newValue;

                    // Neutral colors are applied first so that an earlier red state is cleared
                    // when the text becomes non-blank or no value is required. The border is
                    // silver in the light theme and black in any other theme.
                    textBox.title.TextColor = Color.Gray;
                    textBox.frame.BorderColor = Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;

                    if (textBox.IsValueRequired)
                    {
                        // For example, with IsValueRequired true, "  " gives a red title and
                        // border, while "abc" gives a gray title and the theme border color.
                        textBox.title.TextColor = string.IsNullOrWhiteSpace(textBox.entry.Text) ? Color.Red : Color.Gray;
                        // The nested conditional reads as red when blank, otherwise silver in the
                        // light theme, otherwise black.
                        textBox.frame.BorderColor = string.IsNullOrWhiteSpace(textBox.entry.Text) ? Color.Red : Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
                    }
                });

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly BindableProperty IsValueRequiredProperty =
            BindableProperty.CreateAttached(
                propertyName: "IsValueRequired",
                returnType: typeof(bool),
                declaringType: typeof(TextEditor),
                defaultValue: false,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textBox = (TextEditor)bindable;

                    textBox.title.TextColor = Color.Gray;
                    textBox.frame.BorderColor = Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;

                    // The new flag is read from newValue and the text from the entry, so turning
                    // the requirement on immediately flags text that is already blank.
                    if ((bool)newValue)
                    {
                        textBox.title.TextColor = string.IsNullOrWhiteSpace(textBox.entry.Text) ? Color.Red : Color.Gray;
                        textBox.frame.BorderColor = string.IsNullOrWhiteSpace(textBox.entry.Text) ? Color.Red : Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light ? Color.Silver : Color.Black;
                    }
                });

        public bool IsValueRequired
        {
            get { return (bool)GetValue(IsValueRequiredProperty); }
            set { SetValue(IsValueRequiredProperty, value); }
        }
        

        /// <summary>
        /// Property-changed callbacks run only when a value changes, so the 10.0 default reaches
        /// title.FontSize only if the child does not already have that size.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "TitleFontSize",
                returnType: typeof(double),
                declaringType: typeof(TextEditor),
                defaultValue: 10.0,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textBox = (TextEditor)bindable;
                    textBox.title.FontSize = (double)newValue;
                });

        public double TitleFontSize
        {
            get { return (double)GetValue(TitleFontSizeProperty); }
            set { SetValue(TitleFontSizeProperty, value); }
        }

        /// <summary>
        /// The 13.0 default applies to the entry font in the same way as the title font default.
        /// </summary>
        public static readonly BindableProperty TextFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "TextFontSize",
                returnType: typeof(double),
                declaringType: typeof(TextEditor),
                defaultValue: 13.0,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textBox = (TextEditor)bindable;
                    textBox.entry.FontSize = (double)newValue;
                });

        public double TextFontSize
        {
            get { return (double)GetValue(TextFontSizeProperty); }
            set { SetValue(TextFontSizeProperty, value); }
        }

        /// <summary>
        /// Color.Default leaves the entry using its platform default text color until another color
        /// is set.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.CreateAttached(
                propertyName: "TextColor",
                returnType: typeof(Color),
                declaringType: typeof(TextEditor),
                defaultValue: Color.Default,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textBox = (TextEditor)bindable;
                    textBox.entry.TextColor = (Color)newValue;
                });

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        /// <summary>
        /// The margin is applied to the inner frame, not to the Grid itself, so it offsets the
        /// bordered area within the control.
        /// </summary>
        public static readonly BindableProperty FrameMarginProperty =
            BindableProperty.CreateAttached(
                propertyName: "FrameMargin",
                returnType: typeof(Thickness),
                declaringType: typeof(TextEditor),
                defaultValue: new Thickness(0.0d, 0.0d, 0.0d, 0.0d),
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textEditor = (TextEditor)bindable;
                    textEditor.frame.Margin = (Thickness)newValue;
                });

        public Thickness FrameMargin
        {
            get { return (Thickness)GetValue(FrameMarginProperty); }
            set { SetValue(FrameMarginProperty, value); }
        }

        /// <summary>
        /// The callback only moves focus to the entry when the value changes to true.
        /// </summary>
        public static readonly BindableProperty IsTextFocusedProperty =
            BindableProperty.CreateAttached(
                propertyName: "IsTextFocused",
                returnType: typeof(bool),
                declaringType: typeof(TextEditor),
                defaultValue: false,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    TextEditor textEditor = (TextEditor)bindable;
                    // False triggers no unfocus. Because callbacks fire only on change, setting
                    // true while the value is already true does not refocus.
                    if ((bool)newValue)
                    {
                        textEditor.entry.Focus();
                    }
                });

        public bool IsTextFocused
        {
            get { return (bool)GetValue(IsTextFocusedProperty); }
            set { SetValue(IsTextFocusedProperty, value); }
        }

        public TextEditor()
        {
            InitializeComponent();

            // Title and Text are copied once here because their callbacks do not run for the
            // default values. The children only exist after InitializeComponent, so this must
            // follow it.
            title.Text = Title;
            entry.Text = Text;
        }
    }
}
