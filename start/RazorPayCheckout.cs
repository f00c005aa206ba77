using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// The payment provider's checkout on the stand-in phone. Nobody can pay here, so every
    /// checkout is cancelled (the app gets its "PaymentError" message).
    /// </summary>
    public class RazorPayCheckout : IRazorPay
    {
        public void ProcessPayment(string key, string orderId, string name, string phoneNumber, string emailId, string currency, int amount)
        {
            StandInPhone.Current?.Print($"[payment] checkout of order {orderId} for {name}: {amount} {currency}");
            Device.BeginInvokeOnMainThread(() =>
            {
                StandInPhone.Current?.Print($"[payment] order {orderId} cancelled");
                MessagingCenter.Send(LocalSettings.DummyObject, "PaymentError", "The payment was cancelled.");
            });
        }
    }
}
