/*
 * Shared string constants, including a two-character login id separator and an invoice heading.
 */
namespace SydaRel.Infopoint.Base.Core
{
    public static class Constants
    {
        public const string IsMaterial = "IsMaterial";
        public const string Service = "Service";
        public const string SpecialCharacterToDivideLoginId = "::";
        public const string InvoiceTitle = "INVOICE";
    }
}
