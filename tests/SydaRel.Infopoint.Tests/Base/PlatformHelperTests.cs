/*
 * Checks the ids built by PlatformHelper.GetId. An id is a prefix for the type, the uid with "@"
 * replaced by "-", and the UTC time to the millisecond. Types without a prefix give an empty
 * string, and a call without a time stamps the current UTC time.
 */
using System;
using System.Globalization;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using Xunit;

namespace SydaRel.Infopoint.Tests.Base
{
    public class PlatformHelperTests
    {
        /// <summary>
        /// 14:07:09.123 UTC on 5 March 2024 becomes "20240305-140709123" in every expected id.
        /// </summary>
        private static readonly DateTime Moment = new DateTime(2024, 3, 5, 14, 7, 9, 123, DateTimeKind.Utc);

        [Theory]
        [InlineData(typeof(MessageData), "msg-owner-shop.com-20240305-140709123")]
        [InlineData(typeof(Payment), "pay-owner-shop.com-20240305-140709123")]
        [InlineData(typeof(ProductAction), "pa-owner-shop.com-20240305-140709123")]
        [InlineData(typeof(Campaign), "cam-owner-shop.com-20240305-140709123")]
        [InlineData(typeof(CustomerVisit), "vis-owner-shop.com-20240305-140709123")]
        [InlineData(typeof(CustomerGroup), "grp-owner-shop.com-20240305-140709123")]
        [InlineData(typeof(Customer), "")]
        public void IdIsTypePrefixUidAndMillisecond(Type type, string expected)
        {
            Assert.Equal(expected, GetId(type, "owner@shop.com", Moment));
        }

        [Fact]
        public void UnsetTimeMeansNowInUtc()
        {
            var before = DateTime.UtcNow;
            var id = PlatformHelper.GetId<Payment>("owner");
            var after = DateTime.UtcNow;

            // The fixed "pay-owner-" prefix is cut off, leaving only the stamp to parse.
            var stamped = DateTime.ParseExact(id.Substring("pay-owner-".Length), "yyyyMMdd-HHmmssfff", CultureInfo.InvariantCulture);
            // The stamp drops everything below a millisecond, so it can fall just before `before`;
            // the lower bound allows 1 ms for that.
            Assert.InRange(stamped, before.AddMilliseconds(-1), after);
        }

        /// <summary>
        /// Calls the generic GetId&lt;T&gt; for a Type that InlineData supplies at run time.
        /// </summary>
        private static string GetId(Type type, string uid, DateTime dateTime)
        {
            // MakeGenericMethod closes GetId over the given type, and Invoke passes the uid and
            // the time as the two arguments.
            return (string)typeof(PlatformHelper).GetMethod(nameof(PlatformHelper.GetId)).MakeGenericMethod(type).Invoke(null, new object[] { uid, dateTime });
        }
    }
}
