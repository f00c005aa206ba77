/*
 * Builds the popup's whole view in code: a header with a profit or loss icon, three filter radio
 * buttons, a refreshable list and a close button, all bound to the binding context.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;

using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Overview
{
    public partial class RevenueDetailsPage : PopupPage
    {
        /// <summary>
        /// The template loaders get parentValues only after their templates exist, because each
        /// array contains the template itself.
        /// </summary>
        private void InitializeComponent()
        {
            var invertBoolConverter = new NegateBoolConverter();
            var converters = new ResourceDictionary
            {
                { "InvertBoolConverter", invertBoolConverter }
            };

            this.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#F1F3F5"), Color.FromHex("#1B1F2A"));

            var radioButtonTemplateLoader = new RadioButtonTemplateLoader { root = this };
            var radioButtonTemplate = new ControlTemplate(radioButtonTemplateLoader.LoadDataTemplate);
            radioButtonTemplateLoader.parentValues = new object[] { radioButtonTemplate, this };
            Resources.Add("RadioButtonTemplate", radioButtonTemplate);
            Resources.Add(converters);

            Animation = new ScaleAnimation
            {
                DurationIn = 400,
                DurationOut = 300,
                EasingIn = Easing.SinOut,
                EasingOut = Easing.SinIn,
                HasBackgroundAnimation = true,
                PositionIn = MoveAnimationOptions.Center,
                PositionOut = MoveAnimationOptions.Center,
                ScaleIn = 1.2,
                ScaleOut = 0.8
            };

            var frame = new Frame
            {
                Margin = new Thickness(10, 20),
                Padding = new Thickness(0),
                CornerRadius = 10,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            frame.SetAppThemeColor(BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#1B1F2A"));

            var mainGrid = new Grid { IsClippedToBounds = true };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // Header
            var headerGrid = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                HeightRequest = 40
            };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0
            };

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                FontSize = 18
            };
            titleLabel.SetBinding(Label.TextProperty, "PageTitle");
            headerStack.Children.Add(titleLabel);

            var profitIconLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                Margin = new Thickness(5, 0, 0, 0),
                FontFamily = (string)Application.Current.Resources["IconizeShapesFontFamily"],
                Text = "\uF10E",
                TextColor = Color.White
            };
            profitIconLabel.SetBinding(IsVisibleProperty, "IsProfit");
            Grid.SetColumn(profitIconLabel, 1);
            headerStack.Children.Add(profitIconLabel);

            var lossIconLabel = new Label
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                Margin = new Thickness(5, 0, 0, 0),
                FontFamily = (string)Application.Current.Resources["IconizeShapesFontFamily"],
                Text = "\uF262",
                TextColor = Color.White
            };
            lossIconLabel.SetBinding(IsVisibleProperty, "IsProfit", converter: invertBoolConverter);
            Grid.SetColumn(lossIconLabel, 1);
            headerStack.Children.Add(lossIconLabel);

            headerGrid.Children.Add(headerStack);
            mainGrid.Children.Add(headerGrid);

            // Filter
            var filterStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0, 5, 0, 0)
            };
            Grid.SetRow(filterStack, 1);

            RadioButton CreateFilterRadioButton(string isCheckedPath, string textKey)
            {
                var radioButton = new RadioButton
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    ControlTemplate = radioButtonTemplate
                };
                radioButton.SetBinding(RadioButton.IsCheckedProperty, isCheckedPath);

                var checkedChangedBehavior = new EventToCommandBehavior { EventName = "CheckedChanged" };
                checkedChangedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CommandFilterProfitRevenueStats");
                radioButton.Behaviors.Add(checkedChangedBehavior);

                var contentLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Text = (string)new TranslateExtension { Text = textKey }.ProvideValue(null),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.Center
                };
                contentLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                radioButton.Content = contentLabel;

                return radioButton;
            }

            filterStack.Children.Add(CreateFilterRadioButton("IsProduct", "StringProduct"));
            filterStack.Children.Add(CreateFilterRadioButton("IsCategory", "StringCategory"));
            filterStack.Children.Add(CreateFilterRadioButton("IsDepartment", "StringDepartment"));
            mainGrid.Children.Add(filterStack);

            // Details list
            var detailsListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Transparent,
                SelectionMode = ListViewSelectionMode.None,
                IsPullToRefreshEnabled = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["ListViewStyle"],
                VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop
                    ? ScrollBarVisibility.Always
                    : ScrollBarVisibility.Never
            };
            Grid.SetRow(detailsListView, 2);
            detailsListView.SetBinding(ListView.ItemsSourceProperty, "RevenueDetails");
            detailsListView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            detailsListView.SetBinding(ListView.RefreshCommandProperty, "CommandFilterProfitRevenueStats");

            var revenueDetailTemplateLoader = new RevenueDetailTemplateLoader { root = this };
            var revenueDetailTemplate = new DataTemplate(revenueDetailTemplateLoader.LoadDataTemplate);
            revenueDetailTemplateLoader.parentValues = new object[] { revenueDetailTemplate, detailsListView, mainGrid, frame, this };
            detailsListView.ItemTemplate = revenueDetailTemplate;
            mainGrid.Children.Add(detailsListView);

            // Footer
            var footerStack = new StackLayout
            {
                Padding = new Thickness(10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(footerStack, 3);

            var closeButton = new Button
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["CloseButtonStyle"],
                Text = (string)new TranslateExtension { Text = "StringClose" }.ProvideValue(null)
            };
            closeButton.SetBinding(Button.CommandProperty, "CommandClose");
            footerStack.Children.Add(closeButton);
            mainGrid.Children.Add(footerStack);

            frame.Content = mainGrid;
            Content = frame;
        }
    }
}
