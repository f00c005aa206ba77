/*
 * Builds the row template for a list of service items that can be picked for a refund. Each row is
 * a checkbox beside a vertical stack of four labels, all bound to a
 * `ServiceItemSelectionViewModel` binding context.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class VisitsPage : ContentPage
	{

        #region Methods

        private static DataTemplate CreateServiceItemSelectionTemplate()
        {
            // The lambda runs once for each cell the list creates, so every row gets its own
            // controls.
            return new DataTemplate(() =>
            {
                var selectedCheckBox = new CheckBox();
                // Two-way, so ticking the box writes back to `Selected` on the row's item.
                selectedCheckBox.SetBinding(
                    CheckBox.IsCheckedProperty,
                    nameof(ServiceItemSelectionViewModel.Selected),
                    BindingMode.TwoWay);
                // `IsEnabledProperty` here is the inherited `VisualElement` property. While
                // `CanSelect` is false, the box cannot be toggled.
                selectedCheckBox.SetBinding(
                    IsEnabledProperty,
                    nameof(ServiceItemSelectionViewModel.CanSelect));

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(
                    Label.TextProperty,
                    nameof(ServiceItemSelectionViewModel.Description));

                var productCodeLabel = new Label();
                productCodeLabel.SetBinding(
                    Label.TextProperty,
                    nameof(ServiceItemSelectionViewModel.ProductCode));

                var refundableQuantityLabel = new Label();
                // The quantity and total are bound with no `StringFormat` or converter, so they
                // appear unformatted.
                refundableQuantityLabel.SetBinding(
                    Label.TextProperty,
                    nameof(ServiceItemSelectionViewModel.RefundableQuantity));

                var refundTotalLabel = new Label();
                refundTotalLabel.SetBinding(
                    Label.TextProperty,
                    nameof(ServiceItemSelectionViewModel.RefundTotal));

                // `FillAndExpand` lets the details take the width left over beside the checkbox.
                var details = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        descriptionLabel,
                        productCodeLabel,
                        refundableQuantityLabel,
                        refundTotalLabel
                    }
                };

                // The content is wrapped in a `ViewCell` because a list template must produce a
                // `Cell`, not a bare view.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            selectedCheckBox,
                            details
                        }
                    }
                };
            });
        }

        #endregion
    }
}
