/*
 * Builds the plans page in code, binding its title buttons, search and filter controls and list to
 * view-model properties by name.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC {
	public partial class AMCPlansPage : ContentPage {
		/// <summary>
		/// The row templates are added to Resources first, because the list's item template is read
		/// back from there.
		/// </summary>
		void InitializeComponent() {
			var resources = new ResourceDictionary();
			Resources = resources;
			resources.Add("NegateBoolConverter", new NegateBoolConverter());

			var mobileLoader = new MobileTemplateLoader { root = this };
			var mobileTemplate = new DataTemplate(mobileLoader.LoadDataTemplate);
			mobileLoader.parentValues = new object[] { mobileTemplate, resources, this };
			resources.Add("MobileTemplate", mobileTemplate);

			var tabletLoader = new TabletTemplateLoader { root = this };
			var tabletTemplate = new DataTemplate(tabletLoader.LoadDataTemplate);
			tabletLoader.parentValues = new object[] { tabletTemplate, resources, this };
			resources.Add("TabletTemplate", tabletTemplate);

			BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

			var titleGrid = new Grid {
				VerticalOptions = LayoutOptions.Center
			};
			var titleLabel = new Label {
				FontAttributes = FontAttributes.Bold,
				FontSize = 18,
				HorizontalOptions = LayoutOptions.Center,
				Text = (string)((IMarkupExtension)new TranslateExtension { Text = "StringAMCPlans" }).ProvideValue(null),
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				Margin = new OnPlatform<Thickness> {
					Platforms = {
						new On { Platform = new List<string> { "iOS" }, Value = new Thickness(-25, 0, 0, 0) },
						new On { Platform = new List<string> { "Android" }, Value = new Thickness(-60, 0, 0, 0) },
						new On { Platform = new List<string> { "UWP" }, Value = new Thickness(-60, 0, 0, 0) }
					}
				}
			};
			titleGrid.Children.Add(titleLabel);

			var buttonsStack = new StackLayout {
				HorizontalOptions = LayoutOptions.End,
				Orientation = StackOrientation.Horizontal
			};

			var refreshGrid = new Grid {
				Padding = new Thickness(10, 0),
				IsVisible = Device.Idiom == TargetIdiom.Desktop
			};
			var refreshTap = new TapGestureRecognizer();
			refreshTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandRefresh");
			refreshGrid.GestureRecognizers.Add(refreshTap);
			refreshGrid.Children.Add(new Label {
				Text = "\uF021",
				FontFamily = (string)Application.Current.Resources["FAShapesFontFamily"],
				TextColor = Color.White,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				FontSize = 24
			});
			buttonsStack.Children.Add(refreshGrid);

			var newPlanGrid = new Grid {
				Padding = new Thickness(10, 0)
			};
			var newPlanTap = new TapGestureRecognizer();
			newPlanTap.SetBinding(TapGestureRecognizer.CommandProperty, "CommandNewAMCPlan");
			newPlanGrid.GestureRecognizers.Add(newPlanTap);
			var newPlanIcon = new FontImageSource {
				Glyph = "\uF217",
				Color = Color.White
			};
			newPlanIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
			newPlanGrid.Children.Add(new Image { Source = newPlanIcon });
			buttonsStack.Children.Add(newPlanGrid);

			titleGrid.Children.Add(buttonsStack);
			NavigationPage.SetTitleView(this, titleGrid);

			var frame = new Frame {
				CornerRadius = 0f,
				Padding = new Thickness(0, 0, 0, 10),
				Margin = new Thickness(0, 0, 0, 0),
				HasShadow = false,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#f7f5f7"), Color.FromHex("#262526"));

			var contentGrid = new Grid {
				RowSpacing = 0,
				Margin = new Thickness(0),
				RowDefinitions = {
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition()
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition()
				}
			};

			var includeInactiveSwitch = new SwitchEntry {
				Title = (string)((IMarkupExtension)new TranslateExtension { Text = "StringIncludeInactive" }).ProvideValue(null),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand,
				Margin = new Thickness(0, 0, 0, 0)
			};
			includeInactiveSwitch.SetBinding(SwitchEntry.IsToggledProperty, "IncludedInactive");
			contentGrid.Children.Add(includeInactiveSwitch);

			var searchBar = new SearchBar {
				BackgroundColor = Color.White,
				Placeholder = "Search here...",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			searchBar.SetBinding(SearchBar.TextProperty, "SearchText");
			Grid.SetColumn(searchBar, 1);
			searchBar.SetAppThemeColor(SearchBar.TextColorProperty, Color.Black, Color.White);
			contentGrid.Children.Add(searchBar);

			var plansList = new ListView(ListViewCachingStrategy.RecycleElement) {
				IsPullToRefreshEnabled = true,
				RowHeight = Device.Idiom == TargetIdiom.Phone ? 133 : 70,
				SelectionMode = ListViewSelectionMode.None,
				HasUnevenRows = false,
				SeparatorVisibility = SeparatorVisibility.None,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				VerticalScrollBarVisibility = Device.Idiom == TargetIdiom.Desktop ? ScrollBarVisibility.Always : ScrollBarVisibility.Never
			};
			Grid.SetRow(plansList, 1);
			Grid.SetColumnSpan(plansList, 2);
			plansList.SetBinding(ListView.RefreshCommandProperty, "CommandRefresh");
			plansList.SetBinding(ListView.IsRefreshingProperty, "IsRefreshing");
			plansList.SetBinding(ListView.ItemsSourceProperty, "AMCPlans");

			var showOptionsTrigger = new DataTrigger(typeof(ListView)) {
				Binding = new Binding("ShowOptions"),
				Value = "True"
			};
			showOptionsTrigger.Setters.Add(new Setter {
				Property = ListView.RowHeightProperty,
				Value = Device.Idiom == TargetIdiom.Phone ? 133 : 70
			});
			plansList.Triggers.Add(showOptionsTrigger);

			var hideOptionsTrigger = new DataTrigger(typeof(ListView)) {
				Binding = new Binding("ShowOptions"),
				Value = "False"
			};
			hideOptionsTrigger.Setters.Add(new Setter {
				Property = ListView.RowHeightProperty,
				Value = Device.Idiom == TargetIdiom.Phone ? 105 : 70
			});
			plansList.Triggers.Add(hideOptionsTrigger);

			plansList.ItemTemplate = new OnIdiom<DataTemplate> {
				Phone = (DataTemplate)Resources["MobileTemplate"],
				Default = (DataTemplate)Resources["TabletTemplate"]
			};
			plansList.Margin = new OnIdiom<Thickness> {
				Phone = new Thickness(5, 0, 5, 0),
				Default = new Thickness(0, 0, 0, 0)
			};
			contentGrid.Children.Add(plansList);

			frame.Content = contentGrid;
			Content = frame;
		}
	}
}
