/*
 * Drives the expense and report routes over HTTP against a JobHarness server, with each caller
 * authenticated by a session token issued for a seeded user. SeedBusiness gives every business one
 * branch "br-" plus its id and one user "user-" plus its id, and the tests build clients and
 * requests from those names. PostAsync wraps each payload in the BusinessId/Data envelope the
 * routes read. The tests then inspect both the JSON reply and the harness store.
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
    /// The server's rules behind the expense and all-business jobcard jobs: the days an expense
    /// list holds, whose expenses a user may void, whose jobcards the enterprise report holds.
    /// </summary>
    public class ExpenseAndReportRoutesTests
    {
        [Fact]
        public async Task TheExpenseListHoldsBothDaysOfItsRangeAndAVoidStaysInTheCallersBusiness()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusiness(harness, "biz-a", "ENT-1", enterpriseAdmin: false);
            SeedBusiness(harness, "biz-b", "ENT-1", enterpriseAdmin: false);
            // The range runs from midnight on 5 March to 23:59:59 on 7 March UTC. e-after sits one
            // second past the end, and e-other is inside the range but belongs to biz-b, so only
            // e-first and e-last may come back.
            var start = new DateTime(2026, 3, 5, 0, 0, 0, DateTimeKind.Utc);
            var end = new DateTime(2026, 3, 7, 23, 59, 59, DateTimeKind.Utc);
            foreach (var (id, business, date) in new[] { ("e-first", "biz-a", start), ("e-last", "biz-a", end), ("e-after", "biz-a", end.AddSeconds(1)), ("e-other", "biz-b", start) })
            {
                harness.Seed(new Expense { Id = id, BusinessId = business, BranchId = "br-" + business, ExpenseDateUtc = date, Amount = 10, Status = ExpenseStatus.Active });
            }

            using var client = Client(harness, "user-biz-a");
            // Both dates go into the query string in UTC with milliseconds and a Z suffix.
            var listed = JObject.Parse(await client.GetStringAsync($"{harness.Server.Url}/Expense/GetExpenseListByDateFilter?businessId=biz-a&branchId=br-biz-a&expenseStartDate={start:yyyy-MM-ddTHH:mm:ss.fffZ}&expenseEndDate={end:yyyy-MM-ddTHH:mm:ss.fffZ}"));
            // Ids are sorted before comparing, so the order the route lists them in does not
            // matter.
            Assert.Equal(new[] { "e-first", "e-last" }, listed["Data"]["ExpenseList"].Select(e => e.Value<string>("Id")).OrderBy(i => i));

            // The biz-a user tries to void biz-b's expense. The reply must report nothing saved,
            // and the stored expense must still be Active.
            var voided = await PostAsync(client, harness, "biz-a", "/Expense/SaveExpense", new ExpenseRequest { ExpenseId = "e-other", Status = ExpenseStatus.Void });
            Assert.False(voided["Data"].Value<bool>("IsResponseSaved"));
            Assert.Equal(ExpenseStatus.Active, harness.Server.Store.Typed<Expense>("biz-b").Single().Status);
        }

        [Fact]
        public async Task TheAllBusinessJobcardReportIsForTheEnterprisesAdminAndPaymentPendingMeansCompleted()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // biz-a is the admin of ENT-1, biz-b an ordinary member of ENT-1, and biz-c the admin
            // of a different enterprise.
            SeedBusiness(harness, "biz-a", "ENT-1", enterpriseAdmin: true);
            SeedBusiness(harness, "biz-b", "ENT-1", enterpriseAdmin: false);
            SeedBusiness(harness, "biz-c", "ENT-2", enterpriseAdmin: true);
            var day = new DateTime(2026, 3, 5, 10, 0, 0, DateTimeKind.Utc);
            // ENT-1 holds jc-1 and jc-3 as Completed, jc-2 as Closed and jc-4 in progress; jc-5
            // belongs to ENT-2. A Completed filter must take in jc-2 as well, giving three, while
            // jc-4 and jc-5 stay out.
            foreach (var (id, business, status) in new[] { ("jc-1", "biz-a", "Completed"), ("jc-2", "biz-b", "Closed"), ("jc-3", "biz-b", "Completed"), ("jc-4", "biz-a", "WorkInProgress"), ("jc-5", "biz-c", "Completed") })
            {
                harness.Seed(new CustomerVisit { Id = id, BusinessId = business, BranchId = "br-" + business, VisitType = VisitType.Jobcard, JobcardNumber = "JC-" + id, CheckIn = day, Spend = 100, Status = status });
            }

            // The window runs from midnight of the check-in day to the next midnight, so every
            // seeded jobcard falls inside it and only status and enterprise filter them.
            var request = new AllJobcardsReportRequest { EnterpriseId = "ENT-1", Status = "Completed", StartDT = day.Date, EndDT = day.Date.AddDays(1) };
            using var admin = Client(harness, "user-biz-a");
            // Data holds the report as HTML text, so the checks search it for the header cell and
            // the jobcard number.
            var report = (await PostAsync(admin, harness, "biz-a", "/Reports/AllJobcardsReport", request)).Value<string>("Data");
            Assert.Contains("<th>3 jobcards</th>", report);
            Assert.DoesNotContain("JC-jc-4", report);

            // The same ENT-1 request must set Error both for the admin of ENT-2 and for a
            // non-admin member of ENT-1.
            using var otherEnterprise = Client(harness, "user-biz-c");
            Assert.True((await PostAsync(otherEnterprise, harness, "biz-c", "/Reports/AllJobcardsReport", request)).Value<bool>("Error"));
            using var notAdmin = Client(harness, "user-biz-b");
            Assert.True((await PostAsync(notAdmin, harness, "biz-b", "/Reports/AllJobcardsReport", request)).Value<bool>("Error"));
        }

        private static void SeedBusiness(JobHarness harness, string businessId, string enterpriseId, bool enterpriseAdmin)
        {
            harness.Seed(new BusinessEntity { Id = businessId, BusinessId = businessId, CompanyName = "Shop " + businessId, EnterpriseId = enterpriseId, BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-" + businessId, BranchName = "Main" } } });
            harness.Seed(new UserProfile { Id = "user-" + businessId, BusinessId = businessId, BranchId = "br-" + businessId, FirstName = "Owner", Active = true, IsEnterpriseAdmin = enterpriseAdmin, EnterpriseId = enterpriseId });
        }

        private static HttpClient Client(JobHarness harness, string userId)
        {
            var client = new HttpClient();
            // The token is issued in-process by the server's own token service, so no login route
            // is called.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", harness.Server.Context.Tokens.IssueSessionToken(userId));
            return client;
        }

        /// <summary>
        /// Posts the data in the app's envelope and answers the reply.
        /// </summary>
        private static async Task<JObject> PostAsync(HttpClient client, JobHarness harness, string businessId, string path, object data)
        {
            var envelope = new JObject { ["BusinessId"] = businessId, ["Data"] = JToken.FromObject(data) };
            var response = await client.PostAsync(harness.Server.Url + path, new StringContent(envelope.ToString(), Encoding.UTF8, "application/json"));
            // The reply is parsed whatever its HTTP status, so a refusal is read from its JSON
            // rather than raising.
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
