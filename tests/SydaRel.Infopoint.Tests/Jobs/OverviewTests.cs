/*
 * Exercises the dashboard and the business and branch pickers end to end. Each test seeds
 * businesses and paid visits through SeedBusiness and SeedVisit, logs in with the number
 * SeedBusiness returns, and reads figures off the screen. Screen reading goes through
 * ElementAfter, which finds a label by its text and returns the next element of a given kind;
 * FigureAfter, TextAfter and AmountAfter are all built on it. Dates are local and seeded relative
 * to today or to the first day of last month, so the expected figures hold whatever day the tests
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The dashboard (the Overview tab) and the business and branch pickers, on the phone against
    /// the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class OverviewTests
    {
        /// <summary>
        /// The dialling code used for every seeded branch and owner and for every login here.
        /// </summary>
        private const string CountryCode = "+1";

        [Fact]
        public async Task TheDashboardShowsTheFiguresOfTheChosenDatesAndTheirRevenueByProduct()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", ("br-main", "Bloom Main Street"));
            var lastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);
            // Only v-today falls on today, so arrival shows 1 visit and $45. v-older, in the month
            // before last, lies outside every range used.
            SeedVisit(harness, "biz-bloom", "br-main", "v-today", DateTime.Today.AddHours(12), ("Haircut", 45m));
            SeedVisit(harness, "biz-bloom", "br-main", "v-early", lastMonth.AddDays(4).AddHours(11), ("Haircut", 40m), ("Shampoo", 25m));
            SeedVisit(harness, "biz-bloom", "br-main", "v-late", lastMonth.AddDays(19).AddHours(15), ("Colouring", 120m));
            SeedVisit(harness, "biz-bloom", "br-main", "v-older", lastMonth.AddMonths(-1).AddDays(9).AddHours(10), ("Colouring", 500m));

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);

            // Today's figures on arrival.
            var screen = phone.WaitForText("Bloom Main Street");
            Assert.Equal("1", FigureAfter(screen, "Visits"));
            Assert.Equal("$45", FigureAfter(screen, "Revenue"));

            // Last month, picked as a range on the calendar: two visits, 185 in all.
            phone.Tap(ElementAfter(screen, "Date Range", "button"));
            screen = phone.WaitForText(DateTime.Today.ToString("MMMM yyyy"));
            phone.Tap(screen.Find("<", "button"));
            screen = phone.WaitForText(lastMonth.ToString("MMMM yyyy"));
            // Tapping day 1 and then the month's last day (for example 30 in a 30-day month) picks
            // the whole month as the range.
            phone.Tap(screen.Find("1", "button"));
            screen = phone.ReadScreen();
            phone.Tap(screen.Find(DateTime.DaysInMonth(lastMonth.Year, lastMonth.Month).ToString(), "button"));
            // v-early (40 + 25 = 65) and v-late (120) make 2 visits and $185.
            screen = phone.WaitUntil(s => FigureAfter(s, "Visits") == "2");
            Assert.Equal("$185", FigureAfter(screen, "Revenue"));
            Assert.False(screen.Shows(lastMonth.ToString("MMMM yyyy")), "The calendar should close once the range is complete.");

            // The revenue of that range by product, computed from the visits the server returns.
            phone.Tap(screen.Find("Revenue", "label"));
            screen = phone.WaitForText("Colouring");
            // Product is the selected grouping when the breakdown opens. Each seeded line is its
            // own product, because SeedVisit derives the product id from the description.
            Assert.Equal(new[] { "(o) Product", "( ) Category", "( ) Department" }, screen.Elements.Where(element => element.Kind == "radio").Select(element => element.Text));
            Assert.Equal("$120.00", AmountAfter(screen, "Colouring"));
            // Only v-early's haircut counts here, since today's $45 haircut is outside the range.
            Assert.Equal("$40.00", AmountAfter(screen, "Haircut"));
            Assert.Equal("$25.00", AmountAfter(screen, "Shampoo"));
            phone.Tap(screen.Find("Close", "button"));
            phone.WaitUntil(s => !s.Shows("Colouring") && s.Shows("Bloom Main Street"));
        }

        [Fact]
        public async Task APlatformAdminPicksABusinessAndGetsItsDashboard()
        {
            // The server is started with this full number, and the same number then logs in under
            // +1 with no owner seeded for it. The screen that follows lists every seeded business
            // with its branches.
            await using var harness = await JobHarness.StartServerAsync("+15550001111");
            SeedBusiness(harness, "biz-bloom", "Bloom Salon", ("br-main", "Bloom Main Street"));
            SeedBusiness(harness, "biz-crest", "Crest Cycles", ("br-dock", "Crest Dockside"), ("br-hill", "Crest Hilltop"));
            SeedVisit(harness, "biz-crest", "br-hill", "v-hill", DateTime.Today, ("Tune-up", 80m));
            SeedVisit(harness, "biz-crest", "br-dock", "v-dock", DateTime.Today, ("Tyre", 30m));

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, "5550001111");

            var screen = phone.WaitForText("Crest Cycles");
            Assert.True(screen.Shows("Bloom Salon"), screen.Text);
            phone.Tap(screen.Find("Crest Hilltop"));

            // Waits for the Overview of the chosen branch with the business list gone. Only v-hill
            // counts at that branch, not v-dock's $30.
            screen = phone.WaitUntil(s => s.Shows("Overview") && s.Shows("Crest Hilltop") && !s.Shows("Bloom Salon"));
            Assert.Equal("1", FigureAfter(screen, "Visits"));
            Assert.Equal("$80", FigureAfter(screen, "Revenue"));
        }

        [Fact]
        public async Task SwitchingTheBranchShowsThatBranchsFigures()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-crest", "Crest Cycles", ("br-dock", "Crest Dockside"), ("br-hill", "Crest Hilltop"));
            SeedVisit(harness, "biz-crest", "br-dock", "v-dock", DateTime.Today, ("Tyre", 30m));
            SeedVisit(harness, "biz-crest", "br-hill", "v-hill-1", DateTime.Today, ("Tune-up", 80m));
            SeedVisit(harness, "biz-crest", "br-hill", "v-hill-2", DateTime.Today, ("Chain", 15m));

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            // The owner starts on br-dock, the first branch passed to SeedBusiness, so only
            // v-dock's $30 shows.
            var screen = phone.WaitForText("Crest Dockside");
            Assert.Equal("$30", FigureAfter(screen, "Revenue"));

            // The button showing the current branch's name opens the branch picker.
            phone.Tap(screen.Find("Crest Dockside", "button"));
            screen = phone.WaitForText("Crest Hilltop");
            phone.Tap(screen.Find("Crest Hilltop"));

            // Hilltop has two visits today, 80 + 15 = 95.
            screen = phone.WaitUntil(s => s.Find("Crest Hilltop", "button") != null && FigureAfter(s, "Visits") == "2");
            Assert.Equal("$95", FigureAfter(screen, "Revenue"));
        }

        [Fact]
        public async Task LoggingOutFromTheDashboardEndsTheSessionAndShowsTheLoginPage()
        {
            await using var harness = await JobHarness.StartServerAsync();
            var owner = SeedBusiness(harness, "biz-bloom", "Bloom Salon", ("br-main", "Bloom Main Street"));

            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, CountryCode, owner);
            var screen = phone.WaitForText("Bloom Main Street");

            phone.Tap(screen.Find("Logout", "button"));
            // Logout asks for confirmation, and answering OK ends the session.
            phone.WaitForDialog();
            phone.Answer("OK");

            screen = phone.WaitUntil(s => s.Page?.GetType().Name == "LoginPage");
            Assert.False(screen.Shows("Bloom Main Street"));
            // The server store holds a login activity for the owner, and after logout it must
            // carry a LoggedOutOn value.
            var activity = harness.Server.Store.All(nameof(LoginActivity)).Single(a => a.Value<string>("UserId") == "user-biz-bloom");
            Assert.NotNull(activity["LoggedOutOn"]);
            // Invoke runs the secure-storage read on the phone's own loop and hands back its task,
            // which is awaited on the next line. A null DeviceInformation shows the saved session
            // was cleared on the phone too.
            var savedSession = phone.Loop.Invoke(() => Utils.GetSecureAsync<DeviceInformation>());
            Assert.Null(await savedSession);
        }

        /// <summary>
        /// A business with a paid-up subscription, its branches in the US, and an owner (a super
        /// dealer, who sees every figure and may switch branches) whose mobile number is returned.
        /// </summary>
        private static string SeedBusiness(JobHarness harness, string businessId, string companyName, params (string Id, string Name)[] branches)
        {
            harness.Seed(new BusinessEntity
            {
                Id = businessId,
                BusinessId = businessId,
                CompanyName = companyName,
                Category = BusinessCategories.Salon,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                BranchLocations = branches.Select(branch => new BranchLocation
                {
                    BranchId = branch.Id,
                    BranchName = branch.Name,
                    CountryCode = CountryCode,
                    City = "Springfield"
                }).ToList()
            });

            // The number depends only on the business id, so the same id always gives the same
            // owner number. The hash starts at 17 and, for each character, is multiplied by 31 and
            // has the character added. It is then made non-negative, reduced below 10,000,000 and
            // padded to seven digits after 555. For an id "a" this is 17 × 31 + 97 = 624, giving
            // 5550000624.
            var mobileNumber = "555" + (Math.Abs(businessId.Aggregate(17, (hash, letter) => hash * 31 + letter)) % 10000000).ToString("D7");
            // The owner is placed at the first branch listed, which is where the dashboard opens.
            // At least one branch must be passed, or branches[0] throws.
            harness.Seed(new UserProfile
            {
                Id = "user-" + businessId,
                BusinessId = businessId,
                BranchId = branches[0].Id,
                FirstName = "Sam",
                UserName = "Sam Owner",
                CountryCode = CountryCode,
                MobileNumber = mobileNumber,
                Role = UserRoles.SuperDealer,
                Active = true
            });

            return mobileNumber;
        }

        /// <summary>
        /// A paid cash visit at the branch, checked in at the given local time, one service item
        /// (its own product) per line.
        /// </summary>
        private static void SeedVisit(JobHarness harness, string businessId, string branchId, string visitId, DateTime checkedInLocal, params (string Description, decimal Price)[] lines)
        {
            // Spend, cash payment and paid amount all take this sum of the line prices, e.g. 40 +
            // 25 = 65 for v-early.
            var total = lines.Sum(line => line.Price);
            // The local check-in time is stored in UTC, with checkout thirty minutes later. Each
            // line becomes one service item of quantity 1 whose product id is "product-" plus the
            // lower-cased description.
            harness.Seed(new CustomerVisit
            {
                Id = visitId,
                BusinessId = businessId,
                BranchId = branchId,
                CustomerId = "customer-" + visitId,
                CustomerName = "Customer of " + visitId,
                CheckIn = checkedInLocal.ToUniversalTime(),
                CheckOut = checkedInLocal.ToUniversalTime().AddMinutes(30),
                Spend = total,
                CashPayment = total,
                PaidAmount = total,
                Paid = true,
                Status = "Delivered",
                ServiceItems = lines.Select(line => new ServiceItem
                {
                    ProductId = "product-" + line.Description.ToLowerInvariant(),
                    Description = line.Description,
                    Quantity = 1,
                    Price = line.Price,
                    TotalPrice = line.Price,
                    Service = true
                }).ToList()
            });
        }

        /// <summary>
        /// The value shown under a figure's title on the dashboard (the next label after it).
        /// </summary>
        private static string FigureAfter(Screen screen, string title)
        {
            return TextAfter(screen, title);
        }

        private static string TextAfter(Screen screen, string text)
        {
            // Returns null when no label has that text, or when no label follows it.
            return ElementAfter(screen, text, "label")?.Text;
        }

        /// <summary>
        /// The first amount shown after the label with this text (a row's revenue after its
        /// description and quantity).
        /// </summary>
        private static string AmountAfter(Screen screen, string text)
        {
            var label = ElementAfter(screen, text, "label");
            // Skips one element fewer than ElementAfter, so the search starts at the matched label
            // itself. That label's text does not start with "$", so the first dollar label after
            // it is returned, passing over the quantity between them.
            return label == null ? null : screen.Elements.Skip(label.Number - 1).FirstOrDefault(e => e.Kind == "label" && e.Text.StartsWith("$"))?.Text;
        }

        /// <summary>
        /// The first element of the kind after the label with this text.
        /// </summary>
        private static ScreenElement ElementAfter(Screen screen, string labelText, string kind)
        {
            // Matching ignores case, and only the first label with that text is used.
            var label = screen.Elements.FirstOrDefault(e => e.Kind == "label" && string.Equals(e.Text, labelText, StringComparison.OrdinalIgnoreCase));
            // Skipping label.Number elements starts the search after the label. Null comes back
            // when the label is missing or no element of the kind follows it.
            return label == null ? null : screen.Elements.Skip(label.Number).FirstOrDefault(e => e.Kind == kind);
        }
    }
}
