/*
 * Defines shared Style objects in code for XAML to take through x:Static. Each getter returns the
 * one instance built when the class is first used, so every element using a style shares it. The
 * three private colours feed the text and button styles.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Extensions
{
    /// <summary>
    /// Styles the XAML takes with x:Static (the user setup page's page, card, label, entry and
    /// button looks), in the colours of the app's theme (Styles/Global.xaml).
    /// </summary>
    public static class Styling
    {
        /// <summary>
        /// Static initializers run in declaration order, so these colours must stay above the
        /// styles that read them; moved below, the styles would capture default Color values.
        /// </summary>
        private static readonly Color ThemeColor = Color.FromHex("#1976D2");
        private static readonly Color TextColor = Color.FromHex("#212121");
        private static readonly Color LabelColor = Color.FromHex("#616161");

        public static Style ContentPageStyle { get; } = new Style(typeof(ContentPage))
        {
            Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#F5F5F5") } }
        };

        /// <summary>
        /// Setter values must match each property's type: Frame.CornerRadius takes a float, hence
        /// 8f. Thickness(8, 4) gives 8 on the left and right and 4 on the top and bottom.
        /// </summary>
        public static Style CardFrameStyle { get; } = new Style(typeof(Frame))
        {
            Setters =
            {
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                new Setter { Property = Frame.CornerRadiusProperty, Value = 8f },
                new Setter { Property = Frame.HasShadowProperty, Value = false },
                new Setter { Property = View.MarginProperty, Value = new Thickness(8, 4) }
            }
        };

        /// <summary>
        /// Font sizes are written as doubles (16d) because Label.FontSize is a double; an int would
        /// not match the property type.
        /// </summary>
        public static Style DepartmentCardTextStyle { get; } = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = 16d },
                new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                new Setter { Property = Label.TextColorProperty, Value = TextColor }
            }
        };

        public static Style ClientsUserInputLabelStyle { get; } = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = 12d },
                new Setter { Property = Label.TextColorProperty, Value = LabelColor }
            }
        };

        public static Style DepartmentUserInputFieldStyle { get; } = new Style(typeof(Label))
        {
            Setters =
            {
                new Setter { Property = Label.FontSizeProperty, Value = 14d },
                new Setter { Property = Label.TextColorProperty, Value = TextColor }
            }
        };

        public static Style UserSetupEntryStyle { get; } = new Style(typeof(Entry))
        {
            Setters =
            {
                new Setter { Property = Entry.FontSizeProperty, Value = 14d },
                new Setter { Property = Entry.TextColorProperty, Value = TextColor }
            }
        };

        /// <summary>
        /// Same text settings as UserSetupEntryStyle, plus a 16-unit margin on the left and right
        /// and none above or below.
        /// </summary>
        public static Style StandardTextInputStyle { get; } = new Style(typeof(Entry))
        {
            Setters =
            {
                new Setter { Property = Entry.FontSizeProperty, Value = 14d },
                new Setter { Property = Entry.TextColorProperty, Value = TextColor },
                new Setter { Property = View.MarginProperty, Value = new Thickness(16, 0) }
            }
        };

        /// <summary>
        /// Button.CornerRadius is an int, so 4 is written without a suffix, unlike the frame's
        /// float.
        /// </summary>
        public static Style StandardSmallButtonStyle { get; } = new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = Button.FontSizeProperty, Value = 12d },
                new Setter { Property = Button.TextColorProperty, Value = Color.White },
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = ThemeColor },
                new Setter { Property = Button.CornerRadiusProperty, Value = 4 }
            }
        };

        /// <summary>
        /// No font size is set, so the button keeps its default size, and it takes the larger
        /// corner radius of 8.
        /// </summary>
        public static Style StandardPositiveButtonStyle { get; } = new Style(typeof(Button))
        {
            Setters =
            {
                new Setter { Property = Button.TextColorProperty, Value = Color.White },
                new Setter { Property = VisualElement.BackgroundColorProperty, Value = ThemeColor },
                new Setter { Property = Button.CornerRadiusProperty, Value = 8 }
            }
        };
    }
}
