/*
 * Builds, in code, the row shown for one priced service item on the check-in page: a delete icon
 * on the left and, beside it, the description, unit price, tax-inclusive total and a quantity
 * stepper. Label bindings name JobCardItemViewModel properties, so each row expects such an item
 * as its binding context. Every tap is routed through CreateItemTap to a command on the nearest
 * ancestor AutomobileCheckInPageViewModel, with the row's item as the parameter. Font families and
 * sizes are read from application resources, so those keys must exist when a row is built.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPage : ContentPage
    {
        private sealed partial class PricedServiceItemTemplate
        {
            /// <summary>
            /// Each call creates a new tree of controls and gesture recognizers, so no row shares
            /// controls with another.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var itemGrid = new Grid { VerticalOptions = LayoutOptions.Start };
                // The auto-sized first column fits the delete icon, and the second column,
                // star-sized by default, takes the remaining width for the details grid.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition());

                var deleteImage = new Image
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                deleteImage.GestureRecognizers.Add(CreateItemTap("CommandDeleteServiceItem"));
                deleteImage.Source = CreateIcon("IconizeShapesFontFamily", "\uF128", Color.Red);
                // No column is set, so the icon stays in the default column 0.
                itemGrid.Children.Add(deleteImage);

                var detailsGrid = new Grid { VerticalOptions = LayoutOptions.Center };
                Grid.SetColumn(detailsGrid, 1);
                // The star column 0 holds the text block and absorbs spare width, while auto
                // columns 1 to 4 hold the total, the decrease icon, the quantity and the increase
                // icon, sized to their content.
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Zero row spacing keeps the price directly under the description.
                var textGrid = new Grid { RowSpacing = 0 };
                Grid.SetColumn(textGrid, 0);
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var descriptionLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(10, 0, 0, 0),
                    FontSize = 16
                };
                Grid.SetRow(descriptionLabel, 0);
                descriptionLabel.SetBinding(Label.TextProperty, nameof(JobCardItemViewModel.Description));
                SetThemeTextColor(descriptionLabel);
                textGrid.Children.Add(descriptionLabel);

                var priceLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(10, 0, 0, 0),
                    FontSize = GetFontSize("FontSize11")
                };
                Grid.SetRow(priceLabel, 1);
                // "{0:C2}" formats with the current culture's currency and two decimals; for
                // example, 12.5 in en-US shows as "$12.50".
                priceLabel.SetBinding(Label.TextProperty, nameof(JobCardItemViewModel.Price), stringFormat: "{0:C2}");
                SetThemeTextColor(priceLabel);
                // Tapping the price, rather than a separate button, is how the price is edited.
                priceLabel.GestureRecognizers.Add(CreateItemTap("CommandEditPrice"));
                textGrid.Children.Add(priceLabel);

                detailsGrid.Children.Add(textGrid);

                var totalLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 20, 0),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(10, 0, 0, 0),
                    FontSize = GetFontSize("FontSize13")
                };
                Grid.SetColumn(totalLabel, 1);
                totalLabel.SetBinding(Label.TextProperty, nameof(JobCardItemViewModel.TotalPriceIncludingTax), BindingMode.OneWay, stringFormat: "{0:C2}");
                SetThemeTextColor(totalLabel);
                detailsGrid.Children.Add(totalLabel);

                var decreaseImage = new Image
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = CreateIcon("FAShapesFontFamily", "\uF01A", Color.Red)
                };
                Grid.SetColumn(decreaseImage, 2);
                decreaseImage.GestureRecognizers.Add(CreateItemTap("CommandDecreaseQuantity"));
                detailsGrid.Children.Add(decreaseImage);

                var quantityLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(10, 0, 0, 0),
                    WidthRequest = 65,
                    FontSize = GetFontSize("FontSize13")
                };
                // Column 3 places the quantity between the decrease icon in column 2 and the
                // increase icon in column 4.
                Grid.SetColumn(quantityLabel, 3);
                quantityLabel.SetBinding(Label.TextProperty, nameof(JobCardItemViewModel.TotalQuantity));
                SetThemeTextColor(quantityLabel);
                quantityLabel.GestureRecognizers.Add(CreateItemTap("CommandEditQuantity"));
                detailsGrid.Children.Add(quantityLabel);

                var increaseImage = new Image
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Source = CreateIcon("FAShapesFontFamily", "\uF01B", Color.Green)
                };
                Grid.SetColumn(increaseImage, 4);
                increaseImage.GestureRecognizers.Add(CreateItemTap("CommandIncreaseQuantity"));
                detailsGrid.Children.Add(increaseImage);

                // The details grid was assigned column 1 earlier, so it sits to the right of the
                // delete icon.
                itemGrid.Children.Add(detailsGrid);
                return itemGrid;
            }

            private static TapGestureRecognizer CreateItemTap(string commandPath)
            {
                var tap = new TapGestureRecognizer();
                // FindAncestorBindingContext walks up the visual tree to the first ancestor whose
                // BindingContext is of this type, so the command resolves only after the row is
                // attached under the page.
                var pageViewModel = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AutomobileCheckInPageViewModel));
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: pageViewModel));
                // The "." path binds the parameter to the row's own binding context, so the page
                // command receives the tapped item.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tap;
            }

            private static FontImageSource CreateIcon(string fontFamilyKey, string glyph, Color color)
            {
                var icon = new FontImageSource { Glyph = glyph, Color = color };
                // A dynamic resource resolves the font family by key and tracks later changes to
                // that resource, instead of copying the value once.
                icon.SetDynamicResource(FontImageSource.FontFamilyProperty, fontFamilyKey);
                return icon;
            }

            private static void SetThemeTextColor(Label label)
            {
                // The light theme keeps the platform default colour, and the dark theme uses
                // white.
                label.SetAppThemeColor(Label.TextColorProperty, Color.Default, Color.FromHex("#ffffff"));
            }

            private static double GetFontSize(string key)
            {
                // The indexer throws if the key is missing, and the unboxing cast throws unless
                // the stored value is a double; an int resource such as 13 would fail.
                return (double)Application.Current.Resources[key];
            }
        }
    }
}
