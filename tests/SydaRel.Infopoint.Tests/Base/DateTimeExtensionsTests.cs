/*
 * Checks how dates are formatted. The date order follows the default culture for new threads and
 * the separator follows the current culture, and the UTC string turns the value into UTC before
 * formatting it. Each test sets the culture fields it needs and restores them in a finally block,
 * so the process-wide culture never leaks into other tests.
 */
using System;
using System.Globalization;
using SydaRel.Infopoint.Base;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    /// <summary>
    /// The date order follows the process-wide default culture, so these tests run alone.
    /// </summary>
    [Collection(nameof(DefaultCultureCollection))]
    public class DateTimeExtensionsTests
    {
        [Theory]
        [InlineData("en-US", "03/05/2024")]
        [InlineData("de-DE", "05.03.2024")]
        public void DateOrderFollowsTheDefaultCultureAndSeparatorTheCurrentOne(string cultureName, string expected)
        {
            // March 5 is chosen because day and month differ, so 03/05 (month first) and 05.03
            // (day first) can tell the two orders apart.
            var date = new DateTime(2024, 3, 5, 10, 30, 0, DateTimeKind.Local);
            var previousDefault = CultureInfo.DefaultThreadCurrentCulture;
            var previousCurrent = CultureInfo.CurrentCulture;
            // Both fields take the same culture, because the order is read from one of them and
            // the separator from the other.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = new CultureInfo(cultureName);
            try
            {
                Assert.Equal(expected, date.GetLocalDateString());
                Assert.Equal(expected, date.GetDateString());
            }
            finally
            {
                // Both values are restored even when an assertion fails.
                CultureInfo.DefaultThreadCurrentCulture = previousDefault;
                CultureInfo.CurrentCulture = previousCurrent;
            }
        }

        [Fact]
        public void UtcStringConvertsToUtcFirst()
        {
            // The 45 milliseconds only show up in a format that has fff.
            var utc = new DateTime(2024, 3, 5, 23, 7, 9, 45, DateTimeKind.Utc);
            var previousCurrent = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // The value is turned to local time first, so the call has to convert it back: on
                // any machine's time zone it still prints 23:07:09, and the default format has no
                // milliseconds.
                Assert.Equal("2024-03-05T23:07:09", utc.ToLocalTime().GetUTCDateTimeString());
                // With a format that has fff, the result shows the stored 45 ms as .045.
                Assert.Equal("2024-03-05T23:07:09.045", utc.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff"));
            }
            finally
            {
                CultureInfo.CurrentCulture = previousCurrent;
            }
        }
    }

    /// <summary>
    /// Tests that set CultureInfo.DefaultThreadCurrentCulture, run after all others and alone.
    /// </summary>
    [CollectionDefinition(nameof(DefaultCultureCollection), DisableParallelization = true)]
    public class DefaultCultureCollection
    {
    }
}
