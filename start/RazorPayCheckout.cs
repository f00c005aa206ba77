using System;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// The payment provider's checkout on the stand-in phone. Nobody can pay here, so every
    /// checkout is cancelled (the app gets its "PaymentError" message), unless a test has set
    /// <see cref="Approve"/>: then the test's answer is the payment (the "PaymentSuccess" message).
    /// </summary>
    public class RazorPayCheckout : IRazorPay
    {
        /// <summary>
        /// Set by a test to pay the checkouts that follow: given the order id, it answers the
        /// payment id and signature, as the provider would after a payment.
        /// </summary>
        public static Func<string, PaymentResult> Approve { get; set; }

        public void ProcessPayment(string key, string orderId, string name, string phoneNumber, string emailId, string currency, int amount)
        {
            StandInPhone.Current?.Print($"[payment] checkout of order {orderId} for {name}: {amount} {currency}");
            var payment = Approve?.Invoke(orderId);
            Device.BeginInvokeOnMainThread(() =>
            {
                if (payment != null)
                {
                    StandInPhone.Current?.Print($"[payment] order {orderId} paid");
                    MessagingCenter.Send(LocalSettings.DummyObject, "PaymentSuccess", payment);
                }
                else
                {
                    StandInPhone.Current?.Print($"[payment] order {orderId} cancelled");
                    MessagingCenter.Send(LocalSettings.DummyObject, "PaymentError", "The payment was cancelled.");
                }
            });
        }
    }
}
