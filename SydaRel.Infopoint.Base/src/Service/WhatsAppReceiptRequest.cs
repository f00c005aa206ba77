using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// Sends the receipt of a visit to the customer's WhatsApp numbers.
    /// </summary>
    public class WhatsAppReceiptRequest
    {
        public string BusinessId { get; set; }
        public string CompanyName { get; set; }
        public string CountryCode { get; set; }
        public string CustomerId { get; set; }
        public string CustomerName { get; set; }
        public List<string> MobileNumbers { get; set; }
        public string ServiceUrl { get; set; }
        public string VisitId { get; set; }
    }
}
