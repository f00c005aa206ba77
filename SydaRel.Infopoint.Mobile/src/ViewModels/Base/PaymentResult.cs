/*
 * Plain settable record holding an order id, payment id and signature string.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class PaymentResult
	{
		public string OrderId { get; set; }
		public string PaymentId { get; set; }
		public string Signature { get; set; }
	}
}
