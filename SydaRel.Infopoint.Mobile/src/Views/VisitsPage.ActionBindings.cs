/*
 * Binds the visibility of five visit action buttons to properties named after
 * CustomerVisitViewModel members, resolved against each button's binding context.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitsPage : ContentPage
    {
        /// <summary>
        /// Bindings use only property names, so they take effect once the views carry a matching
        /// binding context.
        /// </summary>
        private static void ApplyVisitActionBindings(View statusButton, View voidButton, View refundButton, View voidMenuButton, View payLaterButton)
        {
            statusButton.SetBinding(VisualElement.IsVisibleProperty, nameof(CustomerVisitViewModel.ShowStatusButton));
            voidButton.SetBinding(VisualElement.IsVisibleProperty, nameof(CustomerVisitViewModel.CanVoid));
            refundButton.SetBinding(VisualElement.IsVisibleProperty, nameof(CustomerVisitViewModel.CanRefund));
            // Shares CanVoid with voidButton, so both void entries show or hide together.
            voidMenuButton.SetBinding(VisualElement.IsVisibleProperty, nameof(CustomerVisitViewModel.CanVoid));
            payLaterButton.SetBinding(VisualElement.IsVisibleProperty, nameof(CustomerVisitViewModel.CanPayLater));
        }
    }
}
