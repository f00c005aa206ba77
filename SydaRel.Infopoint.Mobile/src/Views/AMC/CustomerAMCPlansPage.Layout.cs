/*
 * Builds the page's layout in code, where phones get 90-pixel rows and the mobile item template.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class CustomerAMCPlansPage : ContentPage
    {
        /// <summary>
        /// Only on desktop does the page show the home button and keep the list's scrollbar always
        /// visible.
        /// </summary>
        private void InitializeComponent()
        {
            var mobileTemplate = new DataTemplate(LoadMobileTemplate);
            var tabletTemplate = new DataTemplate(LoadTabletTemplate);

            var resources = new ResourceDictionary();
            resources.Add("NegateBoolConverter", new NegateBoolConverter());
            resources.Add("MobileTemplate", mobileTemplate);
            resources.Add("TabletTemplate", tabletTemplate);
            Resources = resources;

            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            bool isDesktop = Device.Idiom == TargetIdiom.Desktop;
            bool isPhone = Device.Idiom == TargetIdiom.Phone;

            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var homeGrid = new Grid
            {
                Padding = new Thickness(20, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = isDesktop
            };
            var homeTap = new TapGestureRecognizer();
            homeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandGoHome");
            homeGrid.GestureRecognizers.Add(homeTap);

            var homeIcon = new FontImageSource
            {
                Glyph = "\uF4B0",
                Color = Color.White
            };
            homeIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            homeGrid.Children.Add(new Image { Source = homeIcon });
            titleGrid.Children.Add(homeGrid);

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = (string)new TranslateExtension { Text = "StringCustomerAMCPlans" }.ProvideValue(null),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(titleLabel, 1);
            titleGrid.Children.Add(titleLabel);

            NavigationPage.SetTitleView(this, titleGrid);

            var frame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(0, 5, 0, 10),
                Margin = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#e3e3e3"), Color.FromHex("#1B1F2A"));

            var plansList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SelectionMode = ListViewSelectionMode.None,
                Margin = new Thickness(5, 10, 5, 5),
                BackgroundColor = Color.Transparent,
                Style = (Style)Application.Current.Resources["ListViewStyle"],
                HasUnevenRows = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = isPhone ? 90 : 65,
                VerticalScrollBarVisibility = isDesktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never,
                ItemTemplate = isPhone ? mobileTemplate : tabletTemplate
            };
            plansList.SetBinding(ListView.ItemsSourceProperty, "CustomerAMCPlans");

            frame.Content = plansList;
            Content = frame;
        }
    }
}
