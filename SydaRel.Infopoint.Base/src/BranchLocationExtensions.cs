/*
 * Derives per-country behaviour of a branch location, from either its country letters or its dial
 * prefix.
 */
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base
{
	public static class BranchLocationExtensions
	{
		/// <summary>
		/// Reads Country, a letter code, while the checks below read the dial prefix in
		/// CountryCode; US, null and any unlisted value give false.
		/// </summary>
		public static bool CalculateTaxAtProductLevel(this BranchLocation branch)
		{
			switch (branch.Country)
			{
				case "IN":
				case "AE":
					return true;
				case "US":
				default:
					return false;
			}
		}

		public static bool IsBusinessCountryIndia(this BranchLocation branch)
		=> branch.CountryCode == "+91";

		public static bool IsBusinessCountryUAE(this BranchLocation branch)
		=> branch.CountryCode == "+971";
        public static bool IsBusinessCountryUSA(this BranchLocation branch)
		=> branch.CountryCode == "+1";

        public static bool IsOtherPayments(this BranchLocation branch)
		=> branch.CountryCode == "+91";
    }
}
