/*
 * Names an invoice series with its active and tax-included flags and an invoice number held as a
 * long.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    public class InvoiceLabel
    {
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool TaxIncluded { get; set; }
        public long InvoiceNumber { get; set; }
    }
}
