/*
 * Code-behind for the automobile check-in page, building in code the row template for job card
 * items. Each row shows a description, a tappable price, a tax-inclusive total, and decrease,
 * quantity and increase controls, plus a delete icon. Tapping any of these runs a command on the
 * page view model, with the row's item as the parameter. Finishing an entry on a service item
 * starts a service-package lookup by the item's description. Font sizes come from resources,
 * checking the page first and then the application.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AutomobileCheckInPageTab : ContentPage
    {
        public AutomobileCheckInPageTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender's binding context must be a JobCardItemViewModel, so the cast fails for any
        /// other entry. Only service items trigger the lookup, and the item's description is the
        /// lookup text.
        /// </summary>
        private async void CheckListItemItemEntryOnCompleted(object sender, EventArgs e)
        {
            var customEntry = (CustomEntry) sender;
            var currentItem = (JobCardItemViewModel) customEntry.BindingContext;

            if (!currentItem.IsServiceItem) return;

            // The page's binding context must be the AutomobileCheckInPageViewModel, because the
            // lookup command lives there and not on the item.
            var vm = (AutomobileCheckInPageViewModel) BindingContext;

            await vm.CommandLookupServicePackage.ExecuteAsync(currentItem.Description);
        }

        private DataTemplate CreateJobCardItemTemplate()
        {
            // The factory lambda runs once for each rendered row, so every row gets its own set of
            // views rather than sharing controls.
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    Padding = new Thickness(15, 0)
                };
                // The outer row has an auto-width column for the delete icon and a star column
                // that takes the remaining width for the details.
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                itemGrid.ColumnDefinitions.Add(new ColumnDefinition());

                var deleteImage = CreateIconImage("\uF128", Color.Red, "CommandDeleteServiceItem");
                deleteImage.Margin = new Thickness(5, 0, 0, 0);
                deleteImage.HorizontalOptions = LayoutOptions.Center;
                deleteImage.VerticalOptions = LayoutOptions.Center;
                itemGrid.Children.Add(deleteImage);

                var detailsGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(10, 5)
                };
                Grid.SetColumn(detailsGrid, 1);
                // Details columns, from left to right: the name block (star, so it shrinks and
                // wraps first), then four auto columns for the total, decrease icon, quantity and
                // increase icon.
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // The name block has two rows, with the description above the price.
                var nameGrid = new Grid { RowSpacing = 0 };
                Grid.SetColumn(nameGrid, 0);
                nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var descriptionLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(0, 0, 0, 0),
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold
                };
                descriptionLabel.SetBinding(Label.TextProperty, "Description");
                nameGrid.Children.Add(descriptionLabel);

                var priceLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(10, 0, 0, 0),
                    FontSize = GetFontSizeResource("FontSize11")
                };
                Grid.SetRow(priceLabel, 1);
                // C2 formats as currency with two decimals in the current culture; in an en-US
                // culture a Price of 12.5 shows as "$12.50".
                priceLabel.SetBinding(Label.TextProperty, new Binding("Price", stringFormat: "{0:C2}"));
                priceLabel.GestureRecognizers.Add(CreateItemTap("CommandEditPrice"));
                nameGrid.Children.Add(priceLabel);

                detailsGrid.Children.Add(nameGrid);

                var totalLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 20, 0),
                    LineBreakMode = LineBreakMode.WordWrap,
                    Padding = new Thickness(10, 0, 0, 0),
                    FontSize = GetFontSizeResource("FontSize13")
                };
                Grid.SetColumn(totalLabel, 1);
                // The total is display-only and has no tap recognizer, unlike the price and
                // quantity.
                totalLabel.SetBinding(Label.TextProperty, new Binding("TotalPriceIncludingTax", stringFormat: "{0:C2}"));
                detailsGrid.Children.Add(totalLabel);

                var decreaseImage = CreateIconImage("\uF207", Color.Red, "CommandDecreaseQuantity");
                Grid.SetColumn(decreaseImage, 2);
                decreaseImage.Margin = new Thickness(0, 0, 5, 0);
                decreaseImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                decreaseImage.VerticalOptions = LayoutOptions.FillAndExpand;
                detailsGrid.Children.Add(decreaseImage);

                var quantityLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Padding = new Thickness(10, 0, 0, 0),
                    WidthRequest = 65,
                    FontSize = GetFontSizeResource("FontSize15"),
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(quantityLabel, 3);
                quantityLabel.SetBinding(Label.TextProperty, "TotalQuantity");
                quantityLabel.GestureRecognizers.Add(CreateItemTap("CommandEditQuantity"));
                detailsGrid.Children.Add(quantityLabel);

                var increaseImage = CreateIconImage("\uF216", Color.Green, "CommandIncreaseQuantity");
                Grid.SetColumn(increaseImage, 4);
                increaseImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                increaseImage.VerticalOptions = LayoutOptions.FillAndExpand;
                detailsGrid.Children.Add(increaseImage);

                itemGrid.Children.Add(detailsGrid);

                return itemGrid;
            });
        }

        /// <summary>
        /// Wraps a font glyph in an Image of fixed 18-unit width and attaches a tap that runs the
        /// named page command for the row's item.
        /// </summary>
        private static Image CreateIconImage(string glyph, Color color, string commandName)
        {
            var iconSource = new FontImageSource
            {
                Glyph = glyph,
                Color = color
            };
            // The font family is resolved by resource key rather than fixed, so the glyph renders
            // only if that key is defined in the resource hierarchy.
            iconSource.SetDynamicResource(FontImageSource.FontFamilyProperty, "IconizeShapesFontFamily");

            var image = new Image
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = 18,
                Source = iconSource
            };
            image.GestureRecognizers.Add(CreateItemTap(commandName));
            return image;
        }

        private static TapGestureRecognizer CreateItemTap(string commandName)
        {
            // The command source walks up to the nearest ancestor whose binding context is an
            // AutomobileCheckInPageViewModel. This lets a row inside the list reach page-level
            // commands.
            var pageViewModelSource = new RelativeBindingSource(
                RelativeBindingSourceMode.FindAncestorBindingContext,
                typeof(AutomobileCheckInPageViewModel));

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandName, source: pageViewModelSource));
            // "." binds the parameter to the row's own binding context, so each command receives
            // the job card item that was tapped.
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            return tap;
        }

        /// <summary>
        /// The page's own resources take priority over application-wide resources for the same key.
        /// The stored value must be a double for the cast to work.
        /// </summary>
        private double GetFontSizeResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (double) value;

            // If neither dictionary has the key, the application indexer lookup fails here instead
            // of returning a default size.
            return (double) Application.Current.Resources[key];
        }
    }
}
