/*
 * Builds the row template for the revenue details list. Each row is a ViewCell holding a
 * three-row, three-column grid that contains a description, a quantity, two overlapping amount
 * labels and a separator line. Placement changes with the device idiom: on phones the quantity
 * drops under the description and the amount spans the two right columns, while on other idioms
 * the quantity gets its own middle column. The quantity and the choice of amount label depend on
 * flags from the page's RevenueDetailsPageViewModel, not from the row item.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Overview;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Overview
{
    public partial class RevenueDetailsPage : PopupPage
    {
        /// <summary>
        /// The factory lambda runs once for each cell the list creates, so every row gets its own
        /// label instances bound to the row item's Description, Quantity, Profit and Revenue.
        /// </summary>
        DataTemplate LoadDataTemplate() =>
            new DataTemplate(() =>
        {
                    var descriptionLabel = new Label {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = new OnIdiom<LayoutOptions>{
                            Default = LayoutOptions.CenterAndExpand,
                            Phone = LayoutOptions.StartAndExpand
                        },
                        Margin = new Thickness(5,0,0,0),
                        FontSize = 16,
                        LineBreakMode = LineBreakMode.WordWrap
                    };
                    descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                    descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                    // On phones the description covers only row 0, which leaves row 1 free for the
                    // quantity beneath it. On other idioms it spans rows 0 and 1 beside the
                    // quantity.
                    Grid.SetRowSpan(descriptionLabel, new OnIdiom<int>{
                        Default = 2,
                        Phone = 1
                    });

                    var quantityLabel = new Label {
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = new OnIdiom<LayoutOptions>{
                            Default = LayoutOptions.CenterAndExpand,
                            Phone = LayoutOptions.StartAndExpand
                        },
                        Margin = new Thickness(5,0,0,0),
                        FontSize = new OnIdiom<double>{
                            Default = 14,
                            Phone = 12
                        },
                        LineBreakMode = LineBreakMode.WordWrap
                    };
                    quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity"));
                    quantityLabel.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.DimGray);
                    // IsProduct is resolved on the nearest ancestor binding context of type
                    // RevenueDetailsPageViewModel, so one page-level flag shows or hides the
                    // quantity in every row at once.
                    quantityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProduct", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(RevenueDetailsPageViewModel))));
                    // Phone: column 0, row 1, directly under the description. Other idioms: column
                    // 1, row 0, spanning both content rows.
                    Grid.SetColumn(quantityLabel, new OnIdiom<int> {
                        Default = 1,
                        Phone = 0
                    });
                    Grid.SetRow(quantityLabel, new OnIdiom<int> {
                        Default = 0,
                        Phone = 1
                    });
                    Grid.SetRowSpan(quantityLabel, new OnIdiom<int>{
                        Default = 2,
                        Phone = 1
                    });

                    var profitLabel = new Label {
                        TextColor = Color.LimeGreen,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        FontAttributes = FontAttributes.Bold,
                        FontSize = 18,
                        Margin = new Thickness(0,0,5,0)
                    };
                    // C2 formats the value as currency with two decimals in the current culture;
                    // for example, 1234.5 becomes "$1,234.50" under en-US.
                    profitLabel.SetBinding(Label.TextProperty, new Binding("Profit", stringFormat: "{0:C2}"));
                    // Profit and revenue take the same cell across rows 0 and 1. On phones that is
                    // column 1 spanning columns 1 and 2, and elsewhere it is column 2 alone.
                    Grid.SetColumnSpan(profitLabel, new OnIdiom<int>{
                        Default = 1,
                        Phone = 2
                    });
                    Grid.SetRowSpan(profitLabel, 2);
                    Grid.SetColumn(profitLabel, new OnIdiom<int> {
                        Default = 2,
                        Phone = 1
                    });
                    // Visibility comes from the page view model's IsProfit. The revenue label
                    // binds the same flag through the InvertBoolConverter resource, so one flag
                    // switches which amount is shown in this shared cell.
                    profitLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProfit", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(RevenueDetailsPageViewModel))));

                    // ThemeColor is read once, when the cell is built, rather than as a dynamic
                    // resource, so later changes to it do not reach existing cells. The indexer
                    // throws if the key is absent, and the cast throws if the value is not a
                    // Color.
                    var revenueLabel = new Label {
                        Margin = new Thickness(0,0,5,0),
                        FontSize = 18,
                        FontAttributes = FontAttributes.Bold,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        TextColor = (Color)Application.Current.Resources["ThemeColor"]
                    };
                    revenueLabel.SetBinding(Label.TextProperty, new Binding("Revenue", stringFormat: "{0:C2}"));
                    Grid.SetColumn(revenueLabel, new OnIdiom<int> {
                        Default = 2,
                        Phone = 1
                    });
                    Grid.SetRowSpan(revenueLabel, 2);
                    Grid.SetColumnSpan(revenueLabel, new OnIdiom<int>{
                        Default = 1,
                        Phone = 2
                    });
                    // The converter is fetched from application resources with a cast, which fails
                    // at cell creation if the key is missing or holds something else.
                    revenueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProfit", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(RevenueDetailsPageViewModel)), converter: (IValueConverter)Application.Current.Resources["InvertBoolConverter"]));

                    var separator = new BoxView {
                        HeightRequest = 1.0
                    };
                    // Rows 0 and 1 hold content, and row 2 is reserved for this 1-unit divider
                    // across all three columns. Its colour follows the light or dark app theme.
                    Grid.SetRow(separator, 2);
                    Grid.SetColumnSpan(separator, 3);
                    separator.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#CCCCCC"), Color.Gray);

                    // All three rows are Auto-sized to their content. The star columns split the
                    // remaining width 60:20:20, which is 3:1:1, so the description gets three
                    // fifths. Children without an explicit row or column fall back to row 0,
                    // column 0.
                    return new ViewCell
                    {
                        View = new Grid
                        {
                            RowSpacing = 0,
                            Padding = 10,
                            RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
                                new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) }
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                                new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) }
                            },
                            Children =
                            {
                                descriptionLabel,
                                quantityLabel,
                                profitLabel,
                                revenueLabel,
                                separator
                            }
                        }
                    };
        });
    }
}
