/*
 * Builds the insurance reminder page in code. The title view holds a home button, shown only on
 * desktop, and a translated title. Below it, a filter card holds from/to date pickers and a search
 * button, and the rest of the page is a scrolling vehicle list. The search tap runs the bound
 * search command with the parameter "Pending". CreateInsuranceDetailsView builds each vehicle's
 * row. Static helpers build the repeated icons, date grids and labels, and read colours and font
 * sizes from application resources.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InsuranceReminderPage : ContentPage
    {
        /// <summary>
        /// Builds the page in code; element names in bindings ("StartDate", "EndDate", "Vehicles",
        /// "CommandSearch", "CommandGoHome") must match the view model's property names, or the
        /// bindings silently do nothing.
        /// </summary>
        private void InitializeComponent()
        {
            bool isDesktop = Device.Idiom == TargetIdiom.Desktop;

            Resources = new ResourceDictionary
            {
                { "NegateBoolConverter", new NegateBoolConverter() }
            };
            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            // Title bar
            var titleGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var homeButton = new Grid
            {
                Padding = new Thickness(10, 0),
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = isDesktop
            };
            var homeTap = new TapGestureRecognizer();
            homeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandGoHome");
            homeButton.GestureRecognizers.Add(homeTap);
            homeButton.Children.Add(new Image { Source = CreateIcon("\uF4B0") });
            titleGrid.Children.Add(homeButton);

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate("StringInsurance"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Margin = GetTitleMargin()
            };
            Grid.SetColumn(titleLabel, 1);
            titleGrid.Children.Add(titleLabel);
            NavigationPage.SetTitleView(this, titleGrid);

            // Page body
            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(90) });
            mainGrid.RowDefinitions.Add(new RowDefinition());

            var filterFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0),
                CornerRadius = 10,
                HasShadow = false
            };
            filterFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

            var filterGrid = new Grid();
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition());
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var datesGrid = new Grid { HorizontalOptions = LayoutOptions.Fill };
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition());
            datesGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var startGrid = CreateDateGrid(0);
            startGrid.Children.Add(CreateDateLabel("StringFromDate"));
            var startPicker = new DatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(startPicker, 1);
            startPicker.SetBinding(DatePicker.DateProperty, "StartDate");
            startPicker.SetAppThemeColor(DatePicker.TextColorProperty, Color.Black, Color.White);
            startGrid.Children.Add(startPicker);
            datesGrid.Children.Add(startGrid);

            var endGrid = CreateDateGrid(1);
            endGrid.Children.Add(CreateDateLabel("StringToDate"));
            var endPicker = new DatePicker
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(endPicker, 1);
            endPicker.SetBinding(DatePicker.DateProperty, "EndDate");
            endPicker.SetAppThemeColor(DatePicker.TextColorProperty, Color.Black, Color.White);
            endGrid.Children.Add(endPicker);
            datesGrid.Children.Add(endGrid);

            filterGrid.Children.Add(datesGrid);

            var searchButton = new Grid
            {
                Padding = new Thickness(10),
                WidthRequest = 40,
                BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"],
                HorizontalOptions = LayoutOptions.End
            };
            Grid.SetColumn(searchButton, 1);
            var searchTap = new TapGestureRecognizer
            {
                CommandParameter = "Pending",
                NumberOfTapsRequired = 1
            };
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandSearch");
            searchButton.GestureRecognizers.Add(searchTap);
            searchButton.Children.Add(new Image { Source = CreateIcon("\uF4A4") });
            filterGrid.Children.Add(searchButton);

            filterFrame.Content = filterGrid;
            mainGrid.Children.Add(filterFrame);

            var listFrame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(10, 15, 10, 10),
                Margin = new Thickness(0, 0, 0, 0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(listFrame, 1);
            listFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#F4F4F4"), Color.FromHex("#161b28"));

            var scrollView = new ScrollView
            {
                VerticalScrollBarVisibility = isDesktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never
            };
            var vehicleList = new StackLayout();
            vehicleList.SetBinding(BindableLayout.ItemsSourceProperty, "Vehicles");
            BindableLayout.SetItemTemplate(vehicleList, new DataTemplate(CreateInsuranceDetailsView));
            scrollView.Content = vehicleList;
            listFrame.Content = scrollView;
            mainGrid.Children.Add(listFrame);

            Content = mainGrid;
        }

        /// <summary>
        /// Both the home and the search buttons use this, so the two icons share one white colour
        /// and one font source.
        /// </summary>
        private static FontImageSource CreateIcon(string glyph)
        {
            var icon = new FontImageSource
            {
                Glyph = glyph,
                Color = Color.White
            };
            // A dynamic resource rather than a fixed font, so the glyph follows whatever
            // "IconizeShapesFontFamily" resolves to at runtime.
            icon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            return icon;
        }

        /// <summary>
        /// Column 0 holds the start date and column 1 the end date. Row 0 takes the caption from
        /// CreateDateLabel and row 1 the picker, and both rows size to their content.
        /// </summary>
        private static Grid CreateDateGrid(int column)
        {
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                WidthRequest = 150
            };
            Grid.SetColumn(grid, column);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            return grid;
        }

        /// <summary>
        /// The caption is grey in the light theme and Gainsboro in the dark one. The font size cast
        /// throws if "FontSize12" is missing from the application resources or is not a double.
        /// </summary>
        private static Label CreateDateLabel(string textKey)
        {
            var label = new Label
            {
                Margin = new Thickness(5, 0),
                FontSize = (double)Application.Current.Resources["FontSize12"],
                Text = Translate(textKey)
            };
            label.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.Gainsboro);
            return label;
        }

        private static string Translate(string key)
        {
            // ProvideValue is called with a null service provider, so the extension must not
            // depend on it.
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }

        private static Thickness GetTitleMargin()
        {
            // Negative left margins pull the centred title back over the space taken by the
            // navigation bar; other platforms keep a zero margin.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return new Thickness(-25, 0, 0, 0);
                // Android and UWP share one case, so both get the same -60 offset.
                case Device.Android:
                case Device.UWP:
                    return new Thickness(-60, 0, 0, 0);
                default:
                    return default(Thickness);
            }
        }
    }
}
