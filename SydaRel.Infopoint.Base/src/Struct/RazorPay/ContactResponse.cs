namespace SydaRel.Infopoint.Base.Struct.RazorPay
{
    /// <summary>
    /// The payment order the gateway created; Id is the order id the app pays against.
    /// </summary>
    public class ContactResponse
    {
        public string Id { get; set; }
    }
}
