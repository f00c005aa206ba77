/*
 * Builds the customer view in code: a search entry and buttons bound to search and refresh
 * commands, above a pull-to-refresh list whose item template is a selector given both mobile and
 * desktop templates.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.TemplateSelectors;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{    
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomersTemplate : ContentView
	{
        private Entry entryControl;
        private ListView CustomersView;

        public CustomersTemplate ()
		{
			InitializeComponent ();
		}

        private void InitializeComponent()
        {
            var resources = new ResourceDictionary();
            Resources = resources;

            var mobileTemplate = new DataTemplate();
            ((IDataTemplate)mobileTemplate).LoadTemplate = new MobileTemplateLoader
            {
                parentValues = new object[] { mobileTemplate, resources, this },
                root = this
            }.LoadDataTemplate;
            resources.Add("MobileTemplate", mobileTemplate);

            var desktopTemplate = new DataTemplate();
            ((IDataTemplate)desktopTemplate).LoadTemplate = new DesktopTemplateLoader
            {
                parentValues = new object[] { desktopTemplate, resources, this },
                root = this
            }.LoadDataTemplate;
            resources.Add("DesktopTemplate", desktopTemplate);

            resources.Add("NegateBoolConverter", new NegateBoolConverter());
            resources.Add("DateFormatConverter", new DateFormatConverter());
            resources.Add("CustomersDataTemplateSelector", new CustomersDataTemplateSelector
            {
                MobileTemplate = mobileTemplate,
                DesktopTemplate = desktopTemplate
            });
            resources.Add("MenuFitWidthConverter", new MenuFitWidthConverter());

            BackgroundColor = (Color)LookupResource("ThemeColor");

            var rootGrid = new Grid { RowSpacing = 0 };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition());

            var searchFrame = new Frame
            {
                Margin = new Thickness(10),
                Padding = new Thickness(0),
                CornerRadius = 4,
                HasShadow = false,
                BackgroundColor = Color.White
            };

            var searchGrid = new Grid();
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition());
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            searchGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            entryControl = new Entry
            {
                Margin = new Thickness(5, 0),
                IsSpellCheckEnabled = false,
                Style = (Style)LookupResource("InvisbleLineEntryStyle"),
                TextColor = Color.Black,
                PlaceholderColor = new Color(0.6, 0.6, 0.6),
                BackgroundColor = Color.Transparent,
                FontSize = new OnIdiom<double>
                {
                    Phone = (double)LookupResource("FontSize14"),
                    Tablet = 16,
                    Desktop = 16
                }
            };
            entryControl.SetBinding(Entry.TextProperty, "SearchText");
            entryControl.SetBinding(Entry.PlaceholderProperty, "SearchPlaceHolder");

            var completedBehavior = new EventToCommandBehavior { EventName = "Completed" };
            completedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CommandSearch");
            entryControl.Behaviors.Add(completedBehavior);
            searchGrid.Children.Add(entryControl);

            var searchButton = new Grid
            {
                Padding = new Thickness(15, 5),
                BackgroundColor = (Color)LookupResource("ThemeIconColor"),
                Margin = new OnIdiom<Thickness>
                {
                    Default = new Thickness(0, 0, -6, 0),
                    Desktop = new Thickness(0)
                }
            };
            Grid.SetColumn(searchButton, 1);

            var searchTap = new TapGestureRecognizer();
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandSearch");
            searchButton.GestureRecognizers.Add(searchTap);

            var searchIcon = new FontImageSource { Glyph = "\uF4A4", Color = Color.White };
            searchIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            searchButton.Children.Add(new Image { Source = searchIcon });
            searchGrid.Children.Add(searchButton);

            var refreshButton = new Grid
            {
                Padding = new Thickness(15, 5),
                BackgroundColor = (Color)LookupResource("ThemeIconColor"),
                IsVisible = new OnIdiom<bool> { Default = false, Desktop = true }
            };
            Grid.SetColumn(refreshButton, 2);

            var refreshTap = new TapGestureRecognizer { CommandParameter = "Pending" };
            refreshTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandRefresh");
            refreshButton.GestureRecognizers.Add(refreshTap);

            var refreshIcon = new FontImageSource { Glyph = "\uF3B1", Color = Color.White };
            refreshIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            refreshButton.Children.Add(new Image { Source = refreshIcon });
            searchGrid.Children.Add(refreshButton);

            searchFrame.Content = searchGrid;
            rootGrid.Children.Add(searchFrame);

            var listFrame = new Frame
            {
                CornerRadius = 0,
                Padding = new Thickness(0, 5, 0, 10),
                Margin = new Thickness(0),
                HasShadow = false,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(listFrame, 1);
            listFrame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#e3e3e3"), Color.FromHex("#1B1F2A"));

            CustomersView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.Transparent,
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalScrollBarVisibility = new OnIdiom<ScrollBarVisibility>
                {
                    Default = ScrollBarVisibility.Never,
                    Desktop = ScrollBarVisibility.Always
                },
                ItemTemplate = (DataTemplate)LookupResource("CustomersDataTemplateSelector")
            };
            CustomersView.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
            CustomersView.SetBinding(ListView.ItemsSourceProperty, "Customers");
            CustomersView.SetBinding(ListView.RefreshCommandProperty, "CommandRefresh");
            CustomersView.SetBinding(ListView.RowHeightProperty, "RowHeight");

            listFrame.Content = CustomersView;
            rootGrid.Children.Add(listFrame);

            Content = rootGrid;
        }

        private object LookupResource(string key)
        {
            // Keys registered in this view's own dictionary take precedence; any other key, such
            // as ThemeColor, is read from Application.Current.Resources.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
