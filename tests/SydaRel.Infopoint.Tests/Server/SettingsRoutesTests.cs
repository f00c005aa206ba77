/*
 * Runs the server's settings routes over HTTP with xUnit, each test starting its own server
 * through StartAsync, seeded with one business allowed a single branch and its owner. Requests go
 * through CallAsync, which wraps the payload in the app's envelope and signs it with a session
 * token for the chosen user, so each call picks whose rights the server applies. Each test then
 * checks both the JSON reply and what the store holds afterwards. Business routes report failure
 * as top-level Error and ErrorMessage, while account routes answer inside Data.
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
    /// The server's rules behind the settings jobs: the licence a business's own saves cannot
    /// change, who may delete, which logins are free, which enquiries are listed.
    /// </summary>
    public class SettingsRoutesTests
    {
        /// <summary>
        /// Shared by the seed, the envelope and the store lookups, so every call and query targets
        /// the one seeded business.
        /// </summary>
        private const string BusinessId = "biz-crest";
        private const string OwnerId = "user-owner";

        [Fact]
        public async Task TheBusinessesOwnSavesKeepItsLicence()
        {
            // The harness is disposed when the test ends, so no server or store state carries over
            // to another test.
            await using var harness = await StartAsync();
            // The stored entity itself is edited, so the save below sends the seeded values
            // together with the tampered licence fields.
            var business = harness.Server.Store.Typed<BusinessEntity>(BusinessId).Single();
            var subscriptionEnd = business.SubscriptionEndDate;
            business.CompanyName = "Crest Cycles and Repairs";
            // Raising the branch cap, extending the subscription and adding a branch are the
            // licence changes the server is expected to drop.
            business.MaximumAllowedBranches = 50;
            business.SubscriptionEndDate = DateTime.UtcNow.AddYears(10);
            business.BranchLocations.Add(new BranchLocation { BranchId = "009", BranchName = "Smuggled" });

            // The save as a whole succeeds; only the company name is meant to be taken from it.
            var saved = await CallAsync(harness, OwnerId, "/Business/SaveBusiness", business);
            Assert.False(saved.Value<bool>("Error"));

            // A second branch is refused because the cap is still the seeded 1, which shows the
            // raise to 50 was not stored.
            var branch = new BranchLocation { BranchId = "002", BranchName = "Hilltop" };
            var refused = await CallAsync(harness, OwnerId, "/Business/SaveBranch", new BranchRequest { BusinessId = BusinessId, Branch = branch });
            Assert.True(refused.Value<bool>("Error"));
            Assert.Contains("may have 1 branch", refused.Value<string>("ErrorMessage"));

            var stored = harness.Server.Store.Typed<BusinessEntity>(BusinessId).Single();
            Assert.Equal("Crest Cycles and Repairs", stored.CompanyName);
            // Compares the branch cap and the subscription end in one tuple, both against their
            // seeded values.
            Assert.Equal((1, subscriptionEnd), (stored.MaximumAllowedBranches, stored.SubscriptionEndDate));
            // Only the seeded branch "001" remains; the smuggled "009" was not stored.
            Assert.Equal(new[] { "001" }, stored.BranchLocations.Select(b => b.BranchId));
        }

        [Fact]
        public async Task OnlyAPlatformAdminDeletesABranchOrABusinessAndTheLastBranchStays()
        {
            // The given mobile makes the server treat that user as a platform admin.
            await using var harness = await StartAsync("+15550001111");
            var adminId = harness.Server.Store.FindUserByMobile("+15550001111", null).Value<string>("Id");
            var mainBranch = new BranchRequest { BusinessId = BusinessId, Branch = new BranchLocation { BranchId = "001" }, Delete = true };

            // The owner is refused on both routes before the server looks at what would be
            // deleted.
            Assert.Contains("platform admin", (await CallAsync(harness, OwnerId, "/Business/DeleteBranch", mainBranch)).Value<string>("ErrorMessage"));
            Assert.Contains("platform admin", (await CallAsync(harness, OwnerId, "/Business/DeleteBusiness", BusinessId)).Value<string>("ErrorMessage"));
            // The admin passes the rights check but "001" is the business's only branch, so it is
            // kept.
            Assert.Contains("keep one branch", (await CallAsync(harness, adminId, "/Business/DeleteBranch", mainBranch)).Value<string>("ErrorMessage"));
            Assert.Single(harness.Server.Store.All(nameof(BusinessEntity)));
        }

        [Fact]
        public async Task ANewUsersLoginMustBeFreeAndTheOwnerCannotBeDeleted()
        {
            await using var harness = await StartAsync();
            // The Id is new, but the email matches the owner's apart from letter case, and the
            // test expects that login to count as taken.
            var taken = new UserProfile { Id = "dana@crest.example", BusinessId = BusinessId, FirstName = "Dana", EmailId = "OWNER@crest.example", LogInWith = LoginTypes.Email, Role = UserRoles.Operator };

            var answer = await CallAsync(harness, OwnerId, "/Account/SaveUser", new UserProfileRequest { BusinessId = BusinessId, User = taken, UserId = taken.Id, NewUser = true });
            Assert.False(answer["Data"].Value<bool>("Success"));

            // Single holds because the refused user was never stored.
            var owner = harness.Server.Store.Typed<UserProfile>(BusinessId).Single();
            var deleted = await CallAsync(harness, OwnerId, "/Account/DeleteUser", owner);
            Assert.False(deleted["Data"].Value<bool>("CanDelete"));
            Assert.Single(harness.Server.Store.Typed<UserProfile>(BusinessId));
        }

        [Fact]
        public async Task TheEnquiriesListHoldsThePeriodsOpenOnes()
        {
            await using var harness = await StartAsync();
            // Of the four enquiries only "enq-open" qualifies: "enq-cleared" is cleared, "enq-old"
            // at 20 days falls outside the 7-day period, and "enq-other" belongs to another
            // business.
            harness.Seed(new CustomerEnquiry { Id = "enq-open", BusinessId = BusinessId, Name = "Open", CreatedDT = DateTime.UtcNow.AddDays(-2) });
            harness.Seed(new CustomerEnquiry { Id = "enq-cleared", BusinessId = BusinessId, Name = "Cleared", IsCleared = true, CreatedDT = DateTime.UtcNow.AddDays(-2) });
            harness.Seed(new CustomerEnquiry { Id = "enq-old", BusinessId = BusinessId, Name = "Old", CreatedDT = DateTime.UtcNow.AddDays(-20) });
            harness.Seed(new CustomerEnquiry { Id = "enq-other", BusinessId = "biz-other", Name = "Other", CreatedDT = DateTime.UtcNow.AddDays(-2) });

            var answer = await CallAsync(harness, OwnerId, "/Business/GetCustomerEnquiry", new GetCustomerEnquiryRequest { StartDate = DateTime.UtcNow.AddDays(-7), EndDate = DateTime.UtcNow });

            Assert.Equal(new[] { "enq-open" }, answer["Data"]["CustomerEnquiries"].Select(e => e.Value<string>("Id")));
        }

        /// <summary>
        /// A server with a one-branch business within its subscription and its owner.
        /// </summary>
        private static async Task<JobHarness> StartAsync(params string[] adminMobiles)
        {
            // The mobiles are passed on so a test can ask for platform admins; with none given, no
            // caller is an admin.
            var harness = await JobHarness.StartServerAsync(adminMobiles);
            // MaximumAllowedBranches of 1 with one existing branch leaves no room, which the
            // branch tests rely on.
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Crest Cycles",
                Currency = "USD",
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(90),
                MaximumAllowedBranches = 1,
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "001", BranchName = "Dockside", CountryCode = "+1" } }
            });
            harness.Seed(new UserProfile { Id = OwnerId, BusinessId = BusinessId, BranchId = "001", FirstName = "Owen", EmailId = "owner@crest.example", LogInWith = LoginTypes.Email, Role = UserRoles.Owner, Active = true });

            return harness;
        }

        /// <summary>
        /// Posts the data in the app's envelope with the user's session token and answers the reply.
        /// </summary>
        private static async Task<JObject> CallAsync(JobHarness harness, string userId, string path, object data)
        {
            using var client = new HttpClient();
            // A new token is issued for each call, so one test can post as the owner and then as
            // the admin.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken(userId));
            // When data is a plain string, as with DeleteBusiness, Data becomes that string value
            // rather than an object.
            var envelope = new JObject { ["BusinessId"] = BusinessId, ["Data"] = JToken.FromObject(data) };
            var response = await client.PostAsync(harness.Server.Url + path, new StringContent(envelope.ToString(), Encoding.UTF8, "application/json"));

            // The body is parsed whatever the status code, so a reply that is not a JSON object
            // makes the test fail here.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
