/*
 * Builds the campaigns view in code: search bar, scrolling status strip and a pull-to-refresh
 * campaign list.
 */
using SydaRel.Infopoint.Mobile.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class CampaignsTemplate : ContentView
    {

        /// <summary>
        /// Binding paths resolve against the BindingContext; tapping search passes "Pending" to
        /// CommandSearch.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary
            {
                { "MenuFitWidthConverter", new MenuFitWidthConverter() },
                { "NegateBoolConverter", new NegateBoolConverter() },
                { "TextLengthConverter", new TextLengthConverter() },
                { "HtmlSourceConverter", new HtmlSourceConverter() }
            };
            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            var searchEntry = new Entry
            {
                Margin = new Thickness(5, 2),
                FontSize = (double)Application.Current.Resources["FontSize12"],
                IsSpellCheckEnabled = false,
                Style = (Style)Application.Current.Resources["InvisbleLineEntryStyle"],
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.White
            };
            searchEntry.SetBinding(Entry.TextProperty, "SearchText");

            var searchTap = new TapGestureRecognizer { CommandParameter = "Pending" };
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandSearch");

            var searchIcon = new FontImageSource
            {
                Glyph = "\uF4A4",
                Color = Color.White
            };
            searchIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

            var searchButton = new Grid
            {
                Padding = new Thickness(15, 5),
                BackgroundColor = (Color)Application.Current.Resources["ThemeIconColor"],
                Children = { new Image { Source = searchIcon } }
            };
            searchButton.GestureRecognizers.Add(searchTap);
            Grid.SetColumn(searchButton, 1);

            var searchGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                Children = { searchEntry, searchButton }
            };

            var searchFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0),
                BackgroundColor = Color.White,
                CornerRadius = 10,
                HasShadow = false,
                Content = searchGrid
            };

            var statusStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };
            statusStack.SetBinding(BindableLayout.ItemsSourceProperty, "StatusList");
            BindableLayout.SetItemTemplate(statusStack, new DataTemplate(LoadStatusTemplate));

            var statusScroll = new ScrollView
            {
                Margin = new Thickness(10, 0),
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Orientation = ScrollOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                Content = statusStack
            };
            Grid.SetRow(statusScroll, 1);

            var headerGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 40 }
                },
                Children = { searchFrame, statusScroll }
            };

            CampaignsView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                Margin = new Thickness(0, 10, 0, 0),
                IsPullToRefreshEnabled = true,
                RowHeight = 200,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            CampaignsView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            CampaignsView.SetBinding(ListView.ItemsSourceProperty, "Campaigns");
            CampaignsView.SetBinding(ListView.RefreshCommandProperty, "CommandRefresh");
            CampaignsView.ItemTemplate = new DataTemplate(LoadCampaignTemplate);

            var campaignsFrame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(0, 5, 0, 10),
                Margin = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = CampaignsView
            };
            campaignsFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#FFFFFF"), Color.FromHex("#161b28"));
            Grid.SetRow(campaignsFrame, 1);

            Content = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition()
                },
                Children = { headerGrid, campaignsFrame }
            };
        }

    }
}
