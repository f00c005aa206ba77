/*
 * Wraps four child inputs for address, city, state and pincode in one Grid. Each field gets its
 * own bindable properties for text, maximum length, keyboard, text color, text font size and title
 * font size. Each property's change callback casts the owner back to this control and forwards the
 * new value to the matching child, so the store and the child agree only once a change has fired.
 * A change to any of the four text properties also resets that child's text color to gray.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomLocationEntry : Grid
    {
        /// <summary>
        /// Builds the children from markup, then copies the four text properties into them. Nothing
        /// can set a property on this instance before its own constructor runs, so AddressText and
        /// the others still return their null defaults here, and each child's Text is set to null.
        /// </summary>
        public CustomLocationEntry()
        {
            // Must come first, because the four child fields stay null until this call assigns
            // them from the markup; the assignments below would throw NullReferenceException
            // without it.
            InitializeComponent();

            // These four copies run only once; later text updates reach the children only through
            // the propertyChanged callbacks below.
            addressentry.Text = AddressText;
            cityentry.Text = CityText;
            stateentry.Text = StateText;
            pincodeentry.Text = PincodeText;
        }

        /// <summary>
        /// Registered with CreateAttached, so it can be set on any bindable object, but the
        /// callback casts the target to CustomLocationEntry and throws InvalidCastException for any
        /// other type. Binding is one-way: a bound source value flows into this property, and
        /// nothing here copies the user's typing back, so AddressText keeps the last value assigned
        /// from outside.
        /// </summary>
        public static readonly BindableProperty AddressTextProperty =
            BindableProperty.CreateAttached(
                propertyName: "AddressText", 
                typeof(string), 
                typeof(CustomLocationEntry),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay, 
                validateValue: null, 
                propertyChanged: (bindable, oldValue, newValue) => {
                    // Xamarin.Forms runs this callback only when the stored value actually
                    // changes, so assigning the same string twice, or null while the value is
                    // still the null default, leaves the child untouched.
                    var customEntry = (CustomLocationEntry)bindable;
                    customEntry.addressentry.Text = (string)newValue;
                    // Runs on every text change and after the text is pushed, so it overwrites any
                    // color set earlier through AddressTextColor. Example: set AddressTextColor to
                    // Red, then AddressText to "12 Main St", and the child shows gray text.
                    // Assigning Red again does not restore it, because the stored color is still
                    // Red and no change callback fires; only a different color value does.
                    customEntry.addressentry.TextColor = Color.Gray;
                });
        /// <summary>
        /// The getter reads the bindable store, not the child's current Text, so it does not
        /// reflect what the user has typed.
        /// </summary>
        public string AddressText
        {
            get { return (string)GetValue(AddressTextProperty); }
            set { SetValue(AddressTextProperty, value); }
        }


        /// <summary>
        /// Works like AddressTextProperty for the city child: one-way, null default, and each
        /// change replaces the child's text and forces its color to gray.
        /// </summary>
        public static readonly BindableProperty CityTextProperty =
            BindableProperty.CreateAttached(
                propertyName: "CityText",
                typeof(string),
                typeof(CustomLocationEntry),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var customEntry = (CustomLocationEntry)bindable;
                    customEntry.cityentry.Text = (string)newValue;
                    // Overrides any CityTextColor applied before this change, in the same way as
                    // the address callback.
                    customEntry.cityentry.TextColor = Color.Gray;
                });
        public string CityText
        {
            get { return (string)GetValue(CityTextProperty); }
            set { SetValue(CityTextProperty, value); }
        }


        /// <summary>
        /// Works the same way for the state child; setting it on any object other than this control
        /// throws InvalidCastException at the cast below.
        /// </summary>
        public static readonly BindableProperty StateTextProperty =
            BindableProperty.CreateAttached(
                propertyName: "StateText",
                typeof(string),
                typeof(CustomLocationEntry),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var customEntry = (CustomLocationEntry)bindable;
                    customEntry.stateentry.Text = (string)newValue;
                    customEntry.stateentry.TextColor = Color.Gray;
                });
        public string StateText
        {
            get { return (string)GetValue(StateTextProperty); }
            set { SetValue(StateTextProperty, value); }
        }

        /// <summary>
        /// Works the same way for the pincode child; changing it to null pushes null into the
        /// child's Text and still sets the color to gray.
        /// </summary>
        public static readonly BindableProperty PincodeTextProperty =
            BindableProperty.CreateAttached(
                propertyName: "PincodeText",
                typeof(string),
                typeof(CustomLocationEntry),
                defaultValue: null,
                defaultBindingMode: BindingMode.OneWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var customEntry = (CustomLocationEntry)bindable;
                    customEntry.pincodeentry.Text = (string)newValue;
                    customEntry.pincodeentry.TextColor = Color.Gray;
                });
        public string PincodeText
        {
            get { return (string)GetValue(PincodeTextProperty); }
            set { SetValue(PincodeTextProperty, value); }
        }


        /// <summary>
        /// The default is 0, and Xamarin.Forms does not call propertyChanged for a default value,
        /// so the child keeps the MaxLength it already has until a different value is assigned.
        /// Example: setting AddressMaxLength to 0 first does nothing, setting 40 pushes 40 into the
        /// child, and setting 0 after that pushes 0.
        /// </summary>
        public static readonly BindableProperty MaxLengthPropertyAddress =
            BindableProperty.CreateAttached(
                "AddressMaxLength",
                typeof(int),
                typeof(CustomLocationEntry),
                0,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((CustomLocationEntry)bindable).addressentry.MaxLength = (int)newValue);

        /// <summary>
        /// The default binding mode is two-way, so a bound source would receive changes made to
        /// this property; only outside assignments change it here.
        /// </summary>
        public int AddressMaxLength
        {
            get { return (int)GetValue(MaxLengthPropertyAddress); }
            set { SetValue(MaxLengthPropertyAddress, value); }
        }

        /// <summary>
        /// Follows the same default-0 rule as the address length: the child's MaxLength is written
        /// only after the first assignment of a value other than 0.
        /// </summary>
        public static readonly BindableProperty MaxLengthPropertyCity =
            BindableProperty.CreateAttached(
                "CityMaxLength",
                typeof(int),
                typeof(CustomLocationEntry),
                0,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((CustomLocationEntry)bindable).cityentry.MaxLength = (int)newValue);

        public int CityMaxLength
        {
            get { return (int)GetValue(MaxLengthPropertyCity); }
            set { SetValue(MaxLengthPropertyCity, value); }
        }

        /// <summary>
        /// Forwards only to the state child's MaxLength; the other three children keep their own
        /// limits.
        /// </summary>
        public static readonly BindableProperty MaxLengthPropertyState =
            BindableProperty.CreateAttached(
                "StateMaxLength",
                typeof(int),
                typeof(CustomLocationEntry),
                0,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((CustomLocationEntry)bindable).stateentry.MaxLength = (int)newValue);

        public int StateMaxLength
        {
            get { return (int)GetValue(MaxLengthPropertyState); }
            set { SetValue(MaxLengthPropertyState, value); }
        }

        /// <summary>
        /// Example: setting 8 pushes 8 into the pincode child's MaxLength, and setting 8 again
        /// fires nothing because the value is unchanged.
        /// </summary>
        public static readonly BindableProperty MaxLengthPropertyPincode =
            BindableProperty.CreateAttached(
                "PincodeMaxLength",
                typeof(int),
                typeof(CustomLocationEntry),
                0,
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                    ((CustomLocationEntry)bindable).pincodeentry.MaxLength = (int)newValue);

        public int PincodeMaxLength
        {
            get { return (int)GetValue(MaxLengthPropertyPincode); }
            set { SetValue(MaxLengthPropertyPincode, value); }
        }

        //keyboard attached properties
        public static readonly BindableProperty AddressKeyboardProperty =
            BindableProperty.CreateAttached("AddressKeyboard", typeof(Keyboard), typeof(CustomLocationEntry), default(Keyboard), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).addressentry.Keyboard = (Keyboard)newValue);

        /// <summary>
        /// The default is default(Keyboard), which is null for this reference type, so no keyboard
        /// reaches the child until one is assigned; assigning null after a real keyboard pushes
        /// null into the child.
        /// </summary>
        public Keyboard AddressKeyboard
        {
            get { return (Keyboard)GetValue(AddressKeyboardProperty); }
            set { SetValue(AddressKeyboardProperty, value); }
        }

        /// <summary>
        /// The callback writes only cityentry.Keyboard, so each field can use a different keyboard.
        /// </summary>
        public static readonly BindableProperty CityKeyboardProperty =
            BindableProperty.CreateAttached("CityKeyboard", typeof(Keyboard), typeof(CustomLocationEntry), default(Keyboard), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).cityentry.Keyboard = (Keyboard)newValue);

        public Keyboard CityKeyboard
        {
            get { return (Keyboard)GetValue(CityKeyboardProperty); }
            set { SetValue(CityKeyboardProperty, value); }
        }

        public static readonly BindableProperty StateKeyboardProperty =
            BindableProperty.CreateAttached("StateKeyboard", typeof(Keyboard), typeof(CustomLocationEntry), default(Keyboard), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).stateentry.Keyboard = (Keyboard)newValue);

        public Keyboard StateKeyboard
        {
            get { return (Keyboard)GetValue(StateKeyboardProperty); }
            set { SetValue(StateKeyboardProperty, value); }
        }

        /// <summary>
        /// Example: assigning Keyboard.Numeric forwards that same instance to the pincode child.
        /// </summary>
        public static readonly BindableProperty PincodeKeyboardProperty =
            BindableProperty.CreateAttached("PincodeKeyboard", typeof(Keyboard), typeof(CustomLocationEntry), default(Keyboard), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).pincodeentry.Keyboard = (Keyboard)newValue);

        public Keyboard PincodeKeyboard
        {
            get { return (Keyboard)GetValue(PincodeKeyboardProperty); }
            set { SetValue(PincodeKeyboardProperty, value); }
        }

        /// <summary>
        /// With Color.Default as the default, the child's TextColor is not touched until a
        /// different color is set. The address text callback also writes this child's TextColor, so
        /// whichever of the two changed last decides the color shown.
        /// </summary>
        public static readonly BindableProperty AddressTextColorProperty =
            BindableProperty.CreateAttached(
                propertyName: "AddressTextColor",
                typeof(Color),
                typeof(CustomLocationEntry),
                Color.Default,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).addressentry.TextColor = (Color)newValue);

        /// <summary>
        /// After AddressText changes, this getter still returns the last color assigned here, even
        /// though the child now shows gray, because the text callback writes the child directly and
        /// not this property.
        /// </summary>
        public Color AddressTextColor
        {
            get { return (Color)GetValue(AddressTextColorProperty); }
            set { SetValue(AddressTextColorProperty, value); }
        }

        /// <summary>
        /// Follows the same last-writer rule with CityText, whose changes force the child back to
        /// gray.
        /// </summary>
        public static readonly BindableProperty CityTextColorProperty =
            BindableProperty.CreateAttached(
                propertyName: "CityTextColor",
                typeof(Color),
                typeof(CustomLocationEntry),
                Color.Default,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).cityentry.TextColor = (Color)newValue);

        public Color CityTextColor
        {
            get { return (Color)GetValue(CityTextColorProperty); }
            set { SetValue(CityTextColorProperty, value); }
        }

        public static readonly BindableProperty StateTextColorProperty =
            BindableProperty.CreateAttached(
                propertyName: "StateTextColor",
                typeof(Color),
                typeof(CustomLocationEntry),
                Color.Default,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).stateentry.TextColor = (Color)newValue);

        public Color StateTextColor
        {
            get { return (Color)GetValue(StateTextColorProperty); }
            set { SetValue(StateTextColorProperty, value); }
        }

        /// <summary>
        /// Changing PincodeText after this color is set makes the pincode child gray, while this
        /// property keeps reporting the old stored color.
        /// </summary>
        public static readonly BindableProperty PincodeTextColorProperty =
            BindableProperty.CreateAttached(
                propertyName: "PincodeTextColor",
                typeof(Color),
                typeof(CustomLocationEntry),
                Color.Default,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).pincodeentry.TextColor = (Color)newValue);

        public Color PincodeTextColor
        {
            get { return (Color)GetValue(PincodeTextColorProperty); }
            set { SetValue(PincodeTextColorProperty, value); }
        }

        /// <summary>
        /// The default of 13 stays in the store and is not sent to the child, because no callback
        /// fires for a default value. Setting 13 explicitly is not a change either, so only a
        /// different size, such as 15, reaches addressentry.TextFontSize.
        /// </summary>
        public static readonly BindableProperty AddressTextFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "AddressTextFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                13d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).addressentry.TextFontSize = (double)newValue);

        public double AddressTextFontSize
        {
            get { return (double)GetValue(AddressTextFontSizeProperty); }
            set { SetValue(AddressTextFontSizeProperty, value); }
        }

        /// <summary>
        /// Sets only the city child's TextFontSize, which is separate from its title size below.
        /// </summary>
        public static readonly BindableProperty CityTextFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "CityTextFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                13d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).cityentry.TextFontSize = (double)newValue);

        public double CityTextFontSize
        {
            get { return (double)GetValue(CityTextFontSizeProperty); }
            set { SetValue(CityTextFontSizeProperty, value); }
        }

        public static readonly BindableProperty StateTextFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "StateTextFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                13d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).stateentry.TextFontSize = (double)newValue);

        public double StateTextFontSize
        {
            get { return (double)GetValue(StateTextFontSizeProperty); }
            set { SetValue(StateTextFontSizeProperty, value); }
        }

        /// <summary>
        /// Sets only the pincode child's TextFontSize; the title size is set separately by
        /// PincodeTitleFontSizeProperty.
        /// </summary>
        public static readonly BindableProperty PincodeTextFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "PincodeTextFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                13d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).pincodeentry.TextFontSize = (double)newValue);

        public double PincodeTextFontSize
        {
            get { return (double)GetValue(PincodeTextFontSizeProperty); }
            set { SetValue(PincodeTextFontSizeProperty, value); }
        }

        /// <summary>
        /// The title size defaults to 10, separate from the text size default of 13. As with the
        /// other defaults, 10 stays in the store and is not forwarded, so the child keeps its own
        /// title size until a different value is set.
        /// </summary>
        public static readonly BindableProperty AddressTitleFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "AddressTitleFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                10d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).addressentry.TitleFontSize = (double)newValue);

        /// <summary>
        /// Returns 10 if nothing has been assigned, whatever title size the child is actually
        /// using.
        /// </summary>
        public double AddressTitleFontSize
        {
            get { return (double)GetValue(AddressTitleFontSizeProperty); }
            set { SetValue(AddressTitleFontSizeProperty, value); }
        }

        public static readonly BindableProperty CityTitleFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "CityTitleFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                10d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).cityentry.TitleFontSize = (double)newValue);

        public double CityTitleFontSize
        {
            get { return (double)GetValue(CityTitleFontSizeProperty); }
            set { SetValue(CityTitleFontSizeProperty, value); }
        }

        public static readonly BindableProperty StateTitleFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "StateTitleFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                10d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).stateentry.TitleFontSize = (double)newValue);

        public double StateTitleFontSize
        {
            get { return (double)GetValue(StateTitleFontSizeProperty); }
            set { SetValue(StateTitleFontSizeProperty, value); }
        }

        /// <summary>
        /// Each of the four fields has this same group of six properties, while the constructor
        /// copies only the text; a new field needs all six registrations and its own copy there to
        /// match.
        /// </summary>
        public static readonly BindableProperty PincodeTitleFontSizeProperty =
            BindableProperty.CreateAttached(
                propertyName: "PincodeTitleFontSize",
                typeof(double),
                typeof(CustomLocationEntry),
                10d,
                defaultBindingMode: BindingMode.TwoWay,
                validateValue: null,
                propertyChanged: (bindable, oldValue, newValue) => ((CustomLocationEntry)bindable).pincodeentry.TitleFontSize = (double)newValue);

        public double PincodeTitleFontSize
        {
            get { return (double)GetValue(PincodeTitleFontSizeProperty); }
            set { SetValue(PincodeTitleFontSizeProperty, value); }
        }
    }
}
