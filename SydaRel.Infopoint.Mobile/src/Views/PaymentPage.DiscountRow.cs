/*
 * Builds the row template for the payment popup's discount list. Each row is a four-column grid
 * holding a tappable remove icon, the discount value, the discount type and the currency-formatted
 * total, all bound to the row's item. Font sizes come from a resource lookup that checks the
 * page's resources before the application's.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The page dictionary is searched first, so a page-level key hides an application-level
        /// key of the same name; null comes back when neither has it.
        /// </summary>
        private object LookupStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// The factory lambda runs for each realized item, so every row gets its own controls,
        /// gesture recognizer and resource lookups.
        /// </summary>
        private DataTemplate CreateDiscountTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Columns are an auto-sized icon, a fixed 50 for the value, a star column for the
                // type and a fixed 100 for the total; on a 400-wide row with a 30-wide icon, the
                // type gets about 220, less column spacing.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });

                var removeImage = new Image
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var removeTap = new TapGestureRecognizer();
                // The row's BindingContext is the discount item, so the command is taken from the
                // nearest ancestor whose BindingContext is a PaymentPageViewModel.
                removeTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("CommandRemoveComp",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(PaymentPageViewModel))));
                // Binding "." passes the row's own item as the parameter, telling the command
                // which discount to remove.
                removeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                removeImage.GestureRecognizers.Add(removeTap);

                var removeIcon = new FontImageSource
                {
                    Glyph = "\uF128",
                    Color = Color.Red
                };
                // A dynamic resource is used, so the icon font follows later changes to that
                // resource key.
                removeIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
                removeImage.Source = removeIcon;
                grid.Children.Add(removeImage);

                var valueLabel = new Label();
                Grid.SetColumn(valueLabel, 1);
                // The unboxing cast needs "FontSize12" to resolve to a double; a missing key gives
                // null here.
                valueLabel.FontSize = (double)LookupStaticResource("FontSize12");
                valueLabel.HorizontalTextAlignment = TextAlignment.End;
                valueLabel.SetBinding(Label.TextProperty, new Binding("DiscountValue"));
                valueLabel.TextColor = Color.RoyalBlue;
                valueLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(valueLabel);

                var typeLabel = new Label();
                Grid.SetColumn(typeLabel, 2);
                typeLabel.Padding = new Thickness(10, 0, 0, 0);
                typeLabel.FontSize = (double)LookupStaticResource("FontSize13");
                typeLabel.HorizontalTextAlignment = TextAlignment.Start;
                typeLabel.LineBreakMode = LineBreakMode.WordWrap;
                typeLabel.SetBinding(Label.TextProperty, new Binding("DiscountType"));
                // Black in the light theme and white in the dark theme, while the value and total
                // stay RoyalBlue in both.
                typeLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                typeLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(typeLabel);

                var totalLabel = new Label();
                Grid.SetColumn(totalLabel, 3);
                totalLabel.Margin = new Thickness(0, 0, 5, 0);
                totalLabel.FontSize = (double)LookupStaticResource("FontSize12");
                totalLabel.HorizontalTextAlignment = TextAlignment.End;
                // "{0:C2}" formats as currency with two decimals in the current culture, so 12.5
                // shows as "$12.50" under en-US.
                totalLabel.SetBinding(Label.TextProperty, new Binding("DiscountTotal", stringFormat: "{0:C2}"));
                totalLabel.TextColor = Color.RoyalBlue;
                totalLabel.VerticalTextAlignment = TextAlignment.Center;
                grid.Children.Add(totalLabel);

                return grid;
            });
        }
    }
}
