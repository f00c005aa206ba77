/*
 * Per-country constants, with one static class for each country and the same seven members in
 * each: dialling code, ISO code, display name, short name, culture name and currency code in upper
 * and lower case.
 */
namespace SydaRel.Infopoint.Base.Core
{
    public static class India
    {
        /// <summary>
        /// International dialling prefix, stored with its leading plus sign.
        /// </summary>
        public const string Code = "+91";
        public const string ISOCode = "in";
        public const string Name = "India";
        public const string ShortName = "IN";
        public const string Culture = "en-IN";
        public const string Currency = "INR";
        /// <summary>
        /// Lowercase copy of Currency, for places that need the code in lower case.
        /// </summary>
        public const string CurrencySmall = "inr";
    }

    public static class UAE
    {
        public const string Code = "+971";
        public const string ISOCode = "ae";
        public const string Name = "UAE";
        public const string ShortName = "AE";
        public const string Culture = "ar-AE";
        public const string Currency = "AED";
        public const string CurrencySmall = "aed";
    }

    public static class USA
    {
        public const string Code = "+1";
        public const string ISOCode = "us";
        public const string Name = "USA";
        public const string ShortName = "US";
        public const string Culture = "en-US";
        public const string Currency = "USD";
        public const string CurrencySmall = "usd";
    }
}
