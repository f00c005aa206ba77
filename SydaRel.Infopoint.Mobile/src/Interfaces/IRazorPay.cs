/*
 * Platform contract for starting a Razorpay payment for an order.
 */
namespace SydaRel.Infopoint.Mobile.Interfaces
{
    public interface IRazorPay
    {
        void ProcessPayment(string key, string orderId, string name, string phoneNumber, string emailId, string currency, int amount);
    }
}
