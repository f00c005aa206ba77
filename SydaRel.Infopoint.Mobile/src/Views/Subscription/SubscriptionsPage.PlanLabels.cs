/*
 * Builds, for each displayed subscription plan, a vertical stack of labels bound to the plan's
 * name, price description and notes, plus a tap recognizer carrying the plan itself as its command
 * parameter.
 */
using DevExpress.XamarinForms.Scheduler;
using DevExpress.XamarinForms.Scheduler.Internal;
using SydaRel.Infopoint.Mobile.ViewModels.Subscription;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Subscription
{
    public partial class SubscriptionsPage : ContentPage
    {
        private static DataTemplate CreatePlanTemplate()
        {
            // The factory runs once per rendered item, so each plan gets its own controls, with
            // bindings resolved against that item's binding context.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, nameof(SubscriptionPlanViewModel.Name));

                var priceLabel = new Label();
                priceLabel.SetBinding(Label.TextProperty, nameof(SubscriptionPlanViewModel.PriceDescription));

                var notesLabel = new Label();
                notesLabel.SetBinding(Label.TextProperty, nameof(SubscriptionPlanViewModel.Notes));

                var layout = new StackLayout
                {
                    Children = { nameLabel, priceLabel, notesLabel }
                };

                var tap = new TapGestureRecognizer();
                // The path "." binds to the whole binding context, meaning the plan view model
                // rather than one of its properties.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                layout.GestureRecognizers.Add(tap);

                return layout;
            });
        }
    }
}
