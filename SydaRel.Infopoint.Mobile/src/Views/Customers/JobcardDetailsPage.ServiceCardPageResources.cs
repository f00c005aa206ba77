/*
 * Builds the visual tree for one service line of the job card page: a rounded frame holding a grid
 * whose column widths, row spans and cell positions change with the device idiom. Each view binds
 * to the item's Description, DescriptionDetail, Discount, Quantity, Price and TotalProductAmount,
 * and takes light or dark colours from the app theme. Discount chooses what fills the middle area:
 * the detail stack when true, or the quantity × price stack when false. Converters come from
 * FindResource, and CreateAppThemeBinding builds the theme binding that one trigger setter needs.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    public partial class JobcardDetailsPage: ContentPage
    {
        private sealed partial class ServiceItemTemplate
        {
            /// <summary>
            /// Creates a new frame and its children on every call and returns the frame as an
            /// object; every binding is resolved against the binding context the template is
            /// applied to.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Zero padding lets the grid reach the rounded edges; the background is themed
                // just below, so no shadow is drawn.
                var frame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 10f,
                    HasShadow = false
                };
                frame.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.White, Color.Black);

                // Row 0 is star-sized and takes the remaining height, row 1 is sized to its
                // content and holds the phone-only second line, and row 2 holds the separator.
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // On a phone the star weights are 60/0/40, so column 0 gets 60% of the width; on
                // tablet and desktop they are 70/15/15.
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new OnIdiom<GridLength>
                    {
                        Phone = new GridLength(60, GridUnitType.Star),
                        Tablet = new GridLength(70, GridUnitType.Star),
                        Desktop = new GridLength(70, GridUnitType.Star)
                    }
                });
                // A phone sets this middle column to zero width, so the stacks that use column 1
                // on larger idioms move into row 1, column 0 on a phone.
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new OnIdiom<GridLength>
                    {
                        Phone = new GridLength(0),
                        Tablet = new GridLength(15, GridUnitType.Star),
                        Desktop = new GridLength(15, GridUnitType.Star)
                    }
                });
                grid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new OnIdiom<GridLength>
                    {
                        Phone = new GridLength(40, GridUnitType.Star),
                        Tablet = new GridLength(15, GridUnitType.Star),
                        Desktop = new GridLength(15, GridUnitType.Star)
                    }
                });

                var descriptionLabel = new Label
                {
                    LineBreakMode = LineBreakMode.WordWrap,
                    FontSize = new OnIdiom<double> { Phone = 16, Tablet = 19, Desktop = 18 },
                    Margin = new Thickness(5, 0, 0, 0),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.StartAndExpand
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                // On a phone the description covers row 0 only, leaving row 1 below it for the
                // detail or quantity line; on larger idioms it spans rows 0 and 1.
                Grid.SetRowSpan(descriptionLabel, new OnIdiom<int> { Phone = 1, Tablet = 2, Desktop = 2 });
                Grid.SetColumn(descriptionLabel, 0);
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                grid.Children.Add(descriptionLabel);

                var discountStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = new OnIdiom<LayoutOptions>
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    }
                };
                // This stack is shown only when Discount is true, and it shares its cell with
                // quantityStack, which uses the inverted flag.
                discountStack.SetBinding(VisualElement.IsVisibleProperty, "Discount");
                Grid.SetRowSpan(discountStack, new OnIdiom<int> { Phone = 1, Tablet = 2, Desktop = 2 });
                // On a phone this gives row 1, column 0, under the description; on tablet and
                // desktop it gives row 0, column 1, spanning two rows.
                Grid.SetRow(discountStack, new OnIdiom<int> { Phone = 1, Tablet = 0, Desktop = 0 });
                Grid.SetColumn(discountStack, new OnIdiom<int> { Phone = 0, Tablet = 1, Desktop = 1 });

                var descriptionDetailLabel = new Label
                {
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 14, Desktop = 14 },
                    HorizontalOptions = new OnIdiom<LayoutOptions>
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    },
                    Margin = new Thickness(5, 0, 0, 0),
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                // The label's visibility goes through TextLengthConverter with the parameter
                // "True", while its text binds to the same DescriptionDetail value. The converter
                // is looked up when the template is built, so the key must be found in a parent's
                // resources or in the application's.
                descriptionDetailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DescriptionDetail", converter: (IValueConverter)FindResource("TextLengthConverter"), converterParameter: "True"));
                descriptionDetailLabel.SetBinding(Label.TextProperty, "DescriptionDetail");
                descriptionDetailLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                discountStack.Children.Add(descriptionDetailLabel);
                grid.Children.Add(discountStack);

                var quantityStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = new OnIdiom<LayoutOptions>
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    },
                    Margin = new OnIdiom<Thickness>
                    {
                        Phone = new Thickness(5, 0, 0, 0),
                        Tablet = new Thickness(0),
                        Desktop = new Thickness(0)
                    }
                };
                // Bound to the inverted Discount, so this stack is visible exactly when
                // discountStack is hidden; its row, span and column match discountStack on each
                // idiom.
                quantityStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: (IValueConverter)FindResource("InvertBoolConverter")));
                Grid.SetRowSpan(quantityStack, new OnIdiom<int> { Phone = 1, Tablet = 2, Desktop = 2 });
                Grid.SetRow(quantityStack, new OnIdiom<int> { Phone = 1, Tablet = 0, Desktop = 0 });
                Grid.SetColumn(quantityStack, new OnIdiom<int> { Phone = 0, Tablet = 1, Desktop = 1 });

                var quantityLabel = new Label
                {
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 14, Desktop = 14 },
                    HorizontalOptions = new OnIdiom<LayoutOptions>
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    }
                };
                quantityLabel.SetBinding(Label.TextProperty, "Quantity");
                quantityLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                // The label also hides through its own binding to the inverted Discount, in
                // addition to its parent stack's binding.
                quantityLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: (IValueConverter)FindResource("InvertBoolConverter")));
                quantityStack.Children.Add(quantityLabel);

                // Fixed separator text between quantity and price, e.g. "3", "x", "$4.00".
                var multiplyLabel = new Label
                {
                    Text = "x",
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 14, Desktop = 14 },
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    HorizontalOptions = new OnIdiom<LayoutOptions>
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    }
                };
                multiplyLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                multiplyLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: (IValueConverter)FindResource("InvertBoolConverter")));
                quantityStack.Children.Add(multiplyLabel);

                var priceLabel = new Label
                {
                    FontSize = new OnIdiom<double> { Phone = 12, Tablet = 14, Desktop = 14 },
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    HorizontalOptions = new OnIdiom<LayoutOptions>
                    {
                        Phone = LayoutOptions.StartAndExpand,
                        Tablet = LayoutOptions.EndAndExpand,
                        Desktop = LayoutOptions.EndAndExpand
                    }
                };
                // "{0:C2}" formats the price as currency with two decimals using the current
                // culture, e.g. 4 becomes "$4.00" under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                priceLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: (IValueConverter)FindResource("InvertBoolConverter")));
                quantityStack.Children.Add(priceLabel);
                grid.Children.Add(quantityStack);

                // This label is not placed inside either stack, so the total shows whatever the
                // value of Discount.
                var totalLabel = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    LineBreakMode = LineBreakMode.CharacterWrap,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    FontSize = new OnIdiom<double> { Phone = 16, Tablet = 20, Desktop = 20 }
                };
                totalLabel.SetBinding(Label.TextProperty, new Binding("TotalProductAmount", stringFormat: "{0:C2}"));
                // The total sits in the last column across rows 0 and 1, taking 40% of the width
                // on a phone and 15% on larger idioms.
                Grid.SetRowSpan(totalLabel, 2);
                Grid.SetColumn(totalLabel, 2);
                totalLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);

                // When Discount matches "True", the total turns red, overriding the theme colour
                // set above.
                var discountTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Discount"),
                    Value = "True"
                };
                discountTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Red });
                totalLabel.Triggers.Add(discountTrigger);

                // When Discount matches "False", this trigger sets the colour back to the theme
                // colour. A plain Color value would fix one shade, so the setter gets an app-theme
                // binding instead.
                var noDiscountTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("Discount"),
                    Value = "False"
                };
                // The setter is created before its value because CreateAppThemeBinding needs the
                // setter and its property as the binding's target.
                var themeColorSetter = new Setter { Property = Label.TextColorProperty };
                themeColorSetter.Value = CreateAppThemeBinding(themeColorSetter, Color.Black, Color.White);
                noDiscountTrigger.Setters.Add(themeColorSetter);
                totalLabel.Triggers.Add(noDiscountTrigger);
                grid.Children.Add(totalLabel);

                // A line one unit high in the last row, spanning all three columns, divides one
                // item from the next.
                var separator = new BoxView { HeightRequest = 1 };
                Grid.SetRow(separator, 2);
                Grid.SetColumnSpan(separator, 3);
                separator.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromHex("#CCCCCC"), Color.Gray);
                grid.Children.Add(separator);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Returns the resource for key from the first element in parentValues that defines it,
            /// in the order they are enumerated, and otherwise from the application resources.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Entries in parentValues that are not VisualElements are skipped.
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                // Indexing the application dictionary directly, with no TryGetValue, means a key
                // found nowhere is not returned as null.
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Produces the same binding that an AppThemeBinding markup extension would give for a
            /// setter, choosing light or dark by the current app theme.
            /// </summary>
            private static BindingBase CreateAppThemeBinding(Setter setter, Color light, Color dark)
            {
                var serviceProvider = new XamlServiceProvider();
                // The extension reads its target object and property from IProvideValueTarget, so
                // the setter and its property are supplied here; the root object is null.
                serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { setter }, setter.Property, null));
                var extension = new AppThemeBindingExtension { Light = light, Dark = dark };
                // The typed ProvideValue is called so the result comes back as a BindingBase that
                // the setter can hold as its value.
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(serviceProvider);
            }
        }
    }
}
