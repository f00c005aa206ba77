/*
 * Maps a vehicle registration number to the Indian state or union territory named by its first two
 * letters. It returns an empty string when the input is blank or the prefix is not recognized.
 */
using System;

namespace SydaRel.Infopoint.Base.Core
{
    public static class StateHelper
    {
        /// <summary>
        /// Only the first two characters are compared, upper-cased, so "mh12ab1234" yields
        /// "Maharashtra". A non-blank input needs at least two characters, because a single
        /// character makes Substring throw. Leading spaces are not trimmed, so " MH12" reaches the
        /// default case.
        /// </summary>
        public static string GetState(this string vehicleNumber)
        {
            if (string.IsNullOrWhiteSpace(vehicleNumber))
                return string.Empty;

            switch (vehicleNumber.Substring(0, 2).ToUpper())
            {
                case "AP":
                    return "Andhra Pradesh";
                case "AR":
                    return "Arunachal Pradesh";
                case "AS":
                    return "Assam";
                case "BR":
                    return "Bihar";
                case "CG":
                    return "Chattisgarh";
                case "DL":
                    return "Delhi";
                case "GA":
                    return "Goa";
                case "GJ":
                    return "Gujarat";
                case "HR":
                    return "Haryana";
                case "HP":
                    return "Himachal Pradesh";
                case "JK":
                    return "Jammu and Kashmir";
                case "JH":
                    return "Jharkhand";
                case "KA":
                    return "Karnataka";
                case "KL":
                    return "Kerala";
                case "LD":
                    return "Lakshadweep Islands";
                case "MP":
                    return "Madhya Pradesh";
                case "MH":
                    return "Maharashtra";
                case "MN":
                    return "Manipur";
                case "ML":
                    return "Meghalaya";
                case "MZ":
                    return "Mizoram";
                case "NL":
                    return "Nagaland";
                // An empty case label falls through, so two prefixes share one result here, as
                // with UK and UA below.
                case "OD":
                case "OR":
                    return "Odisha";
                case "PY":
                    return "Pondicherry";
                case "PB":
                    return "Punjab";
                case "RJ":
                    return "Rajasthan";
                case "SK":
                    return "Sikkim";
                case "TN":
                    return "Tamil Nadu";
                case "TS":
                    return "Telangana";
                case "TR":
                    return "Tripura";
                case "UP":
                    return "Uttar Pradesh";
                case "UK":
                case "UA":
                    return "Uttarakhand";
                case "WB":
                    return "West Bengal";


                // Union territory prefixes follow. Any prefix not listed, including digits,
                // returns an empty string, the same result as blank input.
                case "AN":
                    return "Andaman and Nicobar Islands";
                case "CH":
                    return "Chandigarh";
                case "DN":
                    return "Dadra & Nagar Haveli";
                case "DD":
                    return "Daman & Diu";
                case "LA":
                    return "Ladakh";
                case "OT":
                    return "Other Territory";
                default:
                    return string.Empty;
            }
        }
    }
}
