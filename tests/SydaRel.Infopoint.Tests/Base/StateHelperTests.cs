/*
 * Checks that the state name comes from the first two letters of a vehicle registration, ignoring
 * case. Unknown codes and blank input give an empty string.
 */
using SydaRel.Infopoint.Base.Core;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    public class StateHelperTests
    {
        [Theory]
        [InlineData("ka01ab1234", "Karnataka")]
        [InlineData("OR05C9999", "Odisha")]
        [InlineData("ZZ01AB1234", "")]
        [InlineData("   ", "")]
        public void StateComesFromTheFirstTwoLettersOfTheRegistration(string vehicleNumber, string expected)
        {
            // "ka" maps the same as "KA"; "ZZ" and a blank number give an empty string.
            Assert.Equal(expected, vehicleNumber.GetState());
        }
    }
}
