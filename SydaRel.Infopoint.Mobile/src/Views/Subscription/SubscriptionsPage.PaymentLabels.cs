/*
 * Builds the row template for a subscriptions list, where each row is a ViewCell of stacked labels
 * and a colour box bound to a CustomerSubscriptionViewModel item.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Subscription;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Subscription
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    public partial class SubscriptionsPage : ContentPage
    {
        /// <summary>
        /// Static and holds no page state, so one template can serve every row; its bindings
        /// resolve against whatever binding context each created cell receives.
        /// </summary>
        private static DataTemplate CreateSubscriptionTemplate()
        {
            // The factory delegate runs once per created cell, so each row gets its own label and
            // box instances instead of sharing views.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                // The dotted path reads through the nested Plan object; a null Plan leaves the
                // text empty rather than throwing.
                nameLabel.SetBinding(Label.TextProperty, nameof(CustomerSubscriptionViewModel.Plan) + ".Name");

                var descriptionLabel = new Label();
                descriptionLabel.SetBinding(Label.TextProperty, nameof(CustomerSubscriptionViewModel.Plan) + ".Description");

                var paymentDateLabel = new Label();
                paymentDateLabel.SetBinding(Label.TextProperty, nameof(CustomerSubscriptionViewModel.PaymentDate));

                var amountLabel = new Label();
                amountLabel.SetBinding(Label.TextProperty, nameof(CustomerSubscriptionViewModel.Amount));

                var statusIndicator = new BoxView();
                statusIndicator.SetBinding(BoxView.ColorProperty, nameof(CustomerSubscriptionViewModel.Status));

                // Children stack top to bottom in this order, so the status box sits last, under
                // the amount.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        Children =
                        {
                            nameLabel,
                            descriptionLabel,
                            paymentDateLabel,
                            amountLabel,
                            statusIndicator
                        }
                    }
                };
            });
        }
    }
}
