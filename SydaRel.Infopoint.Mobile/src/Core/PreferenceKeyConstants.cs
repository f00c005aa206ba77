/*
 * Key names for stored preference values, kept in one place so that every reader and writer uses
 * identical strings.
 */
namespace SydaRel.Infopoint.Mobile.Core
{
    public static class PreferenceKeyConstants
    {
        public const string SendInvoice = "SendInvoice";
        public const string LoggedInWith = "LoggedInWith";
        public const string MobileNumber = "MobileNumber";
        public const string EmailId = "EmailId";
        public const string POSId = "POSId";
        public const string Country = "Country";
    }
}
