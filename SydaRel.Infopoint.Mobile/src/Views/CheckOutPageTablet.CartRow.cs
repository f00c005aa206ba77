/*
 * Builds, in code, the row layout for one cart item in the tablet checkout list, and returns it as
 * a ViewCell. Each label binds to a property of the item, which is the cell's binding context.
 * Taps and the totals' visibility bind through ViewModelSource to the page's CheckOutPageViewModel
 * instead. FindTemplateResource resolves styling keys, first from parentValues and then from the
 * application.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPageTablet : ContentPage
    {
        private sealed partial class CartRowTemplate
        {
            /// <summary>
            /// Builds a new, independent cell on each call. The columns are, in order: the delete
            /// icon (auto width), quantity (fixed 50), description (fills the remaining space),
            /// unit price (auto width), and the line total (fixed 150).
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell viewCell = new ViewCell();
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });

                TapGestureRecognizer selectTapGestureRecognizer = new TapGestureRecognizer();
                // The cell's binding context is the cart item, so the command must come from an
                // ancestor's view model. The "." binding on the next line passes the whole item as
                // the parameter.
                selectTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSelectServiceItem", source: ViewModelSource()));
                selectTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(selectTapGestureRecognizer);

                // deleteGrid is given no column, so it sits in column 0. Its own recognizer sends
                // the item to the delete command.
                Grid deleteGrid = new Grid();
                deleteGrid.Padding = new Thickness(20.0, 0.0, 10.0, 0.0);
                TapGestureRecognizer deleteTapGestureRecognizer = new TapGestureRecognizer();
                deleteTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandDeleteServiceItem", source: ViewModelSource()));
                deleteTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                deleteGrid.GestureRecognizers.Add(deleteTapGestureRecognizer);

                Image image = new Image();
                image.BackgroundColor = Color.Transparent;
                image.HorizontalOptions = LayoutOptions.FillAndExpand;
                image.VerticalOptions = LayoutOptions.FillAndExpand;
                FontImageSource fontImageSource = new FontImageSource();
                // A dynamic resource is used, so the icon picks up the font family from the
                // resource tree and follows later changes to that resource.
                fontImageSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
                fontImageSource.Glyph = "\uF128";
                fontImageSource.Color = Color.Red;
                image.Source = fontImageSource;
                deleteGrid.Children.Add(image);
                grid.Children.Add(deleteGrid);

                Label quantityLabel = new Label();
                Grid.SetColumn(quantityLabel, 1);
                quantityLabel.FontSize = 16;
                quantityLabel.HorizontalTextAlignment = TextAlignment.End;
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity"));
                quantityLabel.TextColor = Color.RoyalBlue;
                quantityLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(quantityLabel);

                Label descriptionLabel = new Label();
                Grid.SetColumn(descriptionLabel, 2);
                descriptionLabel.Padding = new Thickness(10.0, 0.0, 0.0, 0.0);
                descriptionLabel.FontSize = 16;
                descriptionLabel.HorizontalTextAlignment = TextAlignment.Start;
                // Word wrap lets long descriptions grow the row's height within the star-sized
                // column, rather than pushing the price columns aside.
                descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                // The text is black under the light app theme and white under the dark one.
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(descriptionLabel);

                Label priceLabel = new Label();
                Grid.SetColumn(priceLabel, 3);
                priceLabel.Margin = new Thickness(0.0, 0.0, 5.0, 0.0);
                priceLabel.FontSize = 16;
                priceLabel.HorizontalTextAlignment = TextAlignment.End;
                // C2 formats the price as currency with two decimals under the current culture, so
                // 3.5 appears as "$3.50" in en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                priceLabel.TextColor = Color.RoyalBlue;
                priceLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(priceLabel);

                // This label and totalLabel share column 4. Both visibility bindings read the same
                // IsUsBusiness flag from the view model, and this one passes it through the
                // resource keyed NegateBoolConverter.
                Label totalIncludingTaxLabel = new Label();
                Grid.SetColumn(totalIncludingTaxLabel, 4);
                totalIncludingTaxLabel.Margin = new Thickness(0.0, 0.0, 5.0, 0.0);
                // The converter is looked up once, when the template is built, not when the
                // binding fires.
                totalIncludingTaxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUsBusiness", converter: (IValueConverter)FindTemplateResource("NegateBoolConverter"), source: ViewModelSource()));
                totalIncludingTaxLabel.FontSize = (double)FindTemplateResource("FontSize12");
                totalIncludingTaxLabel.HorizontalTextAlignment = TextAlignment.End;
                totalIncludingTaxLabel.SetBinding(Label.TextProperty, new Binding("TotalPriceIncludingTax", BindingMode.OneWay, stringFormat: "{0:C2}"));
                totalIncludingTaxLabel.TextColor = Color.RoyalBlue;
                totalIncludingTaxLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(totalIncludingTaxLabel);

                Label totalLabel = new Label();
                Grid.SetColumn(totalLabel, 4);
                totalLabel.Margin = new Thickness(0.0, 0.0, 5.0, 0.0);
                // This binding has no converter, so the label is visible exactly when IsUsBusiness
                // is true.
                totalLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUsBusiness", source: ViewModelSource()));
                totalLabel.FontSize = (double)FindTemplateResource("FontSize12");
                totalLabel.HorizontalTextAlignment = TextAlignment.End;
                totalLabel.SetBinding(Label.TextProperty, new Binding("TotalPrice", stringFormat: "{0:C2}"));
                totalLabel.TextColor = Color.RoyalBlue;
                totalLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(totalLabel);

                viewCell.View = grid;
                return viewCell;
            }

            /// <summary>
            /// FindAncestorBindingContext walks up the visual tree from the cell to the first
            /// ancestor whose BindingContext is a CheckOutPageViewModel. Each call returns a new
            /// source object.
            /// </summary>
            private static RelativeBindingSource ViewModelSource()
            {
                return new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CheckOutPageViewModel));
            }

            /// <summary>
            /// Searches the resources of each VisualElement in parentValues, in order, and returns
            /// the first match. Entries that are not visual elements, or that have no resources,
            /// are skipped. It then falls back to the application's resources, and returns null
            /// when no source has the key.
            /// </summary>
            private object FindTemplateResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                // Application.Current is checked first, so the lookup does not fail when no
                // application instance exists.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                return null;
            }
        }
    }
}
