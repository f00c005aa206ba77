/*
 * Ties this popup page to messages from its view model while the page is on screen. A bool message
 * pushes or pops a pay-now popup that shares the same view model, and a string message shows a
 * short toast, mapping known status codes to readable text. The subscriptions are added in
 * OnAppearing and removed in OnDisappearing.
 */
using System;
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views {
    public partial class PaymentPage : PopupPage {
        /// <summary>
        /// Subscribing here and unsubscribing in OnDisappearing ties both handlers to the page's
        /// visible lifetime.
        /// </summary>
        protected override void OnAppearing() {
            base.OnAppearing();

            /* Event Methods */
            {
                MessagingCenter.Subscribe<PaymentPageViewModel, bool>(this, "ShowPopup", (s, args) => {
                    // A message that arrives while BindingContext is not a PaymentPageViewModel is
                    // ignored; the sender s is not compared to it.
                    if (!(BindingContext is PaymentPageViewModel vm)) return;
                    switch (args) {
                        case true:
                            // True pushes PopupPagePayNow bound to this same view model instance,
                            // so both pages read and change one state; the push is not awaited.
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(new PopupPagePayNow {
                                BindingContext = vm
                            });
                            break;
                        case false:
                            // False pops whatever popup is currently top of the shared popup
                            // stack.
                            Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
                            break;
                    }
                });

                // Each toast lasts 3.5 seconds, and the returned handle is discarded, so a toast
                // is never dismissed early.
                MessagingCenter.Subscribe<PaymentPageViewModel, string>(this, "ShowMessage", (s, args) => {
                    if (!(BindingContext is PaymentPageViewModel vm)) return;
                    switch (args) {
                        case "_UPI_FAIL_":
                            _ = UserDialogs.Instance.Toast("UPI PAYMENT FAILED",
                                TimeSpan.FromSeconds(3.5));
                            break;
                        case "_UPI_PEND_":
                            _ = UserDialogs.Instance.Toast("UPI PAYMENT PENDING",
                                TimeSpan.FromSeconds(3.5));
                            break;
                        case "_UPI_SUCCESS_":
                            _ = UserDialogs.Instance.Toast("UPI PAYMENT SUCCESSFUL",
                                TimeSpan.FromSeconds(3.5));
                            break;
                        case "_NETS_FAIL_":
                            _ = UserDialogs.Instance.Toast("NETS PAYMENT FAILED",
                                TimeSpan.FromSeconds(3.5));
                            break;
                        case "_NETS_PEND_":
                            _ = UserDialogs.Instance.Toast("NETS PAYMENT PENDING",
                                TimeSpan.FromSeconds(3.5));
                            break;
                        case "_NETS_SUCCESS_":
                            _ = UserDialogs.Instance.Toast("NETS PAYMENT SUCCESSFUL",
                                TimeSpan.FromSeconds(3.5));
                            break;
                        // Unrecognised strings are shown verbatim, for example "Server error"
                        // appears exactly as sent.
                        default:
                            _ = UserDialogs.Instance.Toast(args,
                                TimeSpan.FromSeconds(3.5));
                            break;
                    }
                });
            }
        }

        protected override void OnDisappearing() {
            base.OnDisappearing();

            /* Event Methods */
            {
                // Sender type, argument type and message name must match the Subscribe calls, or
                // the handlers stay registered.
                MessagingCenter.Unsubscribe<PaymentPageViewModel, bool>(this, "ShowPopup");
                MessagingCenter.Unsubscribe<PaymentPageViewModel, string>(this, "ShowMessage");
            }
        }
    }
}
