/*
 * Checks the server's payment and visit-list routes over HTTP: voiding a visit, listing the
 * period's visits, and refunding. StartAsync seeds a business, a branch-admin user, a paid
 * checkout of 708 and an unpaid jobcard of 2124, both dated now. Every call goes through CallAsync
 * as that one user. CallAsync can merge extra envelope fields, which the storage route needs for
 * its operation and query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Tests.Jobs;
using Xunit;

namespace SydaRel.Infopoint.Tests.Server
{
    /// <summary>
    /// The server's rules behind the visit list's void and refund: only an unpaid visit is
    /// voided, and a refund needs a reason and stays within what is paid and not yet refunded.
    /// </summary>
    public class VisitListRoutesTests
    {
        private const string BusinessId = "biz-garage";
        private const string OwnerId = "user-owner";

        [Fact]
        public async Task OnlyAnUnpaidVisitIsVoidedAndItLeavesThePeriodsList()
        {
            await using var harness = await StartAsync();

            // The paid visit cannot be voided, so the route answers with Error.
            var paid = await CallAsync(harness, "/Payment/Cancel", new BookPaymentRequest { BusinessId = BusinessId, VisitId = "visit-paid" });
            Assert.True(paid.Value<bool>("Error"));

            var unpaid = await CallAsync(harness, "/Payment/Cancel", new BookPaymentRequest { BusinessId = BusinessId, VisitId = "visit-unpaid" });
            // A successful void answers with an empty string as Data.
            Assert.Equal(string.Empty, unpaid.Value<string>("Data"));

            // The period runs from today's UTC midnight to the next, matching the seeded visits'
            // CheckIn of now; times are sent without a zone.
            var today = DateTime.UtcNow.Date;
            // The storage route takes the operation, the query name and its parameters (business,
            // branch, start, end) from the envelope, not from Data, hence the empty Data object.
            var listed = await CallAsync(harness, "/Storage/CustomerVisit", new JObject(), new JObject
            {
                ["Operation"] = "SelectAll",
                ["QueryId"] = "AllVisitsForPeriod",
                ["QueryParameters"] = new JArray(BusinessId, "br-main", today.ToString("yyyy-MM-ddTHH:mm:ss"), today.AddDays(1).ToString("yyyy-MM-ddTHH:mm:ss"))
            });
            // Only the paid visit is listed, because the voided jobcard has left the period's
            // list.
            Assert.Equal(new[] { "visit-paid" }, listed["Data"].Select(v => v.Value<string>("Id")));
        }

        [Fact]
        public async Task ARefundNeedsAReasonAndStaysWithinWhatIsPaidAndNotRefunded()
        {
            await using var harness = await StartAsync();
            // Defaults to the paid visit with a non-blank reason, so each call below varies one
            // rule at a time.
            PaymentRefundRequest Refund(decimal amount, string visitId = "visit-paid", string reason = "Damaged") =>
                new PaymentRefundRequest { BusinessId = BusinessId, VisitId = visitId, Amount = amount, Reason = reason, ServiceItems = new List<ServiceItem>() };

            // A reason of only whitespace counts as missing.
            Assert.Contains("reason", (await CallAsync(harness, "/Payment/RefundPayment", Refund(100m, reason: " "))).Value<string>("ErrorMessage"));
            Assert.True((await CallAsync(harness, "/Payment/RefundPayment", Refund(100m, "visit-unpaid"))).Value<bool>("Error"));
            // 800 exceeds the 708 paid, so it is refused.
            Assert.True((await CallAsync(harness, "/Payment/RefundPayment", Refund(800m))).Value<bool>("Error"));

            var part = await CallAsync(harness, "/Payment/RefundPayment", Refund(300m));
            Assert.Equal(300m, part["Data"]["Visit"].Value<decimal>("RefundAmount"));
            // After 300 is refunded, 708 - 300 = 408 remains, and the error names that amount with
            // two decimals.
            Assert.Contains("at most 408.00", (await CallAsync(harness, "/Payment/RefundPayment", Refund(500m))).Value<string>("ErrorMessage"));
            // Refunding exactly the remaining 408 is accepted, bringing the total to 300 + 408 =
            // 708, the full paid amount.
            await CallAsync(harness, "/Payment/RefundPayment", Refund(408m));

            Assert.Equal(708m, harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single(v => v.Id == "visit-paid").RefundAmount);
        }

        /// <summary>
        /// A server with a service centre, its owner, a paid visit and an unpaid jobcard of today.
        /// </summary>
        private static async Task<JobHarness> StartAsync()
        {
            var harness = await JobHarness.StartServerAsync();
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Rao Motors",
                Category = BusinessCategories.Automobile,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(90),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "MG Road", CountryCode = "+91" } }
            });
            // The user seeded under OwnerId has the BranchAdmin role, and every call in this file
            // is made as that user.
            harness.Seed(new UserProfile { Id = OwnerId, BusinessId = BusinessId, BranchId = "br-main", CountryCode = "+91", MobileNumber = "9876500013", FirstName = "Vikram", Active = true, Role = UserRoles.BranchAdmin });
            var now = DateTime.UtcNow;
            // Paid with PaidAmount equal to PaymentAmount, 708, which sets the refund ceiling
            // tested above.
            harness.Seed(new CustomerVisit { Id = "visit-paid", BusinessId = BusinessId, BranchId = "br-main", VisitType = VisitType.Checkout, CheckIn = now, CheckOut = now, PaymentAmount = 708m, Paid = true, PaidAmount = 708m });
            // Never paid, so it is the one visit that can be voided and the one that cannot be
            // refunded.
            harness.Seed(new CustomerVisit { Id = "visit-unpaid", BusinessId = BusinessId, BranchId = "br-main", VisitType = VisitType.Jobcard, CheckIn = now, CheckOut = now, PaymentAmount = 2124m });

            return harness;
        }

        /// <summary>
        /// Posts the data in the app's envelope (with the envelope's other fields given) with the
        /// owner's session token and answers the reply.
        /// </summary>
        private static async Task<JObject> CallAsync(JobHarness harness, string path, object data, JObject envelope = null)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken(OwnerId));
            // With no envelope given a fresh one is made; a given one is changed in place, and
            // BusinessId and Data overwrite anything it held under those keys.
            envelope ??= new JObject();
            envelope["BusinessId"] = BusinessId;
            envelope["Data"] = JToken.FromObject(data);
            var response = await client.PostAsync(harness.Server.Url + path, new StringContent(envelope.ToString(), Encoding.UTF8, "application/json"));

            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
