/*
 * Builds the page's view tree in code: a title bar, plan details with a benefits list, and a
 * visits overlay bound to ShowVisits.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class CustomerBenefitsPage : ContentPage
    {
        /// <summary>
        /// The shade and visits frame are added to the root grid after the details, so they draw on
        /// top of them.
        /// </summary>
        private void InitializeComponent()
        {
            var mobileTemplate = new DataTemplate(LoadMobileTemplate);
            var tabletTemplate = new DataTemplate(LoadTabletTemplate);
            Resources = new ResourceDictionary
            {
                { "NegateBoolConverter", new NegateBoolConverter() },
                { "MobileTemplate", mobileTemplate },
                { "TabletTemplate", tabletTemplate }
            };

            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            // Title bar
            var homeTap = new TapGestureRecognizer();
            homeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandGoHome");

            var homeIcon = new FontImageSource
            {
                Glyph = "\uF4B0",
                Color = Color.White
            };
            homeIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

            var homeButton = new Grid
            {
                Padding = new Thickness(20, 0, 10, 0),
                HorizontalOptions = LayoutOptions.Start,
                IsVisible = Device.Idiom == TargetIdiom.Desktop
            };
            homeButton.GestureRecognizers.Add(homeTap);
            homeButton.Children.Add(new Image { Source = homeIcon });

            var planNameLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(planNameLabel, 1);
            planNameLabel.SetBinding(Label.TextProperty, "PlanName");

            var titleView = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            titleView.Children.Add(homeButton);
            titleView.Children.Add(planNameLabel);
            NavigationPage.SetTitleView(this, titleView);

            // Plan details
            var makeModelLabel = new Label
            {
                FontSize = 18,
                Margin = new Thickness(5, 0, 5, 0),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = Device.Idiom == TargetIdiom.Phone ? TextAlignment.Start : TextAlignment.Center
            };
            makeModelLabel.SetBinding(Label.TextProperty, "MakeModel");
            makeModelLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);

            var vehicleNumberLabel = new Label
            {
                FontSize = 18,
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = Device.Idiom == TargetIdiom.Phone ? TextAlignment.Start : TextAlignment.Center,
                Margin = new Thickness(5, 5, 5, 0)
            };
            Grid.SetRow(vehicleNumberLabel, 1);
            vehicleNumberLabel.SetBinding(Label.TextProperty, "VehicleNumber");
            vehicleNumberLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);

            var startDateCaption = new Label
            {
                Text = (string)new TranslateExtension { Text = "StringStartDate" }.ProvideValue(null),
                FontSize = 12
            };
            startDateCaption.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);

            var startDateLabel = new Label { FontSize = 14 };
            startDateLabel.SetBinding(Label.TextProperty, "StartDate");
            Grid.SetRow(startDateLabel, 1);
            startDateLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);

            var endDateCaption = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Text = (string)new TranslateExtension { Text = "StringEndDate" }.ProvideValue(null)
            };
            Grid.SetColumn(endDateCaption, 1);
            endDateCaption.SetAppThemeColor(Label.TextColorProperty, Color.DarkGray, Color.LightGray);

            var endDateLabel = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(endDateLabel, 1);
            Grid.SetRow(endDateLabel, 1);
            endDateLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            endDateLabel.SetBinding(Label.TextProperty, "EndDate");

            var datesGrid = new Grid
            {
                Margin = new Thickness(5, 10, 5, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) }
                }
            };
            Grid.SetRow(datesGrid, 2);
            datesGrid.Children.Add(startDateCaption);
            datesGrid.Children.Add(startDateLabel);
            datesGrid.Children.Add(endDateCaption);
            datesGrid.Children.Add(endDateLabel);

            var benefitsList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                SelectionMode = ListViewSelectionMode.None,
                Style = (Style)Application.Current.Resources["ListViewStyle"],
                BackgroundColor = Color.Transparent,
                HasUnevenRows = false,
                RowHeight = Device.Idiom == TargetIdiom.Phone ? 120 : 60,
                VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never,
                ItemTemplate = Device.Idiom == TargetIdiom.Phone ? mobileTemplate : tabletTemplate
            };
            benefitsList.SetBinding(ListView.ItemsSourceProperty, "CustomerBenefits");
            Grid.SetRow(benefitsList, 3);

            var detailsGrid = new Grid
            {
                Margin = new Thickness(5, 10, 5, 0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition()
                }
            };
            detailsGrid.Children.Add(makeModelLabel);
            detailsGrid.Children.Add(vehicleNumberLabel);
            detailsGrid.Children.Add(datesGrid);
            detailsGrid.Children.Add(benefitsList);

            // Visits overlay
            var visitsShade = new Grid
            {
                BackgroundColor = Color.Black,
                Opacity = 0.7,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            visitsShade.SetBinding(VisualElement.IsVisibleProperty, "ShowVisits");

            var closeVisitsTap = new TapGestureRecognizer();
            closeVisitsTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandCloseVisits");

            var closeVisitsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                TextColor = Color.White,
                Margin = new Thickness(0, 0, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "\uF00D",
                FontSize = 22
            };
            closeVisitsLabel.SetDynamicResource(Label.FontFamilyProperty, "FAShapesFontFamily");
            closeVisitsLabel.GestureRecognizers.Add(closeVisitsTap);

            var visitsHeader = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            visitsHeader.Children.Add(closeVisitsLabel);

            var visitsList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                HasUnevenRows = true,
                Style = (Style)Application.Current.Resources["ListViewStyle"],
                SelectionMode = ListViewSelectionMode.None,
                BackgroundColor = Color.Transparent,
                RowHeight = -1,
                Margin = new Thickness(5, 0, 5, 0),
                VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never,
                ItemTemplate = new DataTemplate(LoadVisitTemplate)
            };
            visitsList.SetBinding(ListView.ItemsSourceProperty, "Visits");
            Grid.SetRow(visitsList, 1);

            var visitsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(30) },
                    new RowDefinition()
                }
            };
            visitsGrid.Children.Add(visitsHeader);
            visitsGrid.Children.Add(visitsList);

            var visitsFrame = new Frame
            {
                Padding = new Thickness(0),
                Margin = new Thickness(10),
                CornerRadius = 10,
                HasShadow = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = visitsGrid
            };
            visitsFrame.SetBinding(VisualElement.IsVisibleProperty, "ShowVisits");
            visitsFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#e3e3e3"), Color.FromHex("#1B1F2A"));

            var rootGrid = new Grid();
            rootGrid.Children.Add(detailsGrid);
            rootGrid.Children.Add(visitsShade);
            rootGrid.Children.Add(visitsFrame);

            var rootFrame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(0, 5, 0, 10),
                Margin = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = rootGrid
            };
            rootFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#e3e3e3"), Color.FromHex("#1B1F2A"));

            Content = rootFrame;
        }
    }
}
