/*
 * Builds the check-out page's service tile in code: a rounded frame holding a bound description
 * and price, styled for light or dark theme. Tapping the tile sends its bound item to
 * CommandServiceSelected on the nearest ancestor CheckOutPageViewModel. Data triggers on the
 * item's Selected flag swap the frame background and the label text styling, and resources are
 * looked up on the page first and the application second.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPage : ContentPage
    {

        private object LoadServiceTemplate()
        {
            var frame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(10)
            };
            frame.SetAppThemeColor(Frame.BorderColorProperty, Color.FromHex("#f4f4f4"), Color.FromHex("#161b28"));
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#000000"));
            frame.CornerRadius = 5;
            frame.HasShadow = false;
            frame.WidthRequest = 75;

            var tap = new TapGestureRecognizer();
            // The frame's own binding context is the service item, so the command is found by
            // walking up to an ancestor whose context is a CheckOutPageViewModel.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandServiceSelected",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CheckOutPageViewModel))));
            // The "." path passes the whole bound item as the command parameter.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            frame.GestureRecognizers.Add(tap);

            var selectedTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Selected"),
                Value = true
            };
            selectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = FindResource("ThemeIconColor")
            });
            frame.Triggers.Add(selectedTrigger);

            var unselectedTrigger = new DataTrigger(typeof(Frame))
            {
                Binding = new Binding("Selected"),
                Value = false
            };
            // This colour is resolved once, when the tile is built, so it follows the theme active
            // at that moment rather than later theme changes.
            unselectedTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = ThemeColor(Color.FromHex("#FFFFFF"), Color.FromHex("#000000"))
            });
            frame.Triggers.Add(unselectedTrigger);

            // The first row keeps the default star height and takes the remaining space for the
            // description; the Auto row sizes to the price.
            var grid = new Grid { RowSpacing = 0 };
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var descriptionLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = (double)FindResource("FontSize9"),
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap
            };
            descriptionLabel.SetBinding(Label.TextProperty, "ShortDesc");
            descriptionLabel.TextColor = Color.Goldenrod;
            descriptionLabel.Triggers.Add(CreateSelectedLabelTrigger());
            grid.Children.Add(descriptionLabel);

            var priceLabel = new Label();
            Grid.SetRow(priceLabel, 1);
            priceLabel.FontSize = (double)FindResource("FontSize9");
            priceLabel.HorizontalTextAlignment = TextAlignment.Center;
            // C2 formats with the current culture's currency and two decimals, so 12.5 shows as
            // "$12.50" under en-US.
            priceLabel.SetBinding(Label.TextProperty, "Price", stringFormat: "{0:C2}");
            priceLabel.SetAppThemeColor(Label.TextColorProperty, Color.DimGray, Color.White);
            priceLabel.Triggers.Add(CreateSelectedLabelTrigger());
            grid.Children.Add(priceLabel);

            frame.Content = grid;
            return frame;
        }

        /// <summary>
        /// Gives each label its own trigger instance, turning the text bold and white while
        /// Selected is true.
        /// </summary>
        private static DataTrigger CreateSelectedLabelTrigger()
        {
            var trigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("Selected"),
                Value = true
            };
            trigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            trigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            return trigger;
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The application dictionary's indexer throws if the key is missing there too.
            return Application.Current.Resources[key];
        }

        private static Color ThemeColor(Color light, Color dark)
        {
            // When there is no current application, the light colour is used.
            return Application.Current?.RequestedTheme == OSAppTheme.Dark ? dark : light;
        }
    }
}
