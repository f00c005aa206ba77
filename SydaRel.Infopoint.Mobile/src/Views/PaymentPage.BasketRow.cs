/*
 * Builds, in code, the visual tree for one basket row of the payment popup and returns it as the
 * row's content. LoadDataTemplate lays out a five-column grid holding a staff icon, the quantity,
 * the description block, the unit price and the total with the tax note. Each control binds to the
 * row item, but both tap commands are resolved from the enclosing PaymentPageViewModel. Font sizes
 * and converters come from LookupStaticResource, which searches parentValues before the
 * application resources. Theme-dependent trigger colors are produced by CreateThemeSetterValue.
 */
using System.Reflection;
using SydaRel.Infopoint.Mobile.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentPage : PopupPage
    {
        private sealed partial class BasketRowTemplate
        {
            /// <summary>
            /// Returns the root Grid as an object. Every binding without an explicit source
            /// resolves against whatever BindingContext the hosting list gives the row.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();

                // Tapping anywhere on the row runs CommandItemDiscount. FindAncestorBindingContext
                // walks up to the nearest ancestor whose BindingContext is a PaymentPageViewModel,
                // while the "." parameter passes the row item itself.
                var discountTap = new TapGestureRecognizer();
                discountTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandItemDiscount", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PaymentPageViewModel))));
                discountTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(discountTap);

                // Columns hold the staff icon, the quantity, the description, the price and the
                // total, in that order. The third, star-sized column takes whatever width the auto
                // and fixed columns leave. On a 360-wide row with a 20-wide icon and a 60-wide
                // price, the description gets 360 − 20 − 30 − 60 − 80 = 170.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

                // Has no Grid.SetColumn call, so it stays in the default column 0. Its
                // WidthRequest of 20 therefore sets the auto width of that column.
                var staffIconLayout = new StackLayout
                {
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 20
                };
                var staffIcon = new Image
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                staffIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowServiceStaffIcon"));
                // This recognizer sits on the icon, inside the grid that carries the discount tap.
                // It runs CommandOpenServiceStaffs with the row item as parameter.
                var staffTap = new TapGestureRecognizer();
                staffTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandOpenServiceStaffs", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PaymentPageViewModel))));
                staffTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                staffIcon.GestureRecognizers.Add(staffTap);
                var staffIconSource = new FontImageSource { Size = 18 };
                // The font family is a dynamic resource, so a later change to FAShapesFontFamily
                // updates the icon. The glyph's color follows the row's ServiceStaffIconColor.
                staffIconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "FAShapesFontFamily");
                staffIconSource.Glyph = "\uf007";
                staffIconSource.SetBinding(FontImageSource.ColorProperty, new Binding("ServiceStaffIconColor"));
                staffIcon.Source = staffIconSource;
                staffIconLayout.Children.Add(staffIcon);
                grid.Children.Add(staffIconLayout);

                var quantityLabel = new Label();
                Grid.SetColumn(quantityLabel, 1);
                // LookupStaticResource returns object, so this unboxing cast throws if the
                // resource is missing a double value. The same applies to every FontSize lookup
                // below.
                quantityLabel.FontSize = (double)LookupStaticResource("FontSize14");
                quantityLabel.HorizontalTextAlignment = TextAlignment.End;
                quantityLabel.SetBinding(Label.TextProperty, new Binding("Quantity"));
                // The first color applies in the light theme and the second in the dark theme.
                quantityLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                quantityLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(quantityLabel);

                // The left padding of 10 separates the description text from the quantity column.
                var descriptionLayout = new StackLayout
                {
                    Padding = new Thickness(10, 0, 0, 0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(descriptionLayout, 2);

                var descriptionLabel = new Label();
                descriptionLabel.FontSize = (double)LookupStaticResource("FontSize14");
                descriptionLabel.HorizontalTextAlignment = TextAlignment.Start;
                descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
                descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
                descriptionLayout.Children.Add(descriptionLabel);

                var descriptionDetailLabel = new Label();
                descriptionDetailLabel.FontSize = (double)LookupStaticResource("FontSize12");
                descriptionDetailLabel.HorizontalTextAlignment = TextAlignment.Start;
                // Visibility is computed from the DescriptionDetail text through
                // TextLengthConverter with parameter "True". The text itself is bound separately
                // below.
                descriptionDetailLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("DescriptionDetail", converter: (IValueConverter)LookupStaticResource("TextLengthConverter"), converterParameter: "True"));
                descriptionDetailLabel.LineBreakMode = LineBreakMode.WordWrap;
                descriptionDetailLabel.SetBinding(Label.TextProperty, new Binding("DescriptionDetail"));
                descriptionDetailLabel.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.DimGray);
                descriptionDetailLabel.VerticalTextAlignment = TextAlignment.Center;
                descriptionLayout.Children.Add(descriptionDetailLabel);

                var staffNameLabel = new Label();
                staffNameLabel.FontSize = (double)LookupStaticResource("FontSize9");
                staffNameLabel.HorizontalTextAlignment = TextAlignment.Start;
                // Uses the same converter pattern as the detail line, so the staff name line's
                // visibility follows SelectedServiceStaffName.
                staffNameLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedServiceStaffName", converter: (IValueConverter)LookupStaticResource("TextLengthConverter"), converterParameter: "True"));
                staffNameLabel.LineBreakMode = LineBreakMode.WordWrap;
                staffNameLabel.SetBinding(Label.TextProperty, new Binding("SelectedServiceStaffName"));
                staffNameLabel.SetAppThemeColor(Label.TextColorProperty, Color.Gray, Color.DimGray);
                staffNameLabel.VerticalTextAlignment = TextAlignment.Center;
                descriptionLayout.Children.Add(staffNameLabel);
                grid.Children.Add(descriptionLayout);

                var priceLabel = new Label();
                Grid.SetColumn(priceLabel, 3);
                priceLabel.FontSize = (double)LookupStaticResource("FontSize14");
                priceLabel.HorizontalTextAlignment = TextAlignment.End;
                // Visibility is driven by the row's Discount value passed through
                // NegateBoolConverter.
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Discount", converter: (IValueConverter)LookupStaticResource("NegateBoolConverter")));
                // C2 formats as currency with two decimals in the current culture. For example,
                // 12.5 under en-US shows "$12.50".
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                priceLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.DimGray);
                priceLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(priceLabel);

                // The right margin of 5 keeps the right-aligned total off the row's edge inside
                // the fixed 80-wide column.
                var totalLayout = new StackLayout
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(totalLayout, 4);

                var totalLabel = new Label();
                totalLabel.FontSize = (double)LookupStaticResource("FontSize14");
                totalLabel.HorizontalTextAlignment = TextAlignment.End;
                totalLabel.SetBinding(Label.TextProperty, new Binding("TotalProductAmount", stringFormat: "{0:C2}"));
                totalLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.DimGray);
                totalLabel.VerticalTextAlignment = TextAlignment.Center;

                // Each DataTrigger sets TextColor while Discount matches its Value. The setter's
                // value is a theme binding rather than a plain color.
                var discountedTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Discount"), Value = "True" };
                var discountedSetter = new Setter { Property = Label.TextColorProperty };
                // The setter must already exist when CreateThemeSetterValue runs, because the
                // setter is the target the markup extension receives.
                discountedSetter.Value = CreateThemeSetterValue(discountedSetter, Color.Black, Color.DimGray);
                discountedTrigger.Setters.Add(discountedSetter);
                totalLabel.Triggers.Add(discountedTrigger);

                var notDiscountedTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("Discount"), Value = "False" };
                var notDiscountedSetter = new Setter { Property = Label.TextColorProperty };
                notDiscountedSetter.Value = CreateThemeSetterValue(notDiscountedSetter, Color.Black, Color.DimGray);
                notDiscountedTrigger.Setters.Add(notDiscountedSetter);
                totalLabel.Triggers.Add(notDiscountedTrigger);
                totalLayout.Children.Add(totalLabel);

                var taxLabel = new Label();
                taxLabel.FontSize = (double)LookupStaticResource("FontSize9");
                taxLabel.HorizontalTextAlignment = TextAlignment.End;
                taxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("TaxPercentDesc", converter: (IValueConverter)LookupStaticResource("TextLengthConverter"), converterParameter: "True"));
                taxLabel.SetBinding(Label.TextProperty, new Binding("TaxPercentDesc"));
                // A fixed color, not theme-dependent like the other labels.
                taxLabel.TextColor = Color.Gray;
                totalLayout.Children.Add(taxLabel);
                grid.Children.Add(totalLayout);

                return grid;
            }

            /// <summary>
            /// Searches parentValues in order and returns the first VisualElement resource under
            /// the key. Entries that aren't VisualElements are skipped. If none matches, the
            /// application-wide dictionary's indexer is the last resort, with no further fallback.
            /// </summary>
            private object LookupStaticResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }
                return Application.Current.Resources[key];
            }

            /// <summary>
            /// Feeds AppThemeBindingExtension a service provider whose IProvideValueTarget names
            /// the setter and its Value property. ProvideValue then yields a BindingBase that
            /// selects the light or dark color, which the caller assigns back to setter.Value.
            /// </summary>
            private static BindingBase CreateThemeSetterValue(Setter setter, Color light, Color dark)
            {
                var serviceProvider = new XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), new SimpleValueTargetProvider(new object[] { setter }, typeof(Setter).GetRuntimeProperty("Value"), (INameScope)null));
                var themeBinding = new AppThemeBindingExtension { Light = light, Dark = dark };
                return ((IMarkupExtension<BindingBase>)themeBinding).ProvideValue(serviceProvider);
            }
        }
    }
}
