/*
 * Builds the item template for a customer benefit: each row is a ViewCell holding a vertical stack
 * of four labels bound to the item's benefit description, redemption count, remaining redemptions
 * and total amount saved.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.AMC {
    /// <summary>   A customer benefits page.  </summary>
    public partial class CustomerBenefitsPage : ContentPage {

        /// <summary>   Creates the template that shows a single customer benefit. </summary>
        private DataTemplate CreateBenefitTemplate() {
            // The factory lambda runs for each cell created, so every cell gets its own labels.
            return new DataTemplate(() => {
                var descriptionLabel = new Label();
                // Only the first segment of this "CustomerBenefit.Description" path is checked by
                // nameof, so renaming Description still compiles.
                descriptionLabel.SetBinding(Label.TextProperty, nameof(CustomerBenefitViewModel.CustomerBenefit) + ".Description");

                var redemptionsCountLabel = new Label();
                redemptionsCountLabel.SetBinding(Label.TextProperty, nameof(CustomerBenefitViewModel.RedemptionsCount));

                var remainingRedemptionsLabel = new Label();
                remainingRedemptionsLabel.SetBinding(Label.TextProperty, nameof(CustomerBenefitViewModel.RemainingRedemptions));

                var totalAmountSavedLabel = new Label();
                totalAmountSavedLabel.SetBinding(Label.TextProperty, nameof(CustomerBenefitViewModel.TotalAmountSaved));

                // The order of Children sets the top-to-bottom order of the labels.
                var layout = new StackLayout {
                    Children = {
                        descriptionLabel,
                        redemptionsCountLabel,
                        remainingRedemptionsLabel,
                        totalAmountSavedLabel
                    }
                };

                return new ViewCell { View = layout };
            });
        }
    }
}
