/*
 * Builds the row template for a product list on the tablet reservation page. Each row is a one-row
 * grid whose controls bind by property name to the row's product view model: a selection check
 * box, the short description, time and price labels, and a details button. The controls come out
 * of the same template factory, so the page only supplies the items.
 */
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Admin;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Reservations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class ReservationPageTablet : ContentPage
    {
        /// <summary>
        /// Static because it uses no page state; the lambda runs again for every cell the list
        /// creates, so no row shares controls with another.
        /// </summary>
        private static DataTemplate CreateProductTemplate()
        {
            return new DataTemplate(() =>
            {
                // Only the Star column stretches, so the description takes whatever width the
                // fixed-size columns leave.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };

                var selectedBox = new CheckBox();
                selectedBox.SetBinding(CheckBox.IsCheckedProperty, nameof(ProductViewModel.Selected));

                var shortDescLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
                shortDescLabel.SetBinding(Label.TextProperty, nameof(ProductViewModel.ShortDesc));

                var serviceTimeLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
                serviceTimeLabel.SetBinding(Label.TextProperty, nameof(ProductViewModel.ServiceTime));

                var serviceTimeDetailLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
                serviceTimeDetailLabel.SetBinding(Label.TextProperty, nameof(ProductViewModel.ServiceTime));

                var priceLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
                priceLabel.SetBinding(Label.TextProperty, nameof(ProductViewModel.Price));

                var detailsButton = new Button { Text = "Details" };
                detailsButton.SetBinding(Button.CommandProperty, nameof(ProductViewModel.CommandDetails));
                // A path of "." passes the row's own binding context, which is the product item
                // itself, to the details command.
                detailsButton.SetBinding(Button.CommandParameterProperty, ".");

                // The column indices 0 to 5 match the six column definitions in order, and every
                // control sits in row 0.
                grid.Children.Add(selectedBox, 0, 0);
                grid.Children.Add(shortDescLabel, 1, 0);
                grid.Children.Add(serviceTimeLabel, 2, 0);
                grid.Children.Add(serviceTimeDetailLabel, 3, 0);
                grid.Children.Add(priceLabel, 4, 0);
                grid.Children.Add(detailsButton, 5, 0);

                // Wrapping the grid in a ViewCell lets a list view host the grid as a cell.
                return new ViewCell { View = grid };
            });
        }
    }
}
