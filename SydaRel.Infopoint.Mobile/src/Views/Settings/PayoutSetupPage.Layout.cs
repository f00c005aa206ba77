/*
 * Builds the payout setup page in code: a title bar, an option checkbox, a bound list of payout
 * settings, and a save button restyled by DetailsFilled triggers.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings {

    public partial class PayoutSetupPage : ContentPage {

        private void InitializeComponent() {
            Resources = new ResourceDictionary();
            Resources.Add("NegateBoolConverter", new NegateBoolConverter());
            if (FindPageResource("ThemeIconColor") is Color themeIconColor)
                BackgroundColor = themeIconColor;

            var titleGrid = new Grid { VerticalOptions = LayoutOptions.Center };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = FindPageResource("FAShapesFontFamily") as string,
                FontSize = 24,
                TextColor = Color.White,
                Text = "\uf060",
                IsVisible = Device.Idiom == TargetIdiom.Desktop
            };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandGoBack"));
            backLabel.GestureRecognizers.Add(backTap);
            titleGrid.Children.Add(backLabel);

            var titleLabel = new Label {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = (string)new TranslateExtension { Text = "StringPayoutSetup" }.ProvideValue(null),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(titleLabel, 1);
            switch (Device.RuntimePlatform) {
                case Device.iOS:
                    titleLabel.Margin = new Thickness(-25, 0, 0, 0);
                    break;
                case Device.Android:
                case Device.UWP:
                    titleLabel.Margin = new Thickness(-60, 0, 0, 0);
                    break;
            }
            titleGrid.Children.Add(titleLabel);
            NavigationPage.SetTitleView(this, titleGrid);

            var mainFrame = new Frame {
                CornerRadius = 0f,
                Padding = new Thickness(0, 5, 0, 50),
                Margin = new Thickness(0, 0, 0, 0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            mainFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

            var mainGrid = new Grid { RowSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            var optionGrid = new Grid { Margin = new Thickness(20, 5, 20, 5) };
            Grid.SetRow(optionGrid, 0);
            optionGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            optionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            optionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var optionLabel = new Label {
                HorizontalOptions = LayoutOptions.Start,
                Text = "Use different Accounts for Services and Products",
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            optionLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            optionGrid.Children.Add(optionLabel);

            var optionCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.EndAndExpand };
            Grid.SetColumn(optionCheckBox, 1);
            optionCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSameasAbove"));
            optionCheckBox.IsEnabled = true;
            optionGrid.Children.Add(optionCheckBox);
            mainGrid.Children.Add(optionGrid);

            var scrollView = new ScrollView {
                VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never
            };
            Grid.SetRow(scrollView, 1);
            var settingsLayout = new StackLayout();
            settingsLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("PayoutSettings"));
            settingsLayout.Spacing = 0;
            BindableLayout.SetItemTemplate(settingsLayout, new DataTemplate(LoadPayoutTemplate));
            scrollView.Content = settingsLayout;
            mainGrid.Children.Add(scrollView);

            var buttonLayout = new StackLayout {
                Padding = new Thickness(15, 10, 15, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 20,
                VerticalOptions = LayoutOptions.End
            };
            Grid.SetRow(buttonLayout, 2);

            var saveButton = new Button { Padding = new Thickness(0) };
            saveButton.SetBinding(Button.CommandProperty, new Binding("CommandSave"));
            saveButton.HorizontalOptions = LayoutOptions.FillAndExpand;
            saveButton.IsEnabled = true;
            saveButton.Style = FindPageResource("SecondaryActionButtonStyle") as Style;
            saveButton.Text = (string)new TranslateExtension { Text = "StringSave" }.ProvideValue(null);

            var notFilledTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("DetailsFilled"), Value = "False" };
            notFilledTrigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindPageResource("SecondaryActionButtonStyle") });
            saveButton.Triggers.Add(notFilledTrigger);

            var filledTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("DetailsFilled"), Value = "True" };
            filledTrigger.Setters.Add(new Setter { Property = VisualElement.StyleProperty, Value = FindPageResource("SaveButtonStyle") });
            saveButton.Triggers.Add(filledTrigger);

            buttonLayout.Children.Add(saveButton);
            mainGrid.Children.Add(buttonLayout);
            mainFrame.Content = mainGrid;
            Content = mainFrame;
        }

        /// <summary>
        /// Checks the page's own resources first, then the application's, and returns null when
        /// neither holds the key.
        /// </summary>
        private object FindPageResource(string key) {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
