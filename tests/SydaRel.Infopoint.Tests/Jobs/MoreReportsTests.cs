/*
 * Drives two report screens on the phone against seeded server data and checks the text they
 * render and download. Each test starts a fresh harness, seeds businesses, owners and visits dated
 * from last month, logs in through LogIn, then reaches the report through ReportsTests.OpenReport
 * and ReportsTests.PickLastMonth. Report pages are read from the single "web" element once it
 * shows a total row. Downloads are read from the phone's output after a mark taken just before the
 * tap, so earlier output cannot satisfy the check. Seed has to run before SeedSale or SeedJobcard,
 * because those reuse the "br-" branch id it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views.Reports;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The staff performance report of a barber's shop and an enterprise admin's all-business
    /// jobcard report, from the Settings tab on the phone against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class MoreReportsTests
    {
        /// <summary>
        /// Midnight on the first day of the previous month, local time. On the 15th of March this
        /// is the 1st of February, and in January AddMonths rolls back into December of the year
        /// before. It is computed once, when the class loads.
        /// </summary>
        private static readonly DateTime LastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

        [Fact]
        public async Task TheStaffReportCountsLastMonthsServicesPerStaffMember()
        {
            await using var harness = await JobHarness.StartServerAsync();
            Seed(harness, "biz-barber", BusinessCategories.Barber, "5550119001", enterpriseAdmin: false);
            // Both of these sales fall inside last month, while v-old falls in the month before,
            // so v-old must not count anywhere below.
            SeedSale(harness, "biz-barber", "v-1", LastMonth.AddDays(3).AddHours(10), ("Haircut", 1, 30m, "Ana"), ("Beard trim", 1, 15m, "Ben"));
            SeedSale(harness, "biz-barber", "v-2", LastMonth.AddDays(9).AddHours(10), ("Haircut", 2, 60m, "Ana"));
            SeedSale(harness, "biz-barber", "v-old", LastMonth.AddMonths(-1).AddDays(9).AddHours(10), ("Haircut", 1, 30m, "Ana"));
            var phone = LogIn(harness, "5550119001");

            ReportsTests.OpenReport(phone, "Employee");
            ReportsTests.PickLastMonth(phone, phone.WaitForPage<ReportsStaffPerformancePage>());
            phone.Tap("Show Report");
            var page = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("Total |"))).Elements.Single(e => e.Kind == "web").Text;
            // Ana has two haircut lines, quantities 1 and 2 at 30 and 60, giving 3 services worth
            // 90. Ben's single trim gives 1 and 15, and together they make 4 and 105.
            Assert.Contains("Ana | 3 | 90.00", page);
            Assert.Contains("Ben | 1 | 15.00", page);
            Assert.Contains("Total | 4 | 105.00", page);

            phone.Tap(phone.ReadScreen().Find("Detailed", "radio"));
            // The mark is taken before Download so that only output written after it is searched.
            var mark = phone.OutputMark;
            phone.Tap("Download");
            var printed = ReportsTests.WaitForOutput(phone, mark, "Total |");
            Assert.Contains("INV-v-2 | Ana | Haircut | 2 | 60.00", printed);
            Assert.DoesNotContain("INV-v-old", printed);
        }

        [Fact]
        public async Task TheAllBusinessJobcardReportHoldsTheEnterprisesJobcardsOfLastMonth()
        {
            await using var harness = await JobHarness.StartServerAsync();
            Seed(harness, "biz-north", BusinessCategories.Automobile, "5550119002", enterpriseAdmin: true);
            Seed(harness, "biz-south", BusinessCategories.Automobile, "5550119003", enterpriseAdmin: false);
            // biz-other belongs to another enterprise, so its jobcard of 999 must stay out of the
            // ENT-9 admin's report.
            Seed(harness, "biz-other", BusinessCategories.Automobile, "5550119004", enterpriseAdmin: false, enterpriseId: "ENT-OTHER");
            SeedJobcard(harness, "biz-north", "jc-n1", LastMonth.AddDays(2), "WorkInProgress", 200m);
            SeedJobcard(harness, "biz-south", "jc-s1", LastMonth.AddDays(5), "Completed", 300m);
            // jc-s2 is dated in the month before last and falls outside the range picked below.
            SeedJobcard(harness, "biz-south", "jc-s2", LastMonth.AddMonths(-1).AddDays(5), "Completed", 50m);
            SeedJobcard(harness, "biz-other", "jc-o1", LastMonth.AddDays(5), "Completed", 999m);
            var phone = LogIn(harness, "5550119002");
            // An enterprise admin picks the business and branch first.
            var businesses = phone.WaitForText("Select Business");
            // Taps the first tappable element listed after the business's name label.
            phone.Tap(businesses.Elements.First(e => e.Kind == "tap" && e.Number > businesses.Find("Garage biz-north").Number));
            // Waits until the app's root page is the main page, so the picker has finished before
            // the Settings tab is used.
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is SydaRel.Infopoint.Mobile.Views.MainPage);

            // The page loads today's report first (none today), then the range is picked.
            ReportsTests.OpenReport(phone, "Job Cards");
            phone.WaitForPage<AllBusinessJobcardsReportPage>();
            // Waiting for the empty "0 jobcards" result means the range is picked only after
            // today's report has loaded, and that screen gives PickLastMonth its range field.
            ReportsTests.PickLastMonth(phone, phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("0 jobcards"))));
            var page = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("2 jobcards"))).Elements.Single(e => e.Kind == "web").Text;
            Assert.Contains("Garage biz-north | ", page);
            Assert.Contains("JC-jc-s1 | Customer of jc-s1 | Completed | 300.00", page);
            // jc-n1's 200 plus jc-s1's 300 gives 500 over 2 jobcards. jc-s2 (month before last)
            // and jc-o1 (other enterprise) are left out.
            Assert.Contains("Total |  | 2 jobcards |  |  | 500.00", page);

            // The In Progress filter keeps only jc-n1, the WorkInProgress jobcard, so the count is
            // 1 and the total 200.
            phone.Tap(phone.ReadScreen().Find("In Progress", "radio"));
            page = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("1 jobcards"))).Elements.Single(e => e.Kind == "web").Text;
            Assert.Contains("JC-jc-n1", page);
            Assert.Contains("Total |  | 1 jobcards |  |  | 200.00", page);
        }

        /// <summary>
        /// Launches the app, logs in through the saved-login flow under +1, and returns the phone
        /// once "Main Road" is on screen; every seeded branch carries that name.
        /// </summary>
        private static Phone.StandInPhone LogIn(JobHarness harness, string mobile)
        {
            harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", mobile);
            harness.Phone.WaitForText("Main Road");
            return harness.Phone;
        }

        /// <summary>
        /// A business of the enterprise ENT-9 (unless another is given) with one USA branch and its
        /// owner, and the staff Ana and Ben.
        /// </summary>
        private static void Seed(JobHarness harness, string businessId, BusinessCategories category, string mobile, bool enterpriseAdmin, string enterpriseId = "ENT-9")
        {
            harness.Seed(new BusinessEntity
            {
                Id = businessId,
                BusinessId = businessId,
                CompanyName = "Garage " + businessId,
                Category = category,
                AuthMode = AuthModes.OTP,
                EnterpriseId = enterpriseId,
                EnterpriseCode = enterpriseId + "-CODE",
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-" + businessId, BranchName = "Main Road", CountryCode = "+1", Country = "US" } }
            });
            // The owner shares the business's branch id and enterprise id, and its mobile number
            // is the one later passed to LogIn.
            harness.Seed(new UserProfile { Id = "user-" + businessId, BusinessId = businessId, BranchId = "br-" + businessId, FirstName = "Kim", UserName = "Kim Owner", CountryCode = "+1", MobileNumber = mobile, Role = UserRoles.SuperDealer, Active = true, IsEnterpriseAdmin = enterpriseAdmin, EnterpriseId = enterpriseId });
        }

        /// <summary>
        /// Seeds one paid visit at the business's branch. Each tuple becomes one service item with
        /// its quantity, total price and a single staff member, and Spend is the sum of the
        /// amounts, e.g. 30 + 15 = 45 for v-1. The local paid time is stored in UTC.
        /// </summary>
        private static void SeedSale(JobHarness harness, string businessId, string visitId, DateTime paidLocal, params (string Service, int Quantity, decimal Amount, string Staff)[] items)
        {
            harness.Seed(new CustomerVisit
            {
                Id = visitId,
                BusinessId = businessId,
                BranchId = "br-" + businessId,
                CustomerName = "Customer of " + visitId,
                InvoiceNumber = "INV-" + visitId,
                PaidDT = paidLocal.ToUniversalTime(),
                Paid = true,
                Spend = items.Sum(i => i.Amount),
                ServiceItems = items.Select(i => new ServiceItem { Description = i.Service, Quantity = i.Quantity, TotalPrice = i.Amount, Service = true, ServiceItemStaffs = new List<ServiceItemStaff> { new ServiceItemStaff { Id = "staff-" + i.Staff, Name = i.Staff } } }).ToList()
            });
        }

        /// <summary>
        /// Seeds a jobcard checked in at 10:00 local on the given day, stored in UTC, with its
        /// status string and spend. No service items or technician are set.
        /// </summary>
        private static void SeedJobcard(JobHarness harness, string businessId, string id, DateTime checkedInLocal, string status, decimal spend)
        {
            harness.Seed(new CustomerVisit
            {
                Id = id,
                BusinessId = businessId,
                BranchId = "br-" + businessId,
                VisitType = VisitType.Jobcard,
                JobcardNumber = "JC-" + id,
                CustomerName = "Customer of " + id,
                CheckIn = checkedInLocal.AddHours(10).ToUniversalTime(),
                Spend = spend,
                Status = status
            });
        }
    }
}
