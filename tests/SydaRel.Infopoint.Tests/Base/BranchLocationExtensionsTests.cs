/*
 * Checks the BranchLocation extensions that pick country-specific behaviour: tax per product is
 * judged from Country, while the business-country checks and the other-payments check are judged
 * from CountryCode.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    public class BranchLocationExtensionsTests
    {
        [Theory]
        [InlineData("IN", true)]
        [InlineData("AE", true)]
        [InlineData(null, false)]
        public void TaxIsPerProductOnlyInIndiaAndTheEmirates(string country, bool expected)
        {
            // Country "IN" or "AE" turns on tax per product; a branch with no Country gets false
            // rather than an exception.
            Assert.Equal(expected, new BranchLocation { Country = country }.CalculateTaxAtProductLevel());
        }

        /// <summary>
        /// The country checks read the dialling code; a branch whose Country says "IN" but whose
        /// CountryCode is unset is in none of them.
        /// </summary>
        [Theory]
        [InlineData("+91", null, true, false, false, true)]
        [InlineData("+971", null, false, true, false, false)]
        [InlineData("+1", null, false, false, true, false)]
        [InlineData(null, "IN", false, false, false, false)]
        public void CountryChecksReadTheDiallingCode(string countryCode, string country, bool india, bool emirates, bool usa, bool otherPayments)
        {
            // Each row sets only one of the two fields. The dialling code alone decides every
            // check, and IsOtherPayments is true in these rows only for +91. With Country "IN" and
            // no code, all four checks are false.
            var branch = new BranchLocation { CountryCode = countryCode, Country = country };

            Assert.Equal(india, branch.IsBusinessCountryIndia());
            Assert.Equal(emirates, branch.IsBusinessCountryUAE());
            Assert.Equal(usa, branch.IsBusinessCountryUSA());
            Assert.Equal(otherPayments, branch.IsOtherPayments());
        }
    }
}
