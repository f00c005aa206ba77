/*
 * Asks for an invoice of a customer visit before payment, with a country code and flags for
 * masking and preview.
 */
#region"USING DIRECTIVES".

using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class InvoiceBeforePaymentRequest
    {
        public bool Mask { get; set; }

        public string CountryCode { get; set; }

        public CustomerVisit CustomerVisit { get; set; }

        public bool IsPreview { get; set; }
    }
}
