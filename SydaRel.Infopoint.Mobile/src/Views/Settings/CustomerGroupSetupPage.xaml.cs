/*
 * Builds the group setup page's layout in code and binds its name entry, checkboxes, search,
 * customer list and buttons to the binding context.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class CustomerGroupSetupPage : ContentPage
    {
        private void InitializeComponent()
        {
            string Translate(string key) => (string)new TranslateExtension { Text = key }.ProvideValue(null);

            StackLayout CreateCheckOption(string isCheckedPath, Label caption)
            {
                var checkBox = new CheckBox
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 30
                };
                checkBox.SetBinding(CheckBox.IsCheckedProperty, isCheckedPath);

                caption.FontSize = (double)Application.Current.Resources["FontSize12"];
                caption.TextColor = Color.Gray;
                caption.VerticalTextAlignment = TextAlignment.Center;

                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0,
                    Children = { checkBox, caption }
                };
            }

            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            customers = new ScrollView();
            nameScope.RegisterName("customers", customers);
            if (customers.StyleId == null)
                customers.StyleId = "customers";

            Resources = new ResourceDictionary
            {
                { "NegateBoolConverter", new NegateBoolConverter() }
            };
            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            // Title bar
            var backLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                FontFamily = (string)Application.Current.Resources["FAShapesFontFamily"],
                FontSize = 24,
                TextColor = Color.White,
                Text = "\uF060",
                IsVisible = Device.Idiom == TargetIdiom.Desktop
            };
            var backTap = new TapGestureRecognizer();
            backTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandGoBack");
            backLabel.GestureRecognizers.Add(backTap);

            var titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                Text = Translate("StringGroupSetup"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                Margin = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(-25, 0, 0, 0)
                    : Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.UWP
                        ? new Thickness(-60, 0, 0, 0)
                        : new Thickness()
            };

            var titleGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            titleGrid.Children.Add(backLabel, 0, 0);
            titleGrid.Children.Add(titleLabel, 1, 0);
            NavigationPage.SetTitleView(this, titleGrid);

            // Group name
            var nameEntry = new TextEntry
            {
                Title = Translate("StringGroupName")
            };
            nameEntry.SetValue(TextEntry.IsValueRequiredProperty, true);
            nameEntry.SetValue(TextEntry.KeyboardProperty, Keyboard.Text);
            nameEntry.SetBinding(TextEntry.TextProperty, "Name");

            // Options
            var selectedLabel = new Label();
            selectedLabel.SetBinding(Label.TextProperty, "StringSelected");

            var optionsGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition(),
                    new ColumnDefinition(),
                    new ColumnDefinition()
                }
            };
            optionsGrid.Children.Add(CreateCheckOption("Selected", selectedLabel), 0, 0);
            optionsGrid.Children.Add(CreateCheckOption("Active", new Label { Text = Translate("StringActive") }), 1, 0);
            optionsGrid.Children.Add(CreateCheckOption("Male", new Label { Text = Translate("StringMale") }), 2, 0);
            optionsGrid.Children.Add(CreateCheckOption("Female", new Label { Text = Translate("StringFemale") }), 3, 0);

            // Search
            var searchEntry = new Entry
            {
                Margin = new Thickness(5, 0),
                IsSpellCheckEnabled = false,
                Style = (Style)Application.Current.Resources["InvisbleLineEntryStyle"],
                FontSize = (double)new OnIdiom<double>
                {
                    Phone = (double)Application.Current.Resources["FontSize14"],
                    Tablet = 20,
                    Desktop = 20
                }
            };
            searchEntry.SetBinding(Entry.TextProperty, "SearchText");
            searchEntry.SetAppThemeColor(Entry.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

            var searchIconSource = new FontImageSource
            {
                Glyph = "\uF4A4",
                Color = Color.White
            };
            searchIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

            var searchButton = new Grid
            {
                Padding = new Thickness(15, 5),
                BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"]
            };
            var searchTap = new TapGestureRecognizer { CommandParameter = "Pending" };
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandSearch");
            searchButton.GestureRecognizers.Add(searchTap);
            searchButton.Children.Add(new Image { Source = searchIconSource });

            var searchGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            searchGrid.Children.Add(searchEntry, 0, 0);
            searchGrid.Children.Add(searchButton, 1, 0);

            var searchFrame = new Frame
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                BorderColor = Color.Transparent,
                CornerRadius = 10,
                HasShadow = false,
                Content = searchGrid
            };
            searchFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#000000"));

            var separator = new BoxView
            {
                HeightRequest = 1
            };
            separator.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.LightGray, Color.FromHex("#1B1F2A"));

            // Customers
            var customerLayout = new FlexLayout
            {
                AlignContent = FlexAlignContent.Start,
                AlignItems = FlexAlignItems.Start,
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.Start,
                Wrap = FlexWrap.Wrap
            };
            customerLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Customers", BindingMode.OneTime));

            customers.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
            customers.Content = customerLayout;

            var detailsGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition()
                }
            };
            detailsGrid.Children.Add(optionsGrid, 0, 0);
            detailsGrid.Children.Add(searchFrame, 0, 1);
            detailsGrid.Children.Add(separator, 0, 2);
            detailsGrid.Children.Add(customers, 0, 3);

            var detailsFrame = new Frame
            {
                Margin = new Thickness(5, 0),
                Padding = new Thickness(0),
                CornerRadius = 5,
                BackgroundColor = Color.Transparent,
                Content = detailsGrid
            };

            var contentGrid = new Grid
            {
                Margin = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition()
                }
            };
            contentGrid.Children.Add(nameEntry, 0, 0);
            contentGrid.Children.Add(detailsFrame, 0, 1);

            var contentScroll = new ScrollView
            {
                VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop
                    ? ScrollBarVisibility.Always
                    : ScrollBarVisibility.Never,
                Content = contentGrid
            };

            // Actions
            var deleteButton = new Button
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                Style = (Style)Application.Current.Resources["DeleteButtonStyle"],
                Text = Translate("StringDelete")
            };
            deleteButton.SetBinding(Button.CommandProperty, "CommandDelete");
            deleteButton.SetBinding(VisualElement.IsVisibleProperty, "CanDelete");

            var saveButton = new Button
            {
                Padding = new Thickness(0),
                Margin = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["DisabledActionButtonStyle"],
                Text = Translate("StringSave")
            };
            saveButton.SetBinding(Button.CommandProperty, "CommandSave");
            saveButton.SetBinding(VisualElement.IsEnabledProperty, "IsDetailsFilled");

            var saveDisabledTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsDetailsFilled"),
                Value = false
            };
            saveDisabledTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.StyleProperty,
                Value = Application.Current.Resources["DisabledActionButtonStyle"]
            });
            saveButton.Triggers.Add(saveDisabledTrigger);

            var saveEnabledTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsDetailsFilled"),
                Value = true
            };
            saveEnabledTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.StyleProperty,
                Value = Application.Current.Resources["SaveButtonStyle"]
            });
            saveButton.Triggers.Add(saveEnabledTrigger);

            var buttonsLayout = new StackLayout
            {
                Padding = new Thickness(0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                VerticalOptions = LayoutOptions.End,
                Children = { deleteButton, saveButton }
            };

            var busyIndicator = new ActivityIndicator
            {
                IsRunning = true,
                Color = Color.Green
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "Searching");

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            mainGrid.Children.Add(contentScroll, 0, 0);
            mainGrid.Children.Add(buttonsLayout, 0, 1);
            mainGrid.Children.Add(busyIndicator);
            Grid.SetRowSpan(busyIndicator, 2);

            var mainFrame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(0, 5, 0, 60),
                Margin = new Thickness(0, 0, 0, 0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = mainGrid
            };
            mainFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));

            var customerTemplate = new DataTemplate();
            var customerTemplateLoader = new CustomerCardTemplate
            {
                parentValues = new object[]
                {
                    customerTemplate,
                    customerLayout,
                    customers,
                    detailsGrid,
                    detailsFrame,
                    contentGrid,
                    contentScroll,
                    mainGrid,
                    mainFrame,
                    this
                },
                root = this
            };
            ((IDataTemplate)customerTemplate).LoadTemplate = customerTemplateLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(customerLayout, customerTemplate);

            Content = mainFrame;
        }
    }
}
