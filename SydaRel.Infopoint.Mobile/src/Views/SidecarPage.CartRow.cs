/*
 * Builds one cart item's row in code as a four-column grid whose labels bind to the item's
 * Quantity, Description, DescriptionDetail, Price, TotalPrice and Discount properties.
 * LoadDataTemplate creates a new grid on each call and gets fonts and converters through
 * FindResource. FindResource checks parentValues first and then the application resources, so a
 * missing key stops the row from being built.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views {
    
    
    public partial class SidecarPage : global::Xamarin.Forms.ContentPage {
        private sealed partial class CartRowTemplate {
            internal object LoadDataTemplate() {
                var grid = new Grid();
                // Columns are 30 units for quantity, a star column that takes the leftover width
                // for the description, Auto for the price and 80 units for the total.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

                var quantityLabel = new Label {
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.RoyalBlue,
                    VerticalTextAlignment = TextAlignment.Center
                };
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity"));
                // No Grid.SetColumn call is made, so the label stays in column 0 by default.
                grid.Children.Add(quantityLabel);

                var descriptionStack = new StackLayout {
                    Padding = new Thickness(10, 0, 0, 0),
                    Spacing = 0d,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(descriptionStack, 1);

                var descriptionLabel = new Label {
                    FontSize = (double)FindResource("FontSize13"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Color.Black,
                    VerticalTextAlignment = TextAlignment.Center
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionStack.Children.Add(descriptionLabel);

                var detailLabel = new Label {
                    FontSize = (double)FindResource("FontSize11"),
                    HorizontalTextAlignment = TextAlignment.Start,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Color.Gray,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // Visibility comes from DescriptionDetail passed through the TextLengthConverter
                // resource with the string parameter "True". Text is bound separately on the next
                // line.
                detailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DescriptionDetail", converter: (IValueConverter)FindResource("TextLengthConverter"), converterParameter: "True"));
                detailLabel.SetBinding(Label.TextProperty, new Binding("DescriptionDetail"));
                descriptionStack.Children.Add(detailLabel);
                // The stack already holds both labels when it is added, and its column was set to
                // 1 above.
                grid.Children.Add(descriptionStack);

                var priceLabel = new Label {
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.RoyalBlue,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(priceLabel, 2);
                // Visibility depends on Discount through the NegateBoolConverter resource, while
                // the Discount triggers below recolour only the total.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: (IValueConverter)FindResource("NegateBoolConverter")));
                // C2 formats as currency with two decimals in the current culture, so 3.5 shows as
                // $3.50 under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                grid.Children.Add(priceLabel);

                var totalLabel = new Label {
                    Margin = new Thickness(0, 0, 5, 0),
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.End,
                    TextColor = Color.Green,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(totalLabel, 3);
                totalLabel.SetBinding(Label.TextProperty, new Binding("TotalPrice", stringFormat: "{0:C2}"));

                var discountTrigger = new DataTrigger(typeof(Label)) {
                    Binding = new Binding("Discount"),
                    Value = "True"
                };
                // When Discount matches "True", the total turns red.
                discountTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
                totalLabel.Triggers.Add(discountTrigger);

                var noDiscountTrigger = new DataTrigger(typeof(Label)) {
                    Binding = new Binding("Discount"),
                    Value = "False"
                };
                // Green is already the label's colour, so a Discount value that matches neither
                // trigger also leaves it green.
                noDiscountTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Green });
                totalLabel.Triggers.Add(noDiscountTrigger);

                grid.Children.Add(totalLabel);
                return grid;
            }

            private object FindResource(string key) {
                // Scans parentValues in order and returns the first match from a VisualElement's
                // Resources. Entries that are not VisualElements are skipped.
                foreach (var parent in parentValues) {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                // Application resources are only the fallback, so a key in parentValues takes
                // precedence over one with the same name here.
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                // Throws when the key is in neither place, which aborts LoadDataTemplate partway
                // through.
                throw new global::System.Collections.Generic.KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
