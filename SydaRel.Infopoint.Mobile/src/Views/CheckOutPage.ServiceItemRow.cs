/*
 * Builds in code the row template for service items on the check-out page: a five-column grid with
 * a delete icon, quantity, wrapped description, price and a total. Item values bind to the row's
 * own binding context, while the commands and the IsUsBusiness flag come from the nearest ancestor
 * whose binding context is a CheckOutPageViewModel. Tapping the row runs the select command and
 * tapping the icon runs the delete command, each with the row's item as parameter. Column 4 holds
 * two total labels: one binds its visibility to IsUsBusiness directly, the other through a
 * converter resource.
 */
using DevExpress.XamarinForms.Scheduler;
using DevExpress.XamarinForms.Scheduler.Internal;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Services.Dialogs;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views {
    public partial class CheckOutPage : ContentPage {

        private ViewCell LoadServiceItemTemplate()
        {
            // One relative source is shared by every binding that needs page-level members.
            // Without it, paths such as CommandSelectServiceItem would resolve against the row's
            // item instead of the view model.
            var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CheckOutPageViewModel));

            // Columns: 0 is the icon (auto), 1 the quantity (fixed 30), 2 the description (star
            // width, takes whatever remains), 3 the price (auto) and 4 the total (fixed 80).
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80) });

            var selectGesture = new TapGestureRecognizer();
            selectGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSelectServiceItem", source: viewModelSource));
            // The "." path passes the whole item bound to this row, so the command can tell which
            // service item was tapped.
            selectGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(selectGesture);

            var deleteIcon = new FontImageSource();
            deleteIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");
            deleteIcon.Size = 14;
            deleteIcon.Glyph = "\uF128";
            deleteIcon.Color = Color.Red;

            // No column is set on the image, so it stays in the default column 0.
            var deleteImage = new Image
            {
                Margin = new Thickness(5, 0, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            var deleteGesture = new TapGestureRecognizer();
            deleteGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandDeleteServiceItem", source: viewModelSource));
            // As with row selection, the command parameter is the row's item itself.
            deleteGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            deleteImage.GestureRecognizers.Add(deleteGesture);
            deleteImage.Source = deleteIcon;
            grid.Children.Add(deleteImage);

            var quantityLabel = new Label();
            Grid.SetColumn(quantityLabel, 1);
            // The cast requires the resource to be a double; any other value type throws
            // InvalidCastException while the template is built.
            quantityLabel.FontSize = (double)FindResource("FontSize12");
            quantityLabel.SetBinding(Label.TextProperty, "Quantity");
            quantityLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            quantityLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(quantityLabel);

            var descriptionLabel = new Label { Padding = new Thickness(10, 0, 0, 0) };
            Grid.SetColumn(descriptionLabel, 2);
            descriptionLabel.FontSize = (double)FindResource("FontSize13");
            descriptionLabel.LineBreakMode = LineBreakMode.WordWrap;
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.Black, Color.White);
            descriptionLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(descriptionLabel);

            var priceLabel = new Label { Margin = new Thickness(0, 0, 5, 0) };
            Grid.SetColumn(priceLabel, 3);
            priceLabel.FontSize = (double)FindResource("FontSize12");
            priceLabel.HorizontalTextAlignment = TextAlignment.End;
            // "{0:C2}" formats as currency with two decimals in the current culture, so 12.5
            // appears as 12.50 with that culture's currency symbol.
            priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
            priceLabel.TextColor = Color.RoyalBlue;
            priceLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(priceLabel);

            var totalIncludingTaxLabel = new Label { Margin = new Thickness(0, 0, 5, 0) };
            Grid.SetColumn(totalIncludingTaxLabel, 4);
            // Visibility takes IsUsBusiness from the page view model through the
            // NegateBoolConverter resource, while totalLabel below binds the same flag without a
            // converter.
            totalIncludingTaxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUsBusiness", converter: (IValueConverter)FindResource("NegateBoolConverter"), source: viewModelSource));
            totalIncludingTaxLabel.FontSize = (double)FindResource("FontSize12");
            totalIncludingTaxLabel.HorizontalTextAlignment = TextAlignment.End;
            totalIncludingTaxLabel.SetBinding(Label.TextProperty, new Binding("TotalPriceIncludingTax", stringFormat: "{0:C2}"));
            totalIncludingTaxLabel.TextColor = Color.RoyalBlue;
            totalIncludingTaxLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(totalIncludingTaxLabel);

            // This label shares column 4 with the label above and shows TotalPrice instead of
            // TotalPriceIncludingTax.
            var totalLabel = new Label { Margin = new Thickness(0, 0, 5, 0) };
            Grid.SetColumn(totalLabel, 4);
            totalLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUsBusiness", source: viewModelSource));
            totalLabel.FontSize = (double)FindResource("FontSize12");
            totalLabel.HorizontalTextAlignment = TextAlignment.End;
            totalLabel.SetBinding(Label.TextProperty, new Binding("TotalPrice", stringFormat: "{0:C2}"));
            totalLabel.TextColor = Color.RoyalBlue;
            totalLabel.VerticalTextAlignment = TextAlignment.Center;
            grid.Children.Add(totalLabel);

            // Each call creates a new grid, new labels and new recognizers, so no controls are
            // shared between the cells built from this template.
            return new ViewCell { View = grid };
        }
    }
}
