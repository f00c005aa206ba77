/*
 * Builds, in code, the list cell for one job card item: a tappable icon in an auto-width left
 * column and a nested grid holding the description, the tax-inclusive price and the quantity
 * controls. Text bindings resolve against the cell's own binding context, the
 * JobCardItemViewModel. Every tap is wired through CreateItemCommandTap. That helper binds the tap
 * to a named command on the enclosing AutomobileCheckInPageViewModel and passes the row's item as
 * the parameter. The page view model therefore handles all row actions and learns which item was
 * tapped.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views {
    public partial class AutomobileCheckInPage : ContentPage {

        /// <summary>
        /// Builds the cell that shows one job card item with its quantity buttons.
        /// </summary>
        private sealed partial class JobCardItemCellTemplate {

            /// <summary>
            /// Creates a fresh cell and view tree on every call, so no controls are shared between
            /// rows and each row's bindings follow its own item.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();

                var rootGrid = new Grid {
                    VerticalOptions = LayoutOptions.Start
                };
                // Column 0 sizes itself to the icon, and the star column added next takes all
                // remaining width for the detail grid.
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition());

                var deleteIcon = new FontImageSource {
                    Glyph = "\uF128",
                    Color = Color.Red
                };
                // The font family comes from the dynamic resource IconizeShapesFontFamily, so the
                // glyph depends on the app resources defining it and follows them if they change.
                deleteIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
                var deleteImage = new Image {
                    Margin = new Thickness(5, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Source = deleteIcon
                };
                // A tap runs CommandDeleteServiceItem on the page view model, with this row's item
                // as the parameter.
                deleteImage.GestureRecognizers.Add(CreateItemCommandTap("CommandDeleteServiceItem"));
                // No column is set, so the image stays in the grid's default column 0.
                rootGrid.Children.Add(deleteImage);

                var detailGrid = new Grid {
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(detailGrid, 1);
                // The two star columns split the leftover width equally between description and
                // price, and the three auto columns that follow fit the quantity controls.
                detailGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var descriptionLabel = new Label {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(10, 0, 0, 0)
                };
                Grid.SetColumn(descriptionLabel, 0);
                descriptionLabel.SetBinding(Label.TextProperty, nameof(JobCardItemViewModel.Description));
                descriptionLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
                detailGrid.Children.Add(descriptionLabel);

                var priceLabel = new Label {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 25, 0),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(10, 0, 10, 0)
                };
                Grid.SetColumn(priceLabel, 1);
                // The C2 format uses the current culture's currency with two decimals; for
                // example, 1234.5 shows as $1,234.50 under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding(nameof(JobCardItemViewModel.TotalPriceIncludingTax), stringFormat: "{0:C2}"));
                priceLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
                detailGrid.Children.Add(priceLabel);

                var decreaseIcon = new FontImageSource {
                    Glyph = "\uF01A",
                    Color = Color.Red
                };
                decreaseIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
                var decreaseImage = new Image {
                    Margin = new Thickness(0, 0, 5, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = decreaseIcon
                };
                Grid.SetColumn(decreaseImage, 2);
                // Decrease, edit and increase each pass the same item and differ only in the
                // command path.
                decreaseImage.GestureRecognizers.Add(CreateItemCommandTap("CommandDecreaseQuantity"));
                detailGrid.Children.Add(decreaseImage);

                var quantityLabel = new Label {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Padding = new Thickness(10, 0, 0, 0),
                    WidthRequest = 40
                };
                Grid.SetColumn(quantityLabel, 3);
                quantityLabel.SetBinding(Label.TextProperty, nameof(JobCardItemViewModel.TotalQuantity));
                quantityLabel.SetDynamicResource(Label.FontSizeProperty, "FontSize13");
                // Tapping the number itself runs CommandEditQuantity rather than changing the
                // quantity by one.
                quantityLabel.GestureRecognizers.Add(CreateItemCommandTap("CommandEditQuantity"));
                detailGrid.Children.Add(quantityLabel);

                var increaseIcon = new FontImageSource {
                    Glyph = "\uF01B",
                    Color = Color.Green
                };
                increaseIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
                var increaseImage = new Image {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = increaseIcon
                };
                Grid.SetColumn(increaseImage, 4);
                increaseImage.GestureRecognizers.Add(CreateItemCommandTap("CommandIncreaseQuantity"));
                detailGrid.Children.Add(increaseImage);

                // The detail grid's column 1 placement was already set when it was created, so
                // adding it here puts it beside the icon.
                rootGrid.Children.Add(detailGrid);
                cell.View = rootGrid;
                return cell;
            }

            /// <summary>
            /// Returns a new recognizer for each call, since one recognizer instance cannot belong
            /// to several views.
            /// </summary>
            private static TapGestureRecognizer CreateItemCommandTap(string commandPath) {
                var tap = new TapGestureRecognizer();
                // Walks up the visual tree to the first ancestor whose BindingContext is an
                // AutomobileCheckInPageViewModel; the cell's own context is the item, which would
                // not resolve the command path.
                var pageViewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AutomobileCheckInPageViewModel));
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: pageViewModelSource));
                // The "." path binds the parameter to the whole binding context of the tapped
                // view, which is the row's item.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tap;
            }
        }
    }
}
