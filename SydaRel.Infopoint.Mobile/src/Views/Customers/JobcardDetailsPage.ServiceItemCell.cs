/*
 * Builds the list-cell template for a jobcard's service items, binding each row's labels to one
 * item's properties. The item's Discount value switches the layout: when true, only the bold
 * description and a detail line show; when false, the detail line is swapped for a second copy and
 * the quantity, price and total row appears. The viewModel property reads the page's
 * BindingContext as its typed view model.
 */
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    public partial class JobcardDetailsPage : ContentPage
    {
        /// <summary>
        /// The cast throws if BindingContext holds another type, and yields null before a context
        /// is set.
        /// </summary>
        private JobcardDetailsPageViewModel viewModel => (JobcardDetailsPageViewModel)this.BindingContext;

        private static DataTemplate CreateServiceItemTemplate()
        {
            // The factory runs once per cell, so each cell gets its own labels and converter.
            return new DataTemplate(() =>
            {
                var hideOnDiscount = new InvertedBoolConverter();

                var descriptionLabel = new Label { FontAttributes = FontAttributes.Bold };
                descriptionLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.Description));

                var discountDetailLabel = new Label();
                // This label shows the same DescriptionDetail as detailLabel but with the opposite
                // visibility, so exactly one of the two appears; Discount true shows this one.
                discountDetailLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.Discount));
                discountDetailLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.DescriptionDetail));

                var detailLabel = new Label();
                detailLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.DescriptionDetail));
                // With the inverted converter, Discount false shows this label, and quantity,
                // price and total use the same rule.
                detailLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.Discount), converter: hideOnDiscount);

                var quantityLabel = new Label();
                quantityLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.Quantity));
                quantityLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.Discount), converter: hideOnDiscount);

                var priceLabel = new Label();
                priceLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.Discount), converter: hideOnDiscount);
                priceLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.Price));

                // EndAndExpand pushes the total to the right edge of the amounts row.
                var totalLabel = new Label { HorizontalOptions = LayoutOptions.EndAndExpand };
                totalLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(ServiceItemViewModel.Discount), converter: hideOnDiscount);
                totalLabel.SetBinding(Label.TextProperty, nameof(ServiceItemViewModel.TotalProductAmount));

                // The row has no visibility binding of its own; on discount items all three
                // children hide, leaving it empty.
                var amountsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { quantityLabel, priceLabel, totalLabel }
                };

                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Padding = new Thickness(10, 5),
                        Children = { descriptionLabel, discountDetailLabel, detailLabel, amountsLayout }
                    }
                };
            });
        }
    }
}
