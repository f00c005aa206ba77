/*
 * Builds, in code, the layout for one invoice label row: a three-column grid showing the bound
 * Description, a tax switch bound to TaxIncluded and an active switch bound to Active.
 * LoadDataTemplate creates a new element tree on each call, and its bindings resolve against the
 * binding context the row receives. Font sizes come from FindResource, which searches the elements
 * in parentValues in order and then the application resources. The two captions are translated
 * once, when the grid is built, rather than bound.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class BranchSetupPage
    {
        private sealed partial class InvoiceLabelItemTemplate
        {
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // Padding adds space only above and below, so the columns get the full row width.
                grid.Padding = new Thickness(0, 5, 0, 5);
                grid.HorizontalOptions = LayoutOptions.FillAndExpand;
                // Star widths split the row 40:30:30, so a 300-unit row gives 120 to the
                // description and 90 to each switch column.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

                // No column is set, so the description label sits in column 0.
                var label = new Label();
                label.SetBinding(Label.TextProperty, "Description");
                label.Margin = new Thickness(10, 5);
                label.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                label.VerticalOptions = LayoutOptions.CenterAndExpand;
                var onIdiom = new OnIdiom<double>();
                // Each key must resolve to a double, because FindResource returns null for a
                // missing key and unboxing null into double throws.
                onIdiom.Phone = (double)FindResource("FontSize11");
                onIdiom.Tablet = (double)FindResource("FontSize16");
                onIdiom.Desktop = (double)FindResource("FontSize16");
                // The cast picks the size for the current device idiom once, when the template is
                // built.
                label.FontSize = (double)onIdiom;
                grid.Children.Add(label);

                var taxLayout = new StackLayout();
                taxLayout.Orientation = StackOrientation.Horizontal;
                taxLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                taxLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                Grid.SetColumn(taxLayout, 1);
                // Only the tax column is disabled; the Active column is left enabled.
                taxLayout.IsEnabled = false;

                var taxLabel = new Label();
                // ProvideValue is called directly with no service provider, so the caption is a
                // fixed string rather than a binding.
                taxLabel.Text = (string)new TranslateExtension { Text = "StringTax" }.ProvideValue(null);
                taxLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                taxLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                taxLayout.Children.Add(taxLabel);

                var tax = new Switch();
                tax.SetBinding(Switch.IsToggledProperty, "TaxIncluded");
                tax.VerticalOptions = LayoutOptions.CenterAndExpand;
                taxLayout.Children.Add(tax);
                grid.Children.Add(taxLayout);

                var activeLayout = new StackLayout();
                activeLayout.Orientation = StackOrientation.Horizontal;
                activeLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                activeLayout.VerticalOptions = LayoutOptions.CenterAndExpand;
                Grid.SetColumn(activeLayout, 2);

                var activeLabel = new Label();
                activeLabel.Text = (string)new TranslateExtension { Text = "StringActive" }.ProvideValue(null);
                activeLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                activeLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                activeLayout.Children.Add(activeLabel);

                var active = new Switch();
                active.SetBinding(Switch.IsToggledProperty, "Active");
                active.VerticalOptions = LayoutOptions.CenterAndExpand;
                activeLayout.Children.Add(active);
                grid.Children.Add(activeLayout);

                return grid;
            }

            private object FindResource(string key)
            {
                // When parentValues is null, only the application resources are searched.
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries are checked in order and the first one holding the key wins;
                        // entries that are not VisualElements are skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }
        }
    }
}
