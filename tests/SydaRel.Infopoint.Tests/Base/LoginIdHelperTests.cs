/*
 * Checks that only ids containing "::" are cut to the part after it, trimmed and lower-cased;
 * other ids pass through unchanged, and null gives an empty string.
 */
using SydaRel.Infopoint.Base.Core;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    public class LoginIdHelperTests
    {
        [Theory]
        [InlineData("Org::User@X ", "user@x")]
        [InlineData("Org:User@X", "Org:User@X")]
        [InlineData(null, "")]
        public void OnlyDoubleColonIdsAreCutToTheirSecondSegmentAndLowerCased(string loginId, string expected)
        {
            // "Org::User@X " keeps "User@X ", which is trimmed and lower-cased to "user@x".
            Assert.Equal(expected, loginId.GetLoginId());
        }
    }
}
