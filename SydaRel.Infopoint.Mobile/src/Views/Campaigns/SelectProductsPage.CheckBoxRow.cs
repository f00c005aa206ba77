/*
 * Builds the row template for a product selection list, where each row's bindings resolve against
 * the item the template is applied to. A check box on the left is two-way bound to the item's
 * selection state. To its right, a column of labels shows the item's description, value and price,
 * and tapping that column runs the item's details command with the item itself as argument.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Campaigns;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Campaigns
{
    public partial class SelectProductsPage : ContentPage
    {
        private static DataTemplate CreateProductItemTemplate()
        {
            // The factory runs once per created row, so every row gets its own controls and
            // gesture recognizer.
            return new DataTemplate(() =>
            {
                var selectedCheckBox = new CheckBox();
                // Two-way, so ticking the box writes back to Selected and changes to Selected
                // update the box.
                selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(SelectProductViewModel.Selected), BindingMode.TwoWay);

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, nameof(SelectProductViewModel.Description));

                var valueLabel = new Label();
                valueLabel.SetBinding(Label.TextProperty, nameof(SelectProductViewModel.Value));

                var priceLabel = new Label();
                // The dotted path reads Price through the item's Product property, and as a plain
                // string a rename is not caught at compile time.
                priceLabel.SetBinding(Label.TextProperty, "Product.Price");

                var detailsLayout = new StackLayout
                {
                    Children = { descriptionLabel, valueLabel, priceLabel }
                };

                var detailsTap = new TapGestureRecognizer();
                detailsTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SelectProductViewModel.CommandDetails));
                // The "." path binds the parameter to the binding context itself, so the command
                // receives the whole item.
                detailsTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                // The tap is attached only to the details column, so tapping the check box toggles
                // selection without opening details.
                detailsLayout.GestureRecognizers.Add(detailsTap);

                return new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children = { selectedCheckBox, detailsLayout }
                };
            });
        }
    }
}
