namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// Asks for a card payment intent of the amount in the currency of the branch's country.
    /// </summary>
    public class PaymentIntentRequest
    {
        public decimal Amount { get; set; }
        public string BusinessId { get; set; }
        public string Country { get; set; }
        public string Currency { get; set; }
    }
}
