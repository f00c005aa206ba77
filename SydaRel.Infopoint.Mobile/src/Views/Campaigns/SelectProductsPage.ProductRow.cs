/*
 * Builds, in code, the row template for the page's product list, creating one cell per item. Each
 * cell shows a selection glyph in a fixed 30-unit column. Beside it sit the item's description and
 * value, the product price, and a details glyph. Tapping the row passes the item to the page view
 * model's select command, which the binding finds by walking up to the ancestor binding context.
 * The details glyph has its own tap handler, and FindResource supplies fonts by checking the
 * page's resources before the application's.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Campaigns;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Views.Controls;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Prism.Events;
using DevExpress.XamarinForms.Scheduler;
using DevExpress.XamarinForms.Scheduler.Internal;
using Xamarin.CommunityToolkit.UI.Views.Options;
using ZXing.Net.Mobile.Forms;
using Color = Xamarin.Forms.Color;

namespace SydaRel.Infopoint.Mobile.Views.Campaigns
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProductsPage : ContentPage
    {
        private DataTemplate CreateProductTemplate()
        {
            // The factory runs for each cell the list creates, so every cell gets its own
            // controls, bindings and resource lookups.
            return new DataTemplate(() =>
            {
                // FindAncestorBindingContext walks up the visual tree to the first binding context
                // of type SelectProductsPageViewModel, letting row bindings reach page-level
                // members instead of the row item.
                var pageSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(SelectProductsPageViewModel));

                var rootGrid = new Grid
                {
                    Padding = new Thickness(10d, 2d),
                    RowSpacing = 0d,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };

                var selectTap = new TapGestureRecognizer();
                selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandSelected", source: pageSource));
                // The "." path passes the row's own item as the command parameter.
                selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                rootGrid.GestureRecognizers.Add(selectTap);

                rootGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30d) });
                rootGrid.ColumnDefinitions.Add(new ColumnDefinition());

                // This font family is looked up once when the cell is built, so later changes to
                // the resource do not reach it, unlike the details glyph below.
                var selectedLabel = new Label
                {
                    FontFamily = (string)FindResource("IconizeShapesFontFamily"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Text = "\uF120",
                    TextColor = Color.LimeGreen,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The glyph shows only while the item's Selected is true, and it sits in column 0
                // by default.
                selectedLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Selected"));
                rootGrid.Children.Add(selectedLabel);

                // The text column is star-sized and the price and details columns are auto-sized,
                // so the text takes the remaining width and wraps inside it.
                var contentGrid = new Grid { ColumnSpacing = 0d };
                Grid.SetColumn(contentGrid, 1);
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition());
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var textGrid = new Grid
                {
                    RowSpacing = 0d,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Row 0 holds the description and takes the spare height, while row 1 holds the
                // value and sizes to its content.
                textGrid.RowDefinitions.Add(new RowDefinition());
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // The (double) unboxing cast requires the resource to be stored as a double; any
                // other numeric type throws InvalidCastException.
                var descriptionLabel = new Label
                {
                    Padding = new Thickness(5d, 0d),
                    FontSize = (double)FindResource("FontSize15"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    VerticalTextAlignment = TextAlignment.Center
                };
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                // The text is black under the light app theme and white under the dark one.
                descriptionLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                textGrid.Children.Add(descriptionLabel);

                var valueLabel = new Label
                {
                    Padding = new Thickness(5d, 0d),
                    FontSize = (double)FindResource("FontSize10"),
                    LineBreakMode = LineBreakMode.WordWrap,
                    TextColor = Color.Gray,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(valueLabel, 1);
                valueLabel.SetBinding(Label.TextProperty, new Binding("Value"));
                textGrid.Children.Add(valueLabel);

                contentGrid.Children.Add(textGrid);

                var priceLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = (double)FindResource("FontSize12"),
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetColumn(priceLabel, 1);
                // C2 formats the price as currency with two decimals in the current culture; for
                // example, 12.5 shows as "$12.50" under en-US.
                priceLabel.SetBinding(Label.TextProperty, new Binding("Product.Price", stringFormat: "{0:C2}"));
                priceLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));
                contentGrid.Children.Add(priceLabel);

                var detailsLabel = new Label
                {
                    Padding = new Thickness(15d, 0d, 10d, 0d),
                    HorizontalOptions = LayoutOptions.End,
                    Text = "\uF125",
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(detailsLabel, 2);
                // A dynamic resource follows later replacements of this key, unlike the
                // FindResource lookups.
                detailsLabel.SetDynamicResource(Label.FontFamilyProperty, "IconizeShapesFontFamily");
                // Visibility comes from the page-level ProductSelected, so this glyph shows or
                // hides on every row at once.
                detailsLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("ProductSelected", source: pageSource));
                detailsLabel.SetAppThemeColor(Label.TextColorProperty, Color.FromHex("#000000"), Color.FromHex("#FFFFFF"));

                var detailsTap = new TapGestureRecognizer();
                // With no source given, this path resolves against the row item, not the page view
                // model.
                detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("CommandDetails"));
                detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                detailsLabel.GestureRecognizers.Add(detailsTap);
                contentGrid.Children.Add(detailsLabel);

                rootGrid.Children.Add(contentGrid);

                return new ViewCell { View = rootGrid };
            });
        }

        /// <summary>
        /// The page's own dictionary wins over the application's when both define the key.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // A key missing here as well is not caught in this method.
            return Application.Current.Resources[key];
        }
    }
}
