/*
 * Sends status changes to /Payment/UpdateVisitStatus as the seeded branch admin, then checks the
 * stored jobcards and the SMS outbox. StartAsync seeds one business, its owner, one customer pass
 * and five visits of that customer, each set up to meet one rule. ChangeStatusAsync posts a single
 * change and returns the reply's Data text: empty on success, a message on refusal. Refusals also
 * come back with Error false, so the tests tell outcomes apart by that text alone.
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
    /// The status changes the server allows a jobcard (what the visit list's status popup sends),
    /// and the SMS that tells the customer.
    /// </summary>
    public class JobcardRoutesTests
    {
        /// <summary>
        /// Every seeded record and every request uses this business and owner, so the owner's token
        /// covers all five visits.
        /// </summary>
        private const string BusinessId = "biz-garage";
        private const string OwnerId = "user-owner";

        [Fact]
        public async Task AnOpenJobcardMovesThroughAssignedInProgressAndCompletedAndTheCustomerIsTold()
        {
            await using var harness = await StartAsync();
            // The steps follow the order Assigned, WorkInProgress, Completed. The middle step has
            // SendNotification false, so exactly two messages reach the customer.
            Assert.Equal(string.Empty, await ChangeStatusAsync(harness, "visit-open", VisitStatuses.Assigned, 0, true));
            Assert.Equal(string.Empty, await ChangeStatusAsync(harness, "visit-open", VisitStatuses.WorkInProgress, 0, false));
            // Only the completion carries a reading, and 15230 must land on the vehicle details as
            // KmDrivenOut.
            Assert.Equal(string.Empty, await ChangeStatusAsync(harness, "visit-open", VisitStatuses.Completed, 15230, true));

            var jobcard = harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single(v => v.Id == "visit-open");
            Assert.Equal(VisitStatuses.Completed.ToString(), jobcard.Status);
            Assert.Equal(15230, jobcard.VehicleDetails.KmDrivenOut);
            // The recipient is the pass's +91 code joined to its mobile number. Each text names
            // the company, the jobcard number and the vehicle number, in the order the changes
            // were made.
            Assert.Equal(
                new[] { "Rao Motors: jobcard JC00001 for KA01AB1234 is now assigned.", "Rao Motors: jobcard JC00001 for KA01AB1234 is now completed." },
                harness.Server.Outbox.Where(m => m.Recipient == "+919000000013").Select(m => m.Text));
        }

        [Fact]
        public async Task AFinishedPaidOrVoidedJobcardKeepsItsStatusAndOnlyTheListsStatusesAreSet()
        {
            await using var harness = await StartAsync();
            // Each refused visit meets one rule: a Closed jobcard cannot change, paid and voided
            // ones are fixed, and Closed is not a status this call may set. A Checkout visit is
            // not found as a jobcard.
            Assert.Contains("can no longer change", await ChangeStatusAsync(harness, "visit-closed", VisitStatuses.WorkInProgress, 0, true));
            Assert.Contains("paid", await ChangeStatusAsync(harness, "visit-paid", VisitStatuses.Open, 0, true));
            Assert.Contains("voided", await ChangeStatusAsync(harness, "visit-void", VisitStatuses.Assigned, 0, true));
            Assert.Contains("cannot be set to Closed", await ChangeStatusAsync(harness, "visit-open", VisitStatuses.Closed, 0, true));
            Assert.Contains("not found", await ChangeStatusAsync(harness, "visit-checkout", VisitStatuses.Assigned, 0, true));

            // visit-open must still be Open after its refused change to Closed, and no refusal may
            // send the customer an SMS.
            Assert.Equal(VisitStatuses.Open.ToString(), harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single(v => v.Id == "visit-open").Status);
            Assert.Empty(harness.Server.Outbox.Where(m => m.Recipient == "+919000000013"));
        }

        private static async Task<string> ChangeStatusAsync(JobHarness harness, string visitId, VisitStatuses status, int kmDrivenOut, bool sendNotification)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken(OwnerId));
            // KmDrivenOut and SendNotification go with every change; callers pass zero for steps
            // that carry no reading.
            var request = new UpdateVisitStatusRequest { BusinessId = BusinessId, VisitId = visitId, VisitStatus = status.ToString(), KmDrivenOut = kmDrivenOut, SendNotification = sendNotification };
            var envelope = new JObject { ["BusinessId"] = BusinessId, ["Data"] = JToken.FromObject(request) };
            var response = await client.PostAsync(harness.Server.Url + "/Payment/UpdateVisitStatus", new StringContent(envelope.ToString(), Encoding.UTF8, "application/json"));
            var reply = JObject.Parse(await response.Content.ReadAsStringAsync());
            // Error is false even for refused changes, because the refusal text travels in Data.
            Assert.False(reply.Value<bool>("Error"));

            return reply.Value<string>("Data");
        }

        private static async Task<JobHarness> StartAsync()
        {
            var harness = await JobHarness.StartServerAsync();
            harness.Seed(new BusinessEntity { Id = BusinessId, BusinessId = BusinessId, CompanyName = "Rao Motors", Category = BusinessCategories.Automobile, SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(90), BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", CountryCode = "+91" } } });
            harness.Seed(new UserProfile { Id = OwnerId, BusinessId = BusinessId, BranchId = "br-main", CountryCode = "+91", MobileNumber = "9876500013", FirstName = "Vikram", Active = true, Role = UserRoles.BranchAdmin });
            harness.Seed(new CustomerPass { Id = "pass-arjun", BusinessId = BusinessId, CustomerId = "cus-arjun", UserName = "Arjun Rao", CountryCode = "+91", MobileNumber = "9000000013" });
            // All visits share the customer and vehicle. Each tuple sets the status, paid flag,
            // void flag and visit type. Only visit-open gets JC00001, the number the expected
            // messages name.
            foreach (var (id, status, paid, voided, type) in new[]
            {
                ("visit-open", VisitStatuses.Open, false, false, VisitType.Jobcard),
                ("visit-closed", VisitStatuses.Closed, false, false, VisitType.Jobcard),
                ("visit-paid", VisitStatuses.Completed, true, false, VisitType.Jobcard),
                ("visit-void", VisitStatuses.Open, false, true, VisitType.Jobcard),
                ("visit-checkout", VisitStatuses.Open, false, false, VisitType.Checkout)
            })
            {
                // VoidedDT stays at its default unless the row is voided, so a set VoidedDT is
                // what marks visit-void.
                harness.Seed(new CustomerVisit
                {
                    Id = id, BusinessId = BusinessId, BranchId = "br-main", CustomerId = "cus-arjun", VisitType = type, Status = status.ToString(), Paid = paid,
                    VoidedDT = voided ? DateTime.UtcNow : default, JobcardNumber = id == "visit-open" ? "JC00001" : "JC00009",
                    VehicleDetails = new VehicleDetails { Number = "KA01AB1234", KmDriven = 15000 }
                });
            }

            return harness;
        }
    }
}
