/*
 * Builds the page in code: a search bar and three lists (items, classes, departments), each shown
 * when its view model flag is set, whose product cards select on tap.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.CommunityToolkit.UI.Views;
using SydaRel.Infopoint.Mobile.Extensions;
using Prism.Behaviors;
using SydaRel.Infopoint.Mobile.Views.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.WristbandBilling.DTO;
using MediaManager.Media;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCItemsLookupPage : ContentPage
    {
        /// <summary>
        /// Wristband entries drop non-digits and cut the number to six digits, keeping a "#" prefix
        /// if one was typed; for example, "#12a3456789" becomes "#123456".
        /// </summary>
        private void InitializeComponent()
        {
            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            Grid qgrdHeader = new Grid();
            qgrdHeader.VerticalOptions = LayoutOptions.Center;
            qgrdHeader.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            qgrdHeader.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            Label qlblBack = new Label();
            Grid.SetColumn(qlblBack, 0);
            qlblBack.FontAttributes = FontAttributes.Bold;
            qlblBack.FontFamily = (string)Application.Current.Resources["FAShapesFontFamily"];
            qlblBack.FontSize = 24;
            qlblBack.TextColor = Color.White;
            qlblBack.Text = "\uf060";
            qlblBack.HorizontalTextAlignment = TextAlignment.Start;
            qlblBack.VerticalTextAlignment = TextAlignment.Center;
            qlblBack.IsVisible = Device.Idiom == TargetIdiom.Desktop;
            TapGestureRecognizer qtgrGoBack = new TapGestureRecognizer();
            qtgrGoBack.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandGoBack)));
            qlblBack.GestureRecognizers.Add(qtgrGoBack);
            qgrdHeader.Children.Add(qlblBack);

            Label qlblTitle = new Label();
            Grid.SetColumn(qlblTitle, 1);
            qlblTitle.HorizontalTextAlignment = TextAlignment.Center;
            qlblTitle.FontAttributes = FontAttributes.Bold;
            qlblTitle.FontSize = 18;
            qlblTitle.TextColor = Color.White;
            qlblTitle.VerticalOptions = LayoutOptions.Center;
            qlblTitle.HorizontalOptions = LayoutOptions.Center;
            qlblTitle.SetBinding(Label.TextProperty, new Binding(nameof(AMCItemsLookupPageViewModel.TitleDescription)));
            if (Device.RuntimePlatform == Device.iOS)
                qlblTitle.Margin = new Thickness(-25, 0, 0, 0);
            else if (Device.RuntimePlatform == Device.Android)
                qlblTitle.Margin = new Thickness(-60, 0, 0, 0);
            else if (Device.RuntimePlatform == Device.UWP)
                qlblTitle.Margin = new Thickness(0, 0, 0, 0);
            qgrdHeader.Children.Add(qlblTitle);

            NavigationPage.SetTitleView(this, qgrdHeader);

            Grid qgrdBody = new Grid();
            qgrdBody.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            qgrdBody.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            Frame qfmBoxBackground = new Frame();
            qfmBoxBackground.Margin = new Thickness(10);
            qfmBoxBackground.Padding = new Thickness(0);
            qfmBoxBackground.HeightRequest = Device.Idiom == TargetIdiom.Phone ? 40 : 50;
            qfmBoxBackground.BackgroundColor = new Color(1, 1, 1);
            qfmBoxBackground.CornerRadius = 10;
            qfmBoxBackground.HasShadow = false;

            Grid qgrdBox = new Grid();
            qgrdBox.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            qgrdBox.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            qgrdBox.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

            Entry qentSearchField = new Entry();
            Grid.SetColumn(qentSearchField, 0);
            qentSearchField.Margin = new Thickness(5, 0);
            qentSearchField.IsSpellCheckEnabled = false;
            qentSearchField.Style = (Style)Application.Current.Resources["InvisbleLineEntryStyle"];
            qentSearchField.SetBinding(Entry.TextProperty, new Binding(nameof(AMCItemsLookupPageViewModel.SearchText)));
            qentSearchField.FontSize = Device.Idiom == TargetIdiom.Phone ? (double)Application.Current.Resources["FontSize14"] : (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop) ? 20 : 0;
            qentSearchField.TextColor = new Color(0, 0, 0, 1);
            qentSearchField.PlaceholderColor = new Color(0.6, 0.6, 0.6, 1);
            qentSearchField.Placeholder = "Search here...";
            qentSearchField.BackgroundColor = Color.Transparent;
            qgrdBox.Children.Add(qentSearchField);

            EventToCommandBehavior qetcbHandleCompletedEvent = new EventToCommandBehavior()
            {
                EventName = "Completed"
            };
            qetcbHandleCompletedEvent.SetBinding(EventToCommandBehavior.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandSearch)));

            qentSearchField.Behaviors.Add(qetcbHandleCompletedEvent);

            Grid searchBarGridIconContainer1 = new Grid();
            Grid.SetColumn(searchBarGridIconContainer1, 1);
            searchBarGridIconContainer1.Padding = new Thickness(15, 5);
            searchBarGridIconContainer1.BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"];
            searchBarGridIconContainer1.Margin = Device.Idiom == TargetIdiom.Desktop ? new Thickness(0) : new Thickness(0, 0, -6, 0);
            TapGestureRecognizer qtgrSearch = new TapGestureRecognizer() { CommandParameter = "Pending" };
            qtgrSearch.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandSearch)));
            searchBarGridIconContainer1.GestureRecognizers.Add(qtgrSearch);
            qgrdBox.Children.Add(searchBarGridIconContainer1);

            Image qimgSearch = new Image();
            FontImageSource qfisSearch = new FontImageSource
            {
                Glyph = "\uF4A4",
                Color = Color.White
            };
            qfisSearch.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            qimgSearch.Source = qfisSearch;

            searchBarGridIconContainer1.Children.Add(qimgSearch);

            Grid qgrdRefreshBarGridIconContainer = new Grid();
            Grid.SetColumn(qgrdRefreshBarGridIconContainer, 2);
            qgrdRefreshBarGridIconContainer.Padding = new Thickness(15, 5);
            qgrdRefreshBarGridIconContainer.BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"];
            qgrdRefreshBarGridIconContainer.IsVisible = Device.Idiom == TargetIdiom.Desktop;
            TapGestureRecognizer qtgrRefresh = new TapGestureRecognizer() { CommandParameter = "Pending" };
            qtgrRefresh.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandRefresh)));
            qgrdRefreshBarGridIconContainer.GestureRecognizers.Add(qtgrRefresh);
            qgrdBox.Children.Add(qgrdRefreshBarGridIconContainer);

            Image qimgReload = new Image();
            FontImageSource qfisReload = new FontImageSource
            {
                Glyph = "\uF3B1",
                Color = Color.White
            };
            qfisReload.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            qimgReload.Source = qfisReload;

            qgrdRefreshBarGridIconContainer.Children.Add(qimgReload);

            qfmBoxBackground.Content = qgrdBox;
            qgrdBody.Children.Add(qfmBoxBackground);

            Grid qgrdCategoryBar = new Grid();
            qgrdCategoryBar.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            qgrdCategoryBar.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

            Button qbtnShortcutAdd = new Button();
            qbtnShortcutAdd.Text = (string)new Extensions.TranslateExtension() { Text = "StringOK" }.ProvideValue(null);
            qbtnShortcutAdd.VerticalOptions = LayoutOptions.End;
            qbtnShortcutAdd.HeightRequest = 60;
            Grid.SetRow(qbtnShortcutAdd, 2);
            qbtnShortcutAdd.SetBinding(Button.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandSelectedProduct)));
            qbtnShortcutAdd.Margin = new Thickness(10, 10);
            qbtnShortcutAdd.HorizontalOptions = LayoutOptions.FillAndExpand;

            qbtnShortcutAdd.SetBinding(Button.IsEnabledProperty, new Binding(nameof(AMCItemsLookupPageViewModel.IsProductSelected)));
            qbtnShortcutAdd.Padding = new Thickness(0);
            qbtnShortcutAdd.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsProductSelected"),
                Value = "True",
                Setters =
                {
                    new Setter { Property = Button.BackgroundColorProperty, Value = Color.RoyalBlue },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White }
                }
            });

            Frame qfmBackground = new Frame();
            qfmBackground.CornerRadius = 30;
            Grid.SetRow(qfmBackground, 1);
            qfmBackground.Padding = new Thickness(0, 5, 0, 5);
            qfmBackground.HasShadow = false;
            qfmBackground.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
            qfmBackground.HorizontalOptions = LayoutOptions.FillAndExpand;

            Grid qgrdTabbedView = new Grid();
            Grid.SetRow(qgrdTabbedView, 1);
            qgrdTabbedView.RowSpacing = 0;
            qgrdTabbedView.Padding = new Thickness(0);
            qgrdTabbedView.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            qgrdTabbedView.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
            qgrdTabbedView.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

            Grid qgrdSelectedProductBar = new Grid();
            Grid.SetRow(qgrdSelectedProductBar, 0);
            qgrdSelectedProductBar.Margin = new Thickness(0, 10, 0, 10);
            qgrdSelectedProductBar.HorizontalOptions = LayoutOptions.End;
            qgrdSelectedProductBar.VerticalOptions = LayoutOptions.CenterAndExpand;
            qgrdSelectedProductBar.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
            qgrdTabbedView.Children.Add(qgrdSelectedProductBar);

            StackLayout qstkSelectedProduct = new StackLayout();
            qstkSelectedProduct.Orientation = StackOrientation.Horizontal;
            qstkSelectedProduct.HorizontalOptions = LayoutOptions.EndAndExpand;
            qstkSelectedProduct.VerticalOptions = LayoutOptions.StartAndExpand;

            Label qlblSelectedProduct = new Label();
            qlblSelectedProduct.Text = (string)new Extensions.TranslateExtension() { Text = "StringSelectedItemsWithColon" }.ProvideValue(null);
            qstkSelectedProduct.Children.Add(qlblSelectedProduct);
            qlblSelectedProduct.HorizontalOptions = LayoutOptions.Start;
            qlblSelectedProduct.FontSize = 18;
            qlblSelectedProduct.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            qlblSelectedProduct.VerticalOptions = LayoutOptions.CenterAndExpand;

            Label qlblSelectedProductCount = new Label();
            qlblSelectedProductCount.SetBinding(Label.TextProperty, new Binding(nameof(AMCItemsLookupPageViewModel.SelectedProductsCount)));
            qstkSelectedProduct.Children.Add(qlblSelectedProductCount);
            qlblSelectedProductCount.FontSize = 22;
            qlblSelectedProductCount.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
            qlblSelectedProductCount.VerticalOptions = LayoutOptions.CenterAndExpand;
            qlblSelectedProductCount.Margin = new Thickness(0, 0, 20, 0);
            qlblSelectedProductCount.HorizontalOptions = LayoutOptions.EndAndExpand;

            TapGestureRecognizer qtgrViewSelectedProducts = new TapGestureRecognizer();
            qtgrViewSelectedProducts.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandViewSelectedProducts)));
            qlblSelectedProductCount.GestureRecognizers.Add(qtgrViewSelectedProducts);
            qgrdSelectedProductBar.Children.Add(qstkSelectedProduct);

            ListView qlsvItemLists = new ListView(ListViewCachingStrategy.RecycleElement);
            Grid.SetRow(qlsvItemLists, 1);
            qlsvItemLists.SetValue(ListView.BackgroundColorProperty, Color.Transparent);
            qlsvItemLists.SetValue(ListView.HasUnevenRowsProperty, true);
            qlsvItemLists.SetValue(ListView.IsPullToRefreshEnabledProperty, true);
            qlsvItemLists.SetBinding(ListView.IsVisibleProperty, new Binding(nameof(AMCItemsLookupPageViewModel.ByItem)));
            qlsvItemLists.SetBinding(ListView.IsRefreshingProperty, new Binding(nameof(AMCItemsLookupPageViewModel.IsRefreshing)));
            qlsvItemLists.SetBinding(ListView.ItemsSourceProperty, new Binding(nameof(AMCItemsLookupPageViewModel.Products)));
            qlsvItemLists.SetBinding(ListView.RefreshCommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandRefresh)));
            qlsvItemLists.SetValue(ListView.SelectionModeProperty, ListViewSelectionMode.None);
            qlsvItemLists.SetValue(ListView.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            qlsvItemLists.VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never;
            qlsvItemLists.ItemTemplate = new DataTemplate(() =>
            {
                #region Card Header
                Grid qgrdCardHeader = new Grid();
                qgrdCardHeader.VerticalOptions = LayoutOptions.FillAndExpand;
                qgrdCardHeader.Padding = new Thickness(10);
                qgrdCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                qgrdCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                Label qlblItemName = new Label { FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };
                qlblItemName.SetBinding(Label.TextProperty, new Binding($"{nameof(ProductViewModel.ProductName)}"));
                qgrdCardHeader.Children.Add(qlblItemName);
                #endregion

                #region Escort Wristband Container
                Grid qgrdWristbandNoContainer = new Grid();
                Grid.SetRow(qgrdWristbandNoContainer, 1);
                qgrdWristbandNoContainer.IsVisible = Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]);
                qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                Label qlblHashText = new Label();
                qlblHashText.FontAttributes = FontAttributes.Bold;
                qlblHashText.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                qlblHashText.VerticalOptions = LayoutOptions.CenterAndExpand;
                qlblHashText.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                qlblHashText.HorizontalOptions = LayoutOptions.Start;
                qlblHashText.Text = "#";
                qgrdWristbandNoContainer.Children.Add(qlblHashText);

                Entry qentWristbandNoEscortItem = new Entry();
                Grid.SetColumn(qentWristbandNoEscortItem, 1);
                qentWristbandNoEscortItem.VerticalOptions = LayoutOptions.Center;
                qentWristbandNoEscortItem.HorizontalOptions = LayoutOptions.StartAndExpand;
                qentWristbandNoEscortItem.FontSize = 32;
                qentWristbandNoEscortItem.SetBinding(Entry.TextProperty, new Binding("WristbandNoEscortItem"));
                qentWristbandNoEscortItem.Keyboard = Keyboard.Numeric;
                qentWristbandNoEscortItem.TextChanged += (s, e) =>
                {
                    try
                    {
                        string lstrNewValue = "";

                        foreach (char x in e.NewTextValue)
                            if (int.TryParse(x.ToString(), out int intValue))
                                lstrNewValue += intValue.ToString();

                        if (lstrNewValue?.Length > 6)
                            lstrNewValue = lstrNewValue.Substring(0, 6);

                        ((Entry)s).Text = (!string.IsNullOrWhiteSpace(lstrNewValue)) ? (e.NewTextValue.Where(y => y.ToString() == "#").ToArray().Length > 0) ? $"#{lstrNewValue}" : lstrNewValue : "";
                    }
                    catch { }
                };
                qgrdWristbandNoContainer.Children.Add(qentWristbandNoEscortItem);

                Grid qgrdNumPadContainer = new Grid();
                Grid.SetColumn(qgrdNumPadContainer, 2);
                qgrdNumPadContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") });
                qgrdNumPadContainer.VerticalOptions = LayoutOptions.Center;
                TapGestureRecognizer qtgrNumPad = new TapGestureRecognizer();
                qtgrNumPad.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandShowHideWristbandNumPad)));
                qgrdNumPadContainer.GestureRecognizers.Add(qtgrNumPad);
                qgrdWristbandNoContainer.Children.Add(qgrdNumPadContainer);

                Image qimgNumPad = new Image();
                qimgNumPad.Source = new FontImageSource
                {
                    FontFamily = "SolidIconsFontFamily",
                    Glyph = "\ue2fc",
                    Color = Color.White
                };
                qgrdNumPadContainer.Children.Add(qimgNumPad);

                Grid qgrdRefreshContainer = new Grid();
                Grid.SetColumn(qgrdRefreshContainer, 3);
                qgrdRefreshContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qgrdRefreshContainer.VerticalOptions = LayoutOptions.Center;
                TapGestureRecognizer qtgrRetrieveItems = new TapGestureRecognizer();
                qtgrRetrieveItems.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandRetrieveItemsWithWristband)));
                qgrdRefreshContainer.GestureRecognizers.Add(qtgrRetrieveItems);
                qgrdWristbandNoContainer.Children.Add(qgrdRefreshContainer);

                Image qimgRefresh = new Image();
                qimgRefresh.Source = new FontImageSource
                {
                    FontFamily = "RegularIconsFontFamily",
                    Glyph = "\uf1b9",
                    Color = Color.White
                };
                qgrdRefreshContainer.Children.Add(qimgRefresh);
                #endregion

                #region product/Fixed/Wristband Container by Size and Color
                Grid qgrdSizeAndColorWristbandContainer = new Grid();
                Grid.SetRow(qgrdSizeAndColorWristbandContainer, 1);
                qgrdSizeAndColorWristbandContainer.IsVisible = Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]);
                qgrdSizeAndColorWristbandContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

                Entry qentWristbandNoColorSizeEscortItem = new Entry();
                Grid.SetColumn(qentWristbandNoColorSizeEscortItem, 0);
                qentWristbandNoColorSizeEscortItem.VerticalOptions = LayoutOptions.Center;
                qentWristbandNoColorSizeEscortItem.FontSize = 16;
                qentWristbandNoColorSizeEscortItem.Placeholder = (string)new TranslateExtension { Text = "StringWristbandEscortChoosingSizeAndColor" }.ProvideValue(null);
                qentWristbandNoColorSizeEscortItem.SetBinding(Entry.TextProperty, new Binding("WristbandNoEscortItemByColorAndSize"));
                qgrdSizeAndColorWristbandContainer.Children.Add(qentWristbandNoColorSizeEscortItem);

                qgrdCardHeader.Children.Add(qgrdWristbandNoContainer);
                qgrdCardHeader.Children.Add(qgrdSizeAndColorWristbandContainer);
                #endregion

                #region Card Body
                Frame qfmCardBody = new Frame { CornerRadius = 10, Margin = new Thickness(10), Padding = 0, HasShadow = false };
                qfmCardBody.SetBinding(VisualElement.BackgroundColorProperty, new Binding($"{nameof(ProductViewModel.IsSelected)}", converter: new AMCItemLookupPageSelectedBackgroundConverter()));
                qfmCardBody.Content = qgrdCardHeader;
                TapGestureRecognizer qtgrSelectProduct = new TapGestureRecognizer();
                qtgrSelectProduct.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandSelectedProduct)));
                qtgrSelectProduct.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(ProductViewModel.ProductID)));
                qfmCardBody.GestureRecognizers.Add(qtgrSelectProduct);
                #endregion

                Grid qgrdItem = new Grid();
                if (Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]))
                    qgrdItem.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("100") });
                else
                    qgrdItem.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70") });

                qgrdItem.Children.Add(qfmCardBody);

                return new ViewCell { View = qgrdItem };
            });
            qgrdTabbedView.Children.Add(qlsvItemLists);

            ListView qlsvClassLists = new ListView(ListViewCachingStrategy.RecycleElement);
            Grid.SetRow(qlsvClassLists, 1);
            qlsvClassLists.SetValue(ListView.BackgroundColorProperty, Color.Transparent);
            qlsvClassLists.SetValue(ListView.HasUnevenRowsProperty, true);
            qlsvClassLists.SetValue(ListView.IsPullToRefreshEnabledProperty, true);
            qlsvClassLists.SetBinding(ListView.IsVisibleProperty, new Binding(nameof(AMCItemsLookupPageViewModel.ByClass)));
            qlsvClassLists.SetBinding(ListView.IsRefreshingProperty, new Binding(nameof(AMCItemsLookupPageViewModel.IsRefreshing)));
            qlsvClassLists.SetBinding(ListView.ItemsSourceProperty, new Binding(nameof(AMCItemsLookupPageViewModel.Categories)));
            qlsvClassLists.SetBinding(ListView.RefreshCommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandRefresh)));
            qlsvClassLists.SetValue(ListView.SelectionModeProperty, ListViewSelectionMode.None);
            qlsvClassLists.SetValue(ListView.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            qlsvClassLists.VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never;
            qlsvClassLists.ItemTemplate = new DataTemplate(() =>
            {
                #region Card Header
                Grid qgrdCardHeader = new Grid();
                qgrdCardHeader.VerticalOptions = LayoutOptions.FillAndExpand;
                qgrdCardHeader.Padding = new Thickness(0);
                qgrdCardHeader.RowSpacing = 0;
                qgrdCardHeader.Margin = new Thickness(0);
                qgrdCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qgrdCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                Grid qgrdHeaderContent = new Grid();
                qgrdHeaderContent.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
                qgrdHeaderContent.VerticalOptions = LayoutOptions.FillAndExpand;
                qgrdHeaderContent.Padding = new Thickness(10);
                qgrdHeaderContent.Margin = new Thickness(0);
                qgrdHeaderContent.ColumnSpacing = 0;
                qgrdHeaderContent.RowSpacing = 0;
                qgrdCardHeader.Children.Add(qgrdHeaderContent);

                Label qlblClassName = new Label { FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };
                qlblClassName.SetBinding(Label.TextProperty, new Binding($"{nameof(AMCItemsViewModel.CategoryName)}"));
                qlblClassName.TextColor = Color.White;
                qgrdHeaderContent.Children.Add(qlblClassName);

                Label qlblArrow = new Label();
                Grid.SetColumn(qlblArrow, 1);
                qlblArrow.FontAttributes = FontAttributes.Bold;
                qlblArrow.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                qlblArrow.VerticalTextAlignment = TextAlignment.Center;
                qlblArrow.VerticalOptions = LayoutOptions.Center;
                qlblArrow.HorizontalOptions = LayoutOptions.End;
                qlblArrow.TextColor = Color.White;
                qlblArrow.FontFamily = (string)Application.Current.Resources["FAShapesFontFamily"];
                qlblArrow.SetBinding(Label.TextProperty, new Binding($"{nameof(AMCItemsViewModel.ListViewVisible)}", converter: new AMCItemLookupPageSelectedDepartmentArrowConverter()));
                qgrdHeaderContent.Children.Add(qlblArrow);
                #endregion

                #region Card Body
                Frame qfmCardBody = new Frame() { CornerRadius = 10, Margin = new Thickness(0), Padding = new Thickness(0, 5, 0, 5), HasShadow = false };
                qfmCardBody.SetBinding(Frame.IsVisibleProperty, new Binding($"{nameof(AMCItemsViewModel.ListViewVisible)}"));
                qfmCardBody.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
                qfmCardBody.HorizontalOptions = LayoutOptions.FillAndExpand;
                qgrdCardHeader.Children.Add(qfmCardBody);

                Grid qgrdCardBody = new Grid();
                qgrdCardBody.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qfmCardBody.Content = qgrdCardBody;
                #endregion

                #region Swipe Bar

                Grid qgrdSwipeBarContainer = new Grid();
                Grid.SetRow(qgrdSwipeBarContainer, 1);
                qgrdSwipeBarContainer.Margin = new Thickness(0, 10, 0, 10);
                qgrdSwipeBarContainer.Padding = new Thickness(0);
                qgrdSwipeBarContainer.HorizontalOptions = LayoutOptions.End;
                qgrdSwipeBarContainer.VerticalOptions = LayoutOptions.CenterAndExpand;
                qgrdSwipeBarContainer.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qgrdCardBody.Children.Add(qgrdSwipeBarContainer);

                StackLayout qstkSwipeBar = new StackLayout();
                qstkSwipeBar.Orientation = StackOrientation.Horizontal;
                qstkSwipeBar.HorizontalOptions = LayoutOptions.EndAndExpand;
                qstkSwipeBar.VerticalOptions = LayoutOptions.StartAndExpand;
                qgrdSwipeBarContainer.Children.Add(qstkSwipeBar);

                Label qlblSelectedCount = new Label();
                qlblSelectedCount.SetBinding(Label.TextProperty, new Binding($"{nameof(AMCItemsViewModel.SelectedCount)}"));
                qlblSelectedCount.VerticalOptions = LayoutOptions.CenterAndExpand;
                qlblSelectedCount.Margin = new Thickness(0, 0, 20, 0);
                qlblSelectedCount.HorizontalOptions = LayoutOptions.EndAndExpand;
                qlblSelectedCount.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                qlblSelectedCount.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                qstkSwipeBar.Children.Add(qlblSelectedCount);
                #endregion

                AMCItemCategoryCell<AMCItemsViewModel, ProductViewModel, AMCItemsLookupPageViewModel> customDataTemplateItem =
                new AMCItemCategoryCell<AMCItemsViewModel, ProductViewModel, AMCItemsLookupPageViewModel>
                    (template: new DataTemplate(() =>
                                    {
                                        #region Card Header
                                        Grid qgrdItemCardHeader = new Grid();
                                        qgrdItemCardHeader.VerticalOptions = LayoutOptions.FillAndExpand;
                                        qgrdItemCardHeader.Padding = new Thickness(10);
                                        qgrdItemCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                                        qgrdItemCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                                        Label qlblItemName = new Label { FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };
                                        qlblItemName.SetBinding(Label.TextProperty, new Binding($"{nameof(ProductViewModel.ProductName)}"));
                                        qgrdItemCardHeader.Children.Add(qlblItemName);
                                        #endregion

                                        #region Escort Wristband Container
                                        Grid qgrdWristbandNoContainer = new Grid();
                                        Grid.SetRow(qgrdWristbandNoContainer, 1);
                                        qgrdWristbandNoContainer.IsVisible = Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]);
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                                        Label qlblHashText = new Label();
                                        qlblHashText.FontAttributes = FontAttributes.Bold;
                                        qlblHashText.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                        qlblHashText.VerticalOptions = LayoutOptions.CenterAndExpand;
                                        qlblHashText.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                                        qlblHashText.HorizontalOptions = LayoutOptions.Start;
                                        qlblHashText.Text = "#";
                                        qgrdWristbandNoContainer.Children.Add(qlblHashText);

                                        Entry qentWristbandNoEscortItem = new Entry();
                                        Grid.SetColumn(qentWristbandNoEscortItem, 1);
                                        qentWristbandNoEscortItem.VerticalOptions = LayoutOptions.Center;
                                        qentWristbandNoEscortItem.HorizontalOptions = LayoutOptions.StartAndExpand;
                                        qentWristbandNoEscortItem.FontSize = 32;
                                        qentWristbandNoEscortItem.SetBinding(Entry.TextProperty, new Binding("WristbandNoEscortItem"));
                                        qentWristbandNoEscortItem.Keyboard = Keyboard.Numeric;
                                        qentWristbandNoEscortItem.TextChanged += (s, e) =>
                                        {
                                            try
                                            {
                                                string lstrNewValue = "";

                                                foreach (char x in e.NewTextValue)
                                                    if (int.TryParse(x.ToString(), out int intValue))
                                                        lstrNewValue += intValue.ToString();

                                                if (lstrNewValue?.Length > 6)
                                                    lstrNewValue = lstrNewValue.Substring(0, 6);

                                                ((Entry)s).Text = (!string.IsNullOrWhiteSpace(lstrNewValue)) ? (e.NewTextValue.Where(y => y.ToString() == "#").ToArray().Length > 0) ? $"#{lstrNewValue}" : lstrNewValue : "";
                                            }
                                            catch { }
                                        };
                                        qgrdWristbandNoContainer.Children.Add(qentWristbandNoEscortItem);

                                        Grid qgrdNumPadContainer = new Grid();
                                        Grid.SetColumn(qgrdNumPadContainer, 2);
                                        qgrdNumPadContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") });
                                        qgrdNumPadContainer.VerticalOptions = LayoutOptions.Center;
                                        TapGestureRecognizer qtgrNumPad = new TapGestureRecognizer();
                                        qtgrNumPad.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandShowHideWristbandNumPad)));
                                        qgrdNumPadContainer.GestureRecognizers.Add(qtgrNumPad);
                                        qgrdWristbandNoContainer.Children.Add(qgrdNumPadContainer);

                                        Image qimgNumPad = new Image();
                                        qimgNumPad.Source = new FontImageSource
                                        {
                                            FontFamily = "SolidIconsFontFamily",
                                            Glyph = "\ue2fc",
                                            Color = Color.White
                                        };
                                        qgrdNumPadContainer.Children.Add(qimgNumPad);

                                        Grid qgrdRefreshContainer = new Grid();
                                        Grid.SetColumn(qgrdRefreshContainer, 3);
                                        qgrdRefreshContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdRefreshContainer.VerticalOptions = LayoutOptions.Center;
                                        TapGestureRecognizer qtgrRetrieveItems = new TapGestureRecognizer();
                                        qtgrRetrieveItems.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandRetrieveItemsWithWristband)));
                                        qgrdRefreshContainer.GestureRecognizers.Add(qtgrRetrieveItems);
                                        qgrdWristbandNoContainer.Children.Add(qgrdRefreshContainer);

                                        Image qimgRefresh = new Image();
                                        qimgRefresh.Source = new FontImageSource
                                        {
                                            FontFamily = "RegularIconsFontFamily",
                                            Glyph = "\uf1b9",
                                            Color = Color.White
                                        };
                                        qgrdRefreshContainer.Children.Add(qimgRefresh);
                                        #endregion

                                        #region product/Fixed/Wristband Container by Size and Color
                                        Grid qgrdSizeAndColorWristbandContainer = new Grid();
                                        Grid.SetRow(qgrdSizeAndColorWristbandContainer, 1);
                                        qgrdSizeAndColorWristbandContainer.IsVisible = Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]);
                                        qgrdSizeAndColorWristbandContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

                                        Entry qentWristbandNoColorSizeEscortItem = new Entry();
                                        Grid.SetColumn(qentWristbandNoColorSizeEscortItem, 0);
                                        qentWristbandNoColorSizeEscortItem.VerticalOptions = LayoutOptions.Center;
                                        qentWristbandNoColorSizeEscortItem.FontSize = 16;
                                        qentWristbandNoColorSizeEscortItem.Placeholder = (string)new TranslateExtension { Text = "StringWristbandEscortChoosingSizeAndColor" }.ProvideValue(null);
                                        qentWristbandNoColorSizeEscortItem.SetBinding(Entry.TextProperty, new Binding("WristbandNoEscortItemByColorAndSize"));
                                        qgrdSizeAndColorWristbandContainer.Children.Add(qentWristbandNoColorSizeEscortItem);

                                        qgrdItemCardHeader.Children.Add(qgrdWristbandNoContainer);
                                        qgrdItemCardHeader.Children.Add(qgrdSizeAndColorWristbandContainer);
                                        #endregion

                                        #region Card Body
                                        Frame qfmItemCardBody = new Frame { CornerRadius = 10, Margin = new Thickness(10), Padding = 0, HasShadow = false };
                                        qfmItemCardBody.SetBinding(VisualElement.BackgroundColorProperty, new Binding($"{nameof(ProductViewModel.IsSelected)}", converter: new AMCItemLookupPageSelectedBackgroundConverter()));
                                        qfmItemCardBody.Content = qgrdItemCardHeader;
                                        TapGestureRecognizer qtgrSelectProduct = new TapGestureRecognizer();
                                        qtgrSelectProduct.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandSelectedProduct)));
                                        qtgrSelectProduct.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(ProductViewModel.ProductID)));
                                        qfmItemCardBody.GestureRecognizers.Add(qtgrSelectProduct);
                                        #endregion

                                        Grid qgrdItem = new Grid();
                                        if (Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]))
                                            qgrdItem.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("100") });
                                        else
                                            qgrdItem.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70") });

                                        qgrdItem.Children.Add(qfmItemCardBody);
                                        return qgrdItem;
                                    }),
                    switchableView1:  qgrdCardHeader,
                    switchableView2:  qgrdCardHeader,
                    topBar:  qgrdCardHeader,
                    itemsTemplateBinding: $"{nameof(AMCItemsViewModel.Items)}"
                    );

                return customDataTemplateItem;
            });
            qgrdTabbedView.Children.Add(qlsvClassLists);

            ListView qlsvDepartmentLists = new ListView(ListViewCachingStrategy.RecycleElement);
            Grid.SetRow(qlsvDepartmentLists, 1);
            qlsvDepartmentLists.SetValue(ListView.BackgroundColorProperty, Color.Transparent);
            qlsvDepartmentLists.SetValue(ListView.HasUnevenRowsProperty, true);
            qlsvDepartmentLists.SetValue(ListView.IsPullToRefreshEnabledProperty, true);
            qlsvDepartmentLists.SetBinding(ListView.IsVisibleProperty, new Binding(nameof(AMCItemsLookupPageViewModel.ByDepartment)));
            qlsvDepartmentLists.SetBinding(ListView.IsRefreshingProperty, new Binding(nameof(AMCItemsLookupPageViewModel.IsRefreshing)));
            qlsvDepartmentLists.SetBinding(ListView.ItemsSourceProperty, new Binding(nameof(AMCItemsLookupPageViewModel.Departments)));
            qlsvDepartmentLists.SetBinding(ListView.RefreshCommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandRefresh)));
            qlsvDepartmentLists.SetValue(ListView.SelectionModeProperty, ListViewSelectionMode.None);
            qlsvDepartmentLists.SetValue(ListView.VerticalOptionsProperty, LayoutOptions.FillAndExpand);
            qlsvDepartmentLists.VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never;
            qlsvDepartmentLists.ItemTemplate = new DataTemplate(() =>
            {
                #region Card Header
                Grid qgrdCardHeader = new Grid();
                qgrdCardHeader.VerticalOptions = LayoutOptions.FillAndExpand;
                qgrdCardHeader.Padding = new Thickness(0);
                qgrdCardHeader.RowSpacing = 0;
                qgrdCardHeader.Margin = new Thickness(0);
                qgrdCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qgrdCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                Grid qgrdHeaderContent = new Grid();
                qgrdHeaderContent.BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];
                qgrdHeaderContent.VerticalOptions = LayoutOptions.FillAndExpand;
                qgrdHeaderContent.Padding = new Thickness(10);
                qgrdHeaderContent.Margin = new Thickness(0);
                qgrdHeaderContent.ColumnSpacing = 0;
                qgrdHeaderContent.RowSpacing = 0;
                qgrdCardHeader.Children.Add(qgrdHeaderContent);

                Label qlblDepartmentTitle = new Label { FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };
                qlblDepartmentTitle.SetBinding(Label.TextProperty, new Binding($"{nameof(AMCItemsViewModel.CategoryName)}"));
                qlblDepartmentTitle.TextColor = Color.White;
                qgrdHeaderContent.Children.Add(qlblDepartmentTitle);

                Label qlblArrow = new Label();
                Grid.SetColumn(qlblArrow, 1);
                qlblArrow.FontAttributes = FontAttributes.Bold;
                qlblArrow.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                qlblArrow.VerticalTextAlignment = TextAlignment.Center;
                qlblArrow.VerticalOptions = LayoutOptions.Center;
                qlblArrow.HorizontalOptions = LayoutOptions.End;
                qlblArrow.TextColor = Color.White;
                qlblArrow.FontFamily = (string)Application.Current.Resources["FAShapesFontFamily"];
                qlblArrow.SetBinding(Label.TextProperty, new Binding($"{nameof(AMCItemsViewModel.ListViewVisible)}", converter: new AMCItemLookupPageSelectedDepartmentArrowConverter()));
                qgrdHeaderContent.Children.Add(qlblArrow);
                #endregion


                #region Card Body
                Frame qfmCardBody = new Frame() { CornerRadius = 10, Margin = new Thickness(0), Padding = new Thickness(0, 5, 0, 5), HasShadow = false };
                qfmCardBody.SetBinding(Frame.IsVisibleProperty, new Binding($"{nameof(AMCItemsViewModel.ListViewVisible)}"));
                qfmCardBody.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
                qfmCardBody.HorizontalOptions = LayoutOptions.FillAndExpand;
                qgrdCardHeader.Children.Add(qfmCardBody);

                Grid qgrdCardBody = new Grid();
                qgrdCardBody.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qfmCardBody.Content = qgrdCardBody;
                #endregion

                #region Swipe Bar

                Grid qgrdSwipeBarContainer = new Grid();
                Grid.SetRow(qgrdSwipeBarContainer, 1);
                qgrdSwipeBarContainer.Margin = new Thickness(0, 10, 0, 10);
                qgrdSwipeBarContainer.Padding = new Thickness(0);
                qgrdSwipeBarContainer.HorizontalOptions = LayoutOptions.End;
                qgrdSwipeBarContainer.VerticalOptions = LayoutOptions.CenterAndExpand;
                qgrdSwipeBarContainer.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                qgrdCardBody.Children.Add(qgrdSwipeBarContainer);

                StackLayout qstkSwipeBar = new StackLayout();
                qstkSwipeBar.Orientation = StackOrientation.Horizontal;
                qstkSwipeBar.HorizontalOptions = LayoutOptions.EndAndExpand;
                qstkSwipeBar.VerticalOptions = LayoutOptions.StartAndExpand;
                qgrdSwipeBarContainer.Children.Add(qstkSwipeBar);

                Label qlblSelectedCount = new Label();
                qlblSelectedCount.SetBinding(Label.TextProperty, new Binding($"{nameof(AMCItemsViewModel.SelectedCount)}"));
                qlblSelectedCount.VerticalOptions = LayoutOptions.CenterAndExpand;
                qlblSelectedCount.Margin = new Thickness(0, 0, 20, 0);
                qlblSelectedCount.HorizontalOptions = LayoutOptions.EndAndExpand;
                qlblSelectedCount.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                qlblSelectedCount.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                qstkSwipeBar.Children.Add(qlblSelectedCount);
                #endregion

                AMCItemCategoryCell<AMCItemsViewModel, ProductViewModel, AMCItemsLookupPageViewModel> qgrdNestedByClass =
                new AMCItemCategoryCell<AMCItemsViewModel, ProductViewModel, AMCItemsLookupPageViewModel>
                    (template: new DataTemplate(() =>
                                    {
                                        #region Card Header
                                        Grid qgrdItemCardHeader = new Grid();
                                        qgrdItemCardHeader.VerticalOptions = LayoutOptions.FillAndExpand;
                                        qgrdItemCardHeader.Padding = new Thickness(10);
                                        qgrdItemCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                                        qgrdItemCardHeader.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                                        Label qlblItemName = new Label { FontAttributes = FontAttributes.Bold, FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), VerticalTextAlignment = TextAlignment.Center };
                                        qlblItemName.SetBinding(Label.TextProperty, new Binding($"{nameof(ProductViewModel.ProductName)}"));
                                        qgrdItemCardHeader.Children.Add(qlblItemName);
                                        #endregion

                                        #region Escort Wristband Container
                                        Grid qgrdWristbandNoContainer = new Grid();
                                        Grid.SetRow(qgrdWristbandNoContainer, 1);
                                        qgrdWristbandNoContainer.IsVisible = Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]);
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdWristbandNoContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                                        Label qlblHashText = new Label();
                                        qlblHashText.FontAttributes = FontAttributes.Bold;
                                        qlblHashText.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                                        qlblHashText.VerticalOptions = LayoutOptions.CenterAndExpand;
                                        qlblHashText.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                                        qlblHashText.HorizontalOptions = LayoutOptions.Start;
                                        qlblHashText.Text = "#";
                                        qgrdWristbandNoContainer.Children.Add(qlblHashText);

                                        Entry qentWristbandNoEscortItem = new Entry();
                                        Grid.SetColumn(qentWristbandNoEscortItem, 1);
                                        qentWristbandNoEscortItem.VerticalOptions = LayoutOptions.Center;
                                        qentWristbandNoEscortItem.HorizontalOptions = LayoutOptions.StartAndExpand;
                                        qentWristbandNoEscortItem.FontSize = 32;
                                        qentWristbandNoEscortItem.SetBinding(Entry.TextProperty, new Binding("WristbandNoEscortItem"));
                                        qentWristbandNoEscortItem.Keyboard = Keyboard.Numeric;
                                        qentWristbandNoEscortItem.TextChanged += (s, e) =>
                                        {
                                            try
                                            {
                                                string lstrNewValue = "";

                                                foreach (char x in e.NewTextValue)
                                                    if (int.TryParse(x.ToString(), out int intValue))
                                                        lstrNewValue += intValue.ToString();

                                                if (lstrNewValue?.Length > 6)
                                                    lstrNewValue = lstrNewValue.Substring(0, 6);

                                                ((Entry)s).Text = (!string.IsNullOrWhiteSpace(lstrNewValue)) ? (e.NewTextValue.Where(y => y.ToString() == "#").ToArray().Length > 0) ? $"#{lstrNewValue}" : lstrNewValue : "";
                                            }
                                            catch { }
                                        };
                                        qgrdWristbandNoContainer.Children.Add(qentWristbandNoEscortItem);

                                        Grid qgrdNumPadContainer = new Grid();
                                        Grid.SetColumn(qgrdNumPadContainer, 2);
                                        qgrdNumPadContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("40") });
                                        qgrdNumPadContainer.VerticalOptions = LayoutOptions.Center;
                                        TapGestureRecognizer qtgrNumPad = new TapGestureRecognizer();
                                        qtgrNumPad.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandShowHideWristbandNumPad)));
                                        qgrdNumPadContainer.GestureRecognizers.Add(qtgrNumPad);
                                        qgrdWristbandNoContainer.Children.Add(qgrdNumPadContainer);

                                        Image qimgNumPad = new Image();
                                        qimgNumPad.Source = new FontImageSource
                                        {
                                            FontFamily = "SolidIconsFontFamily",
                                            Glyph = "\ue2fc",
                                            Color = Color.White
                                        };
                                        qgrdNumPadContainer.Children.Add(qimgNumPad);

                                        Grid qgrdRefreshContainer = new Grid();
                                        Grid.SetColumn(qgrdRefreshContainer, 3);
                                        qgrdRefreshContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                                        qgrdRefreshContainer.VerticalOptions = LayoutOptions.Center;
                                        TapGestureRecognizer qtgrRetrieveItems = new TapGestureRecognizer();
                                        qtgrRetrieveItems.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandRetrieveItemsWithWristband)));
                                        qgrdRefreshContainer.GestureRecognizers.Add(qtgrRetrieveItems);
                                        qgrdWristbandNoContainer.Children.Add(qgrdRefreshContainer);

                                        Image qimgRefresh = new Image();
                                        qimgRefresh.Source = new FontImageSource
                                        {
                                            FontFamily = "RegularIconsFontFamily",
                                            Glyph = "\uf1b9",
                                            Color = Color.White
                                        };
                                        qgrdRefreshContainer.Children.Add(qimgRefresh);
                                        #endregion

                                        #region product/Fixed/Wristband Container by Size and Color
                                        Grid qgrdSizeAndColorWristbandContainer = new Grid();
                                        Grid.SetRow(qgrdSizeAndColorWristbandContainer, 1);
                                        qgrdSizeAndColorWristbandContainer.IsVisible = Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]);
                                        qgrdSizeAndColorWristbandContainer.ColumnDefinitions.Add(new ColumnDefinition() { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });

                                        Entry qentWristbandNoColorSizeEscortItem = new Entry();
                                        Grid.SetColumn(qentWristbandNoColorSizeEscortItem, 0);
                                        qentWristbandNoColorSizeEscortItem.VerticalOptions = LayoutOptions.Center;
                                        qentWristbandNoColorSizeEscortItem.FontSize = 16;
                                        qentWristbandNoColorSizeEscortItem.Placeholder = (string)new TranslateExtension { Text = "StringWristbandEscortChoosingSizeAndColor" }.ProvideValue(null);
                                        qentWristbandNoColorSizeEscortItem.SetBinding(Entry.TextProperty, new Binding("WristbandNoEscortItemByColorAndSize"));
                                        qgrdSizeAndColorWristbandContainer.Children.Add(qentWristbandNoColorSizeEscortItem);

                                        qgrdItemCardHeader.Children.Add(qgrdWristbandNoContainer);
                                        qgrdItemCardHeader.Children.Add(qgrdSizeAndColorWristbandContainer);
                                        #endregion

                                        #region Card Body
                                        Frame qfmItemCardBody = new Frame { CornerRadius = 10, Margin = new Thickness(10), Padding = 0, HasShadow = false };
                                        qfmItemCardBody.SetBinding(VisualElement.BackgroundColorProperty, new Binding($"{nameof(ProductViewModel.IsSelected)}", converter: new AMCItemLookupPageSelectedBackgroundConverter()));
                                        qfmItemCardBody.Content = qgrdItemCardHeader;
                                        TapGestureRecognizer qtgrSelectProduct = new TapGestureRecognizer();
                                        qtgrSelectProduct.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(AMCItemsLookupPageViewModel.CommandSelectedProduct)));
                                        qtgrSelectProduct.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(ProductViewModel.ProductID)));
                                        qfmItemCardBody.GestureRecognizers.Add(qtgrSelectProduct);
                                        #endregion

                                        Grid qgrdItem = new Grid();
                                        if (Convert.ToBoolean(Application.Current.Properties["FlagAllowWristbandNoEscortItem"]))
                                            qgrdItem.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("100") });
                                        else
                                            qgrdItem.RowDefinitions.Add(new RowDefinition() { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70") });

                                        qgrdItem.Children.Add(qfmItemCardBody);
                                        return qgrdItem;
                                    }),

                    switchableView1:  qgrdCardHeader,
                    switchableView2:  qgrdCardHeader,
                    topBar:  qgrdCardHeader,
                    itemsTemplateBinding: $"{nameof(AMCItemsViewModel.Items)}"
                    );

                return qgrdNestedByClass;
            });
            qgrdTabbedView.Children.Add(qlsvDepartmentLists);

            qgrdTabbedView.Children.Add(qbtnShortcutAdd);

            qgrdCategoryBar.Children.Add(qgrdTabbedView);
            qfmBackground.Content = qgrdCategoryBar;
            qgrdBody.Children.Add(qfmBackground);

            Content = qgrdBody;
        }
    }
}
