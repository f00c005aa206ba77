/*
 * Builds the row template for the payment page's list of service items, where each row is a
 * ViewCell holding a one-row, five-column grid whose labels bind to properties of a
 * ServiceItemViewModel. Some labels show bound values, while the optional lines are hidden
 * whenever their text is null or empty.
 */
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Helpers;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using SydaRel.Infopoint.Mobile.ViewModels;
using System.ComponentModel;
using SydaRel.Infopoint.Mobile.Converters;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentPage
    {
        // Row template for the service items shown on the payment page.
        private DataTemplate CreateServiceItemTemplate()
        {
            // The factory lambda runs for each cell created, so every row gets its own labels and
            // converter, and the bindings resolve against that cell's item.
            return new DataTemplate(() =>
            {
                // One converter is shared by this row's three optional text lines and turns a null
                // or empty string into false.
                var notEmptyConverter = new IsNotNullOrEmptyConverter();

                // A fixed bullet glyph whose colour and visibility come from the item.
                var staffIconLabel = new Xamarin.Forms.Label { Text = "\u25CF" };
                staffIconLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.ShowServiceStaffIcon));
                staffIconLabel.SetBinding(Xamarin.Forms.Label.TextColorProperty, nameof(ServiceItemViewModel.ServiceStaffIconColor));

                var quantityLabel = new Xamarin.Forms.Label();
                quantityLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(ServiceItemViewModel.Quantity));

                var descriptionLabel = new Xamarin.Forms.Label();
                descriptionLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(ServiceItemViewModel.Description));

                var detailLabel = new Xamarin.Forms.Label();
                detailLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(ServiceItemViewModel.DescriptionDetail));
                // Visibility follows the same text, so an empty detail leaves no blank line in the
                // stack.
                detailLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.DescriptionDetail), converter: notEmptyConverter);

                var staffNameLabel = new Xamarin.Forms.Label();
                staffNameLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(ServiceItemViewModel.SelectedServiceStaffName));
                staffNameLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.SelectedServiceStaffName), converter: notEmptyConverter);

                var discountLabel = new Xamarin.Forms.Label { Text = "%" };
                // Bound without a converter, so the item's Discount value alone decides whether
                // the marker shows.
                discountLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.Discount));

                var priceLabel = new Xamarin.Forms.Label();
                // "{0:N2}" uses group separators and two decimals in the current culture, so
                // 1234.5 shows as "1,234.50" under en-US.
                priceLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(ServiceItemViewModel.Price), stringFormat: "{0:N2}");

                var totalLabel = new Xamarin.Forms.Label();
                totalLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(ServiceItemViewModel.TotalProductAmount), stringFormat: "{0:N2}");

                var taxLabel = new Xamarin.Forms.Label();
                taxLabel.SetBinding(Xamarin.Forms.Label.TextProperty, nameof(ServiceItemViewModel.TaxPercentDesc));
                taxLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.TaxPercentDesc), converter: notEmptyConverter);

                // Zero spacing keeps the description lines tight, and hidden labels take no room.
                var descriptionStack = new StackLayout
                {
                    Spacing = 0,
                    Children = { descriptionLabel, detailLabel, staffNameLabel }
                };

                var amountStack = new StackLayout
                {
                    Spacing = 0,
                    Children = { priceLabel, totalLabel, taxLabel }
                };

                // Only the middle column is Star, so the description takes the remaining width
                // while the other four columns size to their content.
                var grid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                // Add(view, column, row) puts all five views in row 0, from left to right.
                grid.Children.Add(staffIconLabel, 0, 0);
                grid.Children.Add(quantityLabel, 1, 0);
                grid.Children.Add(descriptionStack, 2, 0);
                grid.Children.Add(discountLabel, 3, 0);
                grid.Children.Add(amountStack, 4, 0);

                // The grid becomes the cell's content.
                return new ViewCell { View = grid };
            });
        }
    }
}
