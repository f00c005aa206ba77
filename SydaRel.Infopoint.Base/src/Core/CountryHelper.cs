/*
 * Maps a country, given as a dial code, country name, two-letter code, culture name or currency
 * code, to one other of these forms. Each method is a case-sensitive switch over string literals
 * for the United States, India and the UAE. Anything else, including null or a spelling in another
 * letter case such as "Usa", gives an empty string. The form a method returns is never among its
 * own cases, so feeding a result back into the same method also gives an empty string.
 */
namespace SydaRel.Infopoint.Base.Core
{
    public static class CountryHelper
    {
        /// <summary>
        /// Returns the culture name: "+91", "INR" and "in" all give "en-IN". Culture names
        /// themselves are not accepted as input.
        /// </summary>
        public static string GetCulture(string country)
        {
            var culture = string.Empty;

            switch (country)
            {
                case "+1":
                case "USA":
                case "us":
                case "US":
                case "USD":
                case "usd":
                    culture = "en-US";
                    break;

                case "+91":
                case "India":
                case "in":
                case "IN":
                case "INR":
                case "inr":
                    culture = "en-IN";
                    break;

                case "+971":
                case "UAE":
                case "ae":
                case "AE":
                case "AED":
                case "aed":
                    culture = "ar-AE";
                    break;
            }

            return culture;
        }

        /// <summary>
        /// Returns the dial code: "en-US" or "usd" gives "+1". This is the only method in this
        /// class that does not accept a dial code as input.
        /// </summary>
        public static string GetCountryCode(string country)
        {
            var code = string.Empty;

            switch (country)
            {
                case "USA":
                case "us":
                case "US":
                case "en-US":
                case "USD":
                case "usd":
                    code = "+1";
                    break;

                case "India":
                case "in":
                case "IN":
                case "en-IN":
                case "INR":
                case "inr":
                    code = "+91";
                    break;

                case "UAE":
                case "ae":
                case "AE":
                case "ar-AE":
                case "AED":
                case "aed":
                    code = "+971";
                    break;
            }

            return code;
        }

        /// <summary>
        /// Returns "USA", "India" or "UAE" from any other listed form, so "AED" gives "UAE".
        /// </summary>
        public static string GetName(string country)
        {
            var name = string.Empty;

            switch (country)
            {
                case "+1":
                case "en-US":
                case "us":
                case "US":
                case "USD":
                case "usd":
                    name = "USA";
                    break;

                case "+91":
                case "en-IN":
                case "in":
                case "IN":
                case "INR":
                case "inr":
                    name = "India";
                    break;

                case "+971":
                case "ar-AE":
                case "ae":
                case "AE":
                case "AED":
                case "aed":
                    name = "UAE";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Returns the upper-case two-letter code, so "India" or "+91" gives "IN".
        /// </summary>
        public static string GetShortName(string country)
        {
            var name = string.Empty;

            switch (country)
            {
                case "+1":
                case "en-US":
                case "us":
                case "USA":
                case "USD":
                case "usd":
                    name = "US";
                    break;

                case "+91":
                case "en-IN":
                case "in":
                case "India":
                case "INR":
                case "inr":
                    name = "IN";
                    break;

                case "+971":
                case "ar-AE":
                case "ae":
                case "UAE":
                case "AED":
                case "aed":
                    name = "AE";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Returns the lower-case two-letter code, so "AE" or "ar-AE" gives "ae".
        /// </summary>
        public static string GetISOName(string country)
        {
            var name = string.Empty;

            switch (country)
            {
                case "+1":
                case "en-US":
                case "US":
                case "USA":
                case "USD":
                case "usd":
                    name = "us";
                    break;

                case "+91":
                case "en-IN":
                case "IN":
                case "India":
                case "INR":
                case "inr":
                    name = "in";
                    break;

                case "+971":
                case "ar-AE":
                case "AE":
                case "UAE":
                case "AED":
                case "aed":
                    name = "ae";
                    break;
            }

            return name;
        }

        /// <summary>
        /// Returns the upper-case currency code, so "+971" gives "AED"; of the currency forms, only
        /// the lower-case one is accepted here.
        /// </summary>
        public static string GetCurrency(string country)
        {
            var currency = string.Empty;

            switch (country)
            {
                case "+1":
                case "en-US":
                case "US":
                case "USA":
                case "us":
                case "usd":
                    currency = "USD";
                    break;

                case "+91":
                case "en-IN":
                case "IN":
                case "India":
                case "in":
                case "inr":
                    currency = "INR";
                    break;

                case "+971":
                case "ar-AE":
                case "AE":
                case "UAE":
                case "ae":
                case "aed":
                    currency = "AED";
                    break;
            }

            return currency;
        }

        /// <summary>
        /// Returns the lower-case currency code, so "INR" gives "inr".
        /// </summary>
        public static string GetCurrencySmall(string country)
        {
            var currency = string.Empty;

            switch (country)
            {
                case "+1":
                case "en-US":
                case "US":
                case "USA":
                case "us":
                case "USD":
                    currency = "usd";
                    break;

                case "+91":
                case "en-IN":
                case "IN":
                case "India":
                case "in":
                case "INR":
                    currency = "inr";
                    break;

                case "+971":
                case "ar-AE":
                case "AE":
                case "UAE":
                case "ae":
                case "AED":
                    currency = "aed";
                    break;
            }

            return currency;
        }
    }
}
