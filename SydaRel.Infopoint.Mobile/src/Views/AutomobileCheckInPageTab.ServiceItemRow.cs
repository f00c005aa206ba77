/*
 * Builds in code the list cell for one service item: a delete icon on the left, then an inner grid
 * holding the description, the price including tax, a decrease icon, the quantity and an increase
 * icon. Label text is bound to properties of the row's item. Each icon's tap is bound to a command
 * on the nearest ancestor AutomobileCheckInPageViewModel, and the row's item is passed as the
 * command parameter. Font sizes come from GetStaticResource, which looks in parentValues before
 * the application resources.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views {
    public partial class AutomobileCheckInPageTab : ContentPage {
        private sealed partial class ServiceItemTemplate {
            /// <summary>
            /// Each call builds a new set of controls, so no two rows share views. The object
            /// return type fits the Func&lt;object&gt; form that a DataTemplate accepts.
            /// </summary>
            internal object LoadDataTemplate() {
                var viewCell = new ViewCell();

                var rowGrid = new Grid { VerticalOptions = LayoutOptions.Start };
                // Column 0 sizes itself to the delete icon. Column 1 is star-sized and gives all
                // remaining width to the item grid.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition());

                var deleteImage = new Image {
                    Margin = new Thickness(5, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                // A tap runs the view model's CommandDeleteServiceItem with this row's item as the
                // parameter.
                deleteImage.GestureRecognizers.Add(CreateItemTap("CommandDeleteServiceItem"));
                deleteImage.Source = CreateIcon("IconizeShapesFontFamily", "\uf128", Color.Red);
                rowGrid.Children.Add(deleteImage);

                var itemGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(itemGrid, 1);
                // The two star columns split the leftover width equally between description and
                // price. The three Auto columns that follow size to the decrease icon, the
                // quantity label and the increase icon.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition());
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition());
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var descriptionLabel = new Label {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Padding = new Thickness(10, 0, 0, 0)
                };
                Grid.SetColumn(descriptionLabel, 0);
                // Binds to the row's item. Tail truncation cuts long descriptions at the end
                // rather than wrapping them.
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                // The cast needs the resource to hold a double. A key missing from every
                // dictionary fails in the final lookup inside GetStaticResource.
                descriptionLabel.FontSize = (double)GetStaticResource("FontSize13");
                itemGrid.Children.Add(descriptionLabel);

                var priceLabel = new Label {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 25, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Padding = new Thickness(10, 0, 10, 0)
                };
                Grid.SetColumn(priceLabel, 1);
                // C2 formats the value as currency with two decimals in the current culture. For
                // example, 12.5 becomes "$12.50" under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("TotalPriceIncludingTax", stringFormat: "{0:C2}"));
                priceLabel.FontSize = (double)GetStaticResource("FontSize13");
                itemGrid.Children.Add(priceLabel);

                var decreaseImage = new Image {
                    Margin = new Thickness(0, 0, 5, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(decreaseImage, 2);
                decreaseImage.Source = CreateIcon("FAShapesFontFamily", "\uf01a", Color.Red);
                decreaseImage.GestureRecognizers.Add(CreateItemTap("CommandDecreaseQuantity"));
                itemGrid.Children.Add(decreaseImage);

                var quantityLabel = new Label {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(10, 0, 0, 0),
                    WidthRequest = 40.0
                };
                // The fixed 40-unit width keeps the Auto column steady as the quantity gains
                // digits, from 9 to 10 for example, so the icons do not shift.
                Grid.SetColumn(quantityLabel, 3);
                quantityLabel.SetBinding(Label.TextProperty, new Binding("TotalQuantity"));
                quantityLabel.FontSize = (double)GetStaticResource("FontSize13");
                itemGrid.Children.Add(quantityLabel);

                var increaseImage = new Image {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(increaseImage, 4);
                increaseImage.Source = CreateIcon("FAShapesFontFamily", "\uf01b", Color.Green);
                increaseImage.GestureRecognizers.Add(CreateItemTap("CommandIncreaseQuantity"));
                itemGrid.Children.Add(increaseImage);

                rowGrid.Children.Add(itemGrid);
                viewCell.View = rowGrid;
                return viewCell;
            }

            /// <summary>
            /// The font family is set as a dynamic resource by key, so it is looked up in resources
            /// and follows any change to that entry. The glyph and colour stay fixed.
            /// </summary>
            private static FontImageSource CreateIcon(string fontFamilyKey, string glyph, Color color) {
                var source = new FontImageSource();
                source.SetDynamicResource(FontImageSource.FontFamilyProperty, fontFamilyKey);
                source.Glyph = glyph;
                source.Color = color;
                return source;
            }

            private static TapGestureRecognizer CreateItemTap(string commandPath) {
                var tap = new TapGestureRecognizer();
                // The cell's own binding context is the item, so the command is found by walking
                // up to the first ancestor whose BindingContext is an
                // AutomobileCheckInPageViewModel.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding(commandPath, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AutomobileCheckInPageViewModel))));
                // "." binds the parameter to the cell's binding context, which is the item itself.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tap;
            }

            /// <summary>
            /// Returns the first match, in parentValues order. Entries that are not a
            /// VisualElement, or that lack the key, are skipped. A null parentValues goes straight
            /// to the application resources.
            /// </summary>
            private object GetStaticResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        if (parent is VisualElement provider && provider.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                // The ResourceDictionary indexer throws KeyNotFoundException when the key is
                // absent here too.
                return Application.Current.Resources[key];
            }
        }
    }
}
