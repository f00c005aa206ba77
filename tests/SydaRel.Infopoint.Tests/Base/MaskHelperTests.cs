/*
 * Checks the masking of mobile numbers and email ids: what stays visible, and what blank,
 * malformed or null input gives.
 */
using System;
using SydaRel.Infopoint.Base.Core;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    public class MaskHelperTests
    {
        [Theory]
        [InlineData("9876543210", "********10")]
        [InlineData(" ", "")]
        public void MobileNumberKeepsOnlyItsLastTwoDigits(string number, string expected)
        {
            // A ten-digit number becomes eight asterisks and its last two digits; a blank number
            // gives an empty string.
            Assert.Equal(expected, number.MaskMobileNumber());
        }

        [Theory]
        [InlineData("john@example.com", "j**n@example.com")]
        [InlineData("john@x@y", "j**n@x")]
        [InlineData("not-an-email", "not-an-email")]
        [InlineData(null, "")]
        public void EmailKeepsFirstAndLastLetterOfTheLocalPartAndTheDomain(string emailId, string expected)
        {
            // "john@x@y" keeps only "x" as the domain, and text with no "@" comes back unchanged.
            Assert.Equal(expected, emailId.MaskEmailId());
        }
    }
}
