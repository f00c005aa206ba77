/*
 * Builds the row template for service items: each row is a ViewCell holding a four-column grid
 * bound to a ServiceItemViewModel's quantity, description, price and total price. The description
 * column stacks the main text with a detail line whose visibility comes from the nested converter,
 * so rows without detail show one line.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SidecarPageTablet : ContentPage
    {
        private static DataTemplate CreateServiceItemTemplate()
        {
            // The factory lambda runs for each cell created, so every row gets its own controls;
            // bindings resolve against the BindingContext the list sets on each cell.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Only the description column is star-sized, so it takes the leftover width while
                // the other three columns fit their content.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var quantityLabel = new Label();
                quantityLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.Quantity));
                grid.Children.Add(quantityLabel, 0, 0);

                var descriptionStack = new StackLayout();
                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.Description));
                descriptionStack.Children.Add(descriptionLabel);

                var detailLabel = new Label();
                detailLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.DescriptionDetail));
                // Hides the detail label when its text is null or empty, so it takes no space in
                // the stack.
                detailLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.DescriptionDetail),
                    converter: new NotEmptyConverter());
                descriptionStack.Children.Add(detailLabel);

                var discountLabel = new Label();
                discountLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.Discount));
                descriptionStack.Children.Add(discountLabel);
                grid.Children.Add(descriptionStack, 1, 0);

                var priceLabel = new Label();
                priceLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.Price));
                grid.Children.Add(priceLabel, 2, 0);

                var totalPriceLabel = new Label();
                totalPriceLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.TotalPrice));
                grid.Children.Add(totalPriceLabel, 3, 0);

                return new ViewCell { View = grid };
            });
        }

        private sealed class NotEmptyConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Any non-string value, null included, yields false because the as-cast gives
                // null.
                return !string.IsNullOrEmpty(value as string);
            }

            /// <summary>
            /// Passes the value back unchanged; the IsVisible binding is one-way by default, so
            /// this template doesn't use it.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
        }
    }
}
