/*
 * Runs each report of the Settings tab against one seeded business and checks the figures on the
 * page, in dialogs, in the server's outbox and in the phone's output. StartWithSalesAsync builds
 * the shared data and logs the owner in: two sales and three expenses in last month, plus one sale
 * and one expense in the month before, which must never count. OpenReport, PickLastMonth and
 * WaitForOutput are internal, so MoreReportsTests uses the same navigation. PickLastMonth depends
 * on LastMonth and on the calendar opening on the current month. Every output check takes
 * OutputMark before the tap that writes, so WaitForOutput reads only newer text.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views.Reports;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The Settings tab's business reports, on the phone against the server stand-in, for a
    /// business with visits, payments and expenses of last month (and some outside it).
    /// </summary>
    [Collection("Phone")]
    public class ReportsTests
    {
        /// <summary>
        /// The business that every seed helper here writes under; its only branch is br-quay.
        /// </summary>
        private const string BusinessId = "biz-harbour";
        private const string OwnerMobile = "5550102030";

        /// <summary>
        /// Midnight on the first day of the previous month, local time. The seed helpers offset
        /// from it by whole days and hours, so every dated row lands clearly inside or outside last
        /// month.
        /// </summary>
        private static readonly DateTime LastMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

        [Fact]
        public async Task AnInvoiceOfLastMonthIsOpenedEmailedAndPrinted()
        {
            await using var harness = await StartWithSalesAsync();
            // A customer pass for v-late's customer id. The receipt mail below still goes to the
            // owner's address.
            harness.Seed(new CustomerPass { Id = BusinessId + "customer-v-late", BusinessId = BusinessId, CustomerId = "customer-v-late", UserName = "Customer of v-late", CountryCode = "+1", MobileNumber = "5550109999" });
            var phone = harness.Phone;

            OpenReport(phone, "Invoice");
            PickLastMonth(phone, phone.WaitForPage<ReportsInvoicePage>());
            // Both sales of last month are listed, and v-older, from the month before, must not
            // be.
            var screen = phone.WaitUntil(s => s.Shows("INV-v-late") && s.Shows("INV-v-early"));
            Assert.False(screen.Shows("INV-v-older"), screen.Text);

            // Nothing ticked: the code asks for an invoice first.
            phone.Tap(screen.Find("Email", "button"));
            Assert.Equal("Please select at least one invoice.", phone.WaitForDialog().Message);
            phone.Answer("OK");

            // The invoice row is a tappable element, and its checkbox is the first check element
            // after it on screen.
            var row = screen.Elements.First(e => e.Kind == "tap" && e.Text.Contains("INV-v-late"));
            phone.Tap(screen.Elements.First(e => e.Kind == "check" && e.Number > row.Number));
            phone.Tap(screen.Find("Email", "button"));
            Assert.Equal("E-mail sent.", phone.WaitForDialog().Message);
            phone.Answer("OK");
            // Exactly one e-mail is sent, for the single ticked invoice of 100.00.
            var email = Assert.Single(harness.Server.Outbox, m => m.Channel == "email");
            Assert.Equal("hana@harbour.example", email.Recipient);
            Assert.Contains("receipt for 100.00", email.Text);

            var mark = phone.OutputMark;
            phone.Tap(screen.Find("PRINT", "button"));
            var printed = WaitForOutput(phone, mark, "Net Amount");
            Assert.Contains("[print] |" + Environment.NewLine + "Harbour Garage", printed);
            // v-late's single service line of $100.00 with no discount, giving a net amount of
            // $100.00.
            Assert.Contains("0 | Service | 1 | $100.00  | $0.00  | $100.00", printed);
            Assert.Contains("Net Amount: $100.00", printed);

            mark = phone.OutputMark;
            // Tapping the row itself writes the invoice's totals to output.
            phone.Tap(row);
            Assert.Contains("Total |  | Discount 0.00, tax 0.00 |  | 100.00", WaitForOutput(phone, mark, "Total |"));
        }

        [Fact]
        public async Task TheJobcardReportCountsLastMonthsJobcardsByStatus()
        {
            // This business is started under +91 and with the JobcardReport module in its enabled
            // list.
            await using var harness = await StartWithSalesAsync("+91", new AppModule { Key = "JobcardReport", DisplayName = "Jobcard report" });
            SeedJobcard(harness, "jc-1", LastMonth.AddDays(3).AddHours(10), "Open", 200m);
            SeedJobcard(harness, "jc-2", LastMonth.AddDays(8).AddHours(10), "Completed", 300m);
            // jc-3 is in the month before last and stays out of the counts.
            SeedJobcard(harness, "jc-3", LastMonth.AddMonths(-1).AddDays(8).AddHours(10), "Completed", 900m);
            var phone = harness.Phone;

            OpenReport(phone, "JobCards Report");
            PickLastMonth(phone, phone.WaitForPage<ReportsJobcardPage>());
            phone.Tap(phone.ReadScreen().Find("Summary", "radio"));
            phone.Tap("Get Report");
            var report = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("Total |")));
            var page = report.Elements.Single(e => e.Kind == "web").Text;
            Assert.Contains("Completed | 1 | 300.00", page);
            Assert.Contains("Open | 1 | 200.00", page);
            // Open at 200 and Completed at 300 make 2 jobcards and 500.
            Assert.Contains("Total | 2 | 500.00", page);

            var mark = phone.OutputMark;
            // Tapping Open writes the same summary to output.
            phone.Tap("Open");
            Assert.Contains("Total | 2 | 500.00", WaitForOutput(phone, mark, "Total |"));
        }

        [Fact]
        public async Task TheEmployeeReportCountsLastMonthsJobcardsPerTechnician()
        {
            await using var harness = await StartWithSalesAsync();
            // Two active technicians at the branch; the technician picker below offers Mia Tech by
            // name.
            harness.Seed(new UserProfile { Id = "tech-ravi", BusinessId = BusinessId, BranchId = "br-quay", UserName = "Ravi Tech", MobileNumber = "5550107001", Role = UserRoles.Technician, Active = true });
            harness.Seed(new UserProfile { Id = "tech-mia", BusinessId = BusinessId, BranchId = "br-quay", UserName = "Mia Tech", MobileNumber = "5550107002", Role = UserRoles.Technician, Active = true });
            SeedJobcard(harness, "jc-1", LastMonth.AddDays(3).AddHours(10), "Open", 200m, "tech-ravi", "Ravi Tech");
            SeedJobcard(harness, "jc-2", LastMonth.AddDays(8).AddHours(10), "Completed", 300m, "tech-ravi", "Ravi Tech");
            SeedJobcard(harness, "jc-3", LastMonth.AddDays(9).AddHours(10), "Completed", 40m, "tech-mia", "Mia Tech");
            SeedJobcard(harness, "jc-4", LastMonth.AddMonths(-1).AddDays(8).AddHours(10), "Completed", 900m, "tech-ravi", "Ravi Tech");
            var phone = harness.Phone;

            OpenReport(phone, "Employee");
            PickLastMonth(phone, phone.WaitForPage<ReportsEmployeePage>());
            phone.Tap("Show Report");
            var page = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("Total |"))).Elements.Single(e => e.Kind == "web").Text;
            Assert.Contains("Mia Tech | 1 | 40.00", page);
            Assert.Contains("Ravi Tech | 2 | 500.00", page);
            // Ravi's two jobcards give 200 + 300 = 500 and Mia's one gives 40, together 3 and 540.
            // jc-4 is in the month before last.
            Assert.Contains("Total | 3 | 540.00", page);

            // One technician: the list holds the business's technicians from /Account/GetUsers.
            phone.Toggle(phone.ReadScreen().Elements.First(e => e.Kind == "switch" && e.Number > phone.ReadScreen().Find("Filter by technician").Number));
            phone.Pick(phone.WaitForText("Tech Name").Find("Tech Name"), "Mia Tech");
            phone.Tap("Show Report");
            // Waits for a total of a single jobcard, which is Mia's.
            page = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("Total | 1 |"))).Elements.Single(e => e.Kind == "web").Text;
            Assert.DoesNotContain("Ravi Tech", page);
        }

        [Fact]
        public async Task TheStatementShowsLastMonthsSalesAndTheirSummary()
        {
            await using var harness = await StartWithSalesAsync();
            var phone = harness.Phone;

            OpenReport(phone, "Statement");
            PickLastMonth(phone, phone.WaitForPage<StatementPage>());
            var mark = phone.OutputMark;
            phone.Tap("Show Statement");
            var page = WaitForOutput(phone, mark, "Total |");
            // Two sales: cash 40 from v-early and card 100 from v-late, with 0.00 in the next
            // column and 140 paid in all.
            Assert.Contains("Total | 2 sales |  | 40.00 | 100.00 | 0.00 | 140.00", page);
            Assert.Contains("Customer of v-early", page);
            Assert.DoesNotContain("Customer of v-older", page);

            phone.Tap(phone.ReadScreen().Find("Summary", "radio"));
            mark = phone.OutputMark;
            phone.Tap("Show Statement");
            page = WaitForOutput(phone, mark, "Total paid");
            // Gross sales are the spends 50 + 100 = 150, and less v-early's 10 discount that
            // leaves 140 paid.
            Assert.Contains("Gross sales | 150.00", page);
            Assert.Contains("Discounts | 10.00", page);
            Assert.Contains("Total paid | 140.00", page);

            // The calendar opened again and closed keeps last month.
            phone.Tap(phone.ReadScreen().Elements.First(e => e.Kind == "tap" && e.Text.Contains(" - ")));
            // The calendar is reopened from the range field and shut with Close, without picking a
            // day.
            phone.Tap(phone.WaitUntil(s => s.Find("Close", "button") != null).Find("Close", "button"));
            mark = phone.OutputMark;
            phone.Tap("Show Statement");
            Assert.Contains("Total paid | 140.00", WaitForOutput(phone, mark, "Total paid"));
        }

        [Fact]
        public async Task TheExpenseReportShowsLastMonthsExpensesAndIsEmailedToTheAddressTyped()
        {
            await using var harness = await StartWithSalesAsync();
            var phone = harness.Phone;

            OpenReport(phone, "Expense");
            PickLastMonth(phone, phone.WaitForPage<ReportsExpensePage>());
            phone.Tap(phone.ReadScreen().Find("Summary", "radio"));
            phone.Tap("Show Expenses");
            var report = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("Total |")));
            var page = report.Elements.Single(e => e.Kind == "web").Text;
            // Rent (70, once) and Pantry (5 + 3 = 8, twice) make 3 expenses and 78. e-old is
            // outside the range.
            Assert.Contains("Rent | 1 | 70.00", page);
            Assert.Contains("Pantry | 2 | 8.00", page);
            Assert.Contains("Total | 3 | 78.00", page);

            // Back returns from the report to the expense page, where the Email button is found
            // next to Show Expenses.
            phone.Back();
            phone.Tap(phone.WaitForText("Show Expenses").Find("Email", "button"));
            phone.WaitForText("Send");
            // With the address left empty, Send does nothing: no message and no e-mail.
            phone.Tap("Send");
            // Checked straight after the tap: no dialog is open.
            Assert.Null(phone.Dialog);
            Assert.DoesNotContain(harness.Server.Outbox, m => m.Channel == "email");

            // The first entry on the send screen takes the recipient, and the mail then goes to
            // that address.
            phone.Type(phone.ReadScreen().Elements.First(e => e.Kind == "entry"), "books@harbour.example");
            phone.Tap("Send");
            Assert.Equal("E-mail sent.", phone.WaitForDialog().Message);
            var email = Assert.Single(harness.Server.Outbox, m => m.Channel == "email");
            Assert.Equal("books@harbour.example", email.Recipient);
            Assert.Contains("Total | 3 | 78.00", email.Text);
        }

        [Fact]
        public async Task AnExpenseReportOfThirtyOneDaysOrMoreIsRefused()
        {
            await using var harness = await StartWithSalesAsync();
            var phone = harness.Phone;

            // From the first day of the month before last to the last day of last month.
            OpenReport(phone, "Expense");
            var screen = phone.WaitForPage<ReportsExpensePage>();
            // The range field opens the calendar on the current month.
            phone.Tap(screen.Elements.First(e => e.Kind == "tap" && e.Text.Contains(" - ")));
            screen = phone.WaitForText(DateTime.Today.ToString("MMMM yyyy"));
            // The element just before the current month's title button is the back arrow. It is
            // kept and tapped twice to reach the month before last.
            var back = screen[screen.Find(DateTime.Today.ToString("MMMM yyyy"), "button").Number - 1];
            phone.Tap(back);
            phone.Tap(back);
            phone.Tap(phone.WaitForText(LastMonth.AddMonths(-1).ToString("MMMM yyyy")).Find("1", "button"));
            // The element two after the back arrow, past the month's title, moves the calendar
            // forward to last month for the end day.
            phone.Tap(back.Number + 2);
            screen = phone.WaitForText(LastMonth.ToString("MMMM yyyy"));
            // Today in March, for example, this picks the 1st of January to the 28th of February:
            // 59 days, far past the 31 days the test expects to be refused.
            phone.Tap(screen.Find(DateTime.DaysInMonth(LastMonth.Year, LastMonth.Month).ToString(), "button"));
            phone.WaitUntil(s => !s.Shows(LastMonth.ToString("MMMM yyyy")));

            phone.Tap(phone.ReadScreen().Find("Summary", "radio"));
            phone.Tap("Show Expenses");
            Assert.Equal("Please choose a valid date range.", phone.WaitForDialog().Message);
            phone.Answer("OK");
            // After OK, the expense page is still the current page.
            Assert.IsType<ReportsExpensePage>(phone.ReadScreen().Page);
        }

        [Fact]
        public async Task TheProfitAndLossOfLastMonthIsItsSalesLessItsExpenses()
        {
            await using var harness = await StartWithSalesAsync();
            var phone = harness.Phone;

            OpenReport(phone, "Profit and Loss");
            PickLastMonth(phone, phone.WaitForPage<ReportsProfitandLossPage>());
            var report = phone.WaitUntil(s => s.Elements.Any(e => e.Kind == "web" && e.Text.Contains("Profit |")));
            var page = report.Elements.Single(e => e.Kind == "web").Text;
            // Income is the 140 actually paid, not the 150 spent. Expenses are 70 + 8 = 78, so the
            // profit is 140 − 78 = 62.
            Assert.Contains("Income (2 sales) | 140.00", page);
            Assert.Contains("Expense: Rent | -70.00", page);
            Assert.Contains("Profit | 62.00", page);
        }

        /// <summary>
        /// The server with the business, its owner, last month's sales and expenses (and some that
        /// do not count), and the owner logged in on the dashboard.
        /// </summary>
        private static async Task<JobHarness> StartWithSalesAsync(string countryCode = "+1", params AppModule[] modules)
        {
            // The country code is used for the branch, the owner and the login alike, and the
            // modules go into the business's enabled list unchanged.
            var harness = await JobHarness.StartServerAsync();
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Harbour Garage",
                Category = BusinessCategories.Salon,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                EnabledModules = modules.ToList(),
                BranchLocations = new[] { new BranchLocation { BranchId = "br-quay", BranchName = "Harbour Quay", CountryCode = countryCode, City = "Springfield" } }.ToList()
            });
            harness.Seed(new UserProfile
            {
                Id = "user-harbour",
                BusinessId = BusinessId,
                BranchId = "br-quay",
                FirstName = "Hana",
                UserName = "Hana Owner",
                EmailId = "hana@harbour.example",
                CountryCode = countryCode,
                MobileNumber = OwnerMobile,
                Role = UserRoles.SuperDealer,
                Active = true
            });
            // v-early spends 50 with a 10 discount and pays 40 cash, v-late pays 100 by card, and
            // v-older lies in the month before last.
            SeedSale(harness, "v-early", LastMonth.AddDays(4).AddHours(11), spend: 50m, discount: 10m, cash: 40m, card: 0m);
            SeedSale(harness, "v-late", LastMonth.AddDays(19).AddHours(15), spend: 100m, discount: 0m, cash: 0m, card: 100m);
            SeedSale(harness, "v-older", LastMonth.AddMonths(-1).AddDays(9).AddHours(10), spend: 500m, discount: 0m, cash: 500m, card: 0m);
            // These expenses fall on days 3, 13 and 26 of last month; e-old falls a month earlier.
            SeedExpense(harness, "e-rent", LastMonth.AddDays(2).AddHours(9), "Rent", "Workshop rent", 70);
            SeedExpense(harness, "e-tea", LastMonth.AddDays(12).AddHours(9), "Pantry", "Tea and milk", 5);
            SeedExpense(harness, "e-oil", LastMonth.AddDays(25).AddHours(9), "Pantry", "Biscuits", 3);
            SeedExpense(harness, "e-old", LastMonth.AddMonths(-1).AddDays(3).AddHours(9), "Rent", "Older rent", 70);

            // Login waits for the branch name "Harbour Quay", so the harness is returned with the
            // dashboard showing.
            harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, countryCode, OwnerMobile);
            harness.Phone.WaitForText("Harbour Quay");
            return harness;
        }

        /// <summary>
        /// Seeds a paid, delivered sale at br-quay, checked in 30 minutes before the local paid
        /// time, with all times stored in UTC. The paid and payment amounts are both cash + card,
        /// and the one service line is priced at the full spend before discount; e.g. v-early
        /// stores Spend 50, Discount 10 and PaidAmount 40.
        /// </summary>
        private static void SeedSale(JobHarness harness, string visitId, DateTime paidLocal, decimal spend, decimal discount, decimal cash, decimal card)
        {
            harness.Seed(new CustomerVisit
            {
                Id = visitId,
                BusinessId = BusinessId,
                BranchId = "br-quay",
                CustomerId = "customer-" + visitId,
                CustomerName = "Customer of " + visitId,
                CustomerEmailId = visitId + "@customer.example",
                InvoiceNumber = "INV-" + visitId,
                CheckIn = paidLocal.ToUniversalTime().AddMinutes(-30),
                CheckOut = paidLocal.ToUniversalTime(),
                PaidDT = paidLocal.ToUniversalTime(),
                Spend = spend,
                Discount = discount,
                CashPayment = cash,
                CardPayment = card,
                PaidAmount = cash + card,
                PaymentAmount = cash + card,
                Paid = true,
                Status = "Delivered",
                ServiceItems = new[] { new ServiceItem { ProductId = "p-service", Description = "Service", Quantity = 1, Price = spend, TotalPrice = spend, Service = true } }.ToList()
            });
        }

        /// <summary>
        /// Seeds a jobcard at br-quay with its status and spend, checked in at the given local time
        /// stored in UTC. The technician id and name stay null unless they are given.
        /// </summary>
        private static void SeedJobcard(JobHarness harness, string id, DateTime checkedInLocal, string status, decimal spend, string technicianId = null, string technicianName = null)
        {
            harness.Seed(new CustomerVisit
            {
                Id = id,
                BusinessId = BusinessId,
                BranchId = "br-quay",
                VisitType = VisitType.Jobcard,
                JobcardNumber = "JC-" + id,
                CustomerId = "customer-" + id,
                CustomerName = "Customer of " + id,
                CheckIn = checkedInLocal.ToUniversalTime(),
                Spend = spend,
                Status = status,
                VehicleServiceDetails = new VehicleServiceDetails { TechnicianId = technicianId, TechnicianName = technicianName }
            });
        }

        /// <summary>
        /// Seeds an active expense under the owner's name, dated in UTC from the local time; the
        /// amount is a whole number.
        /// </summary>
        private static void SeedExpense(JobHarness harness, string id, DateTime local, string category, string description, int amount)
        {
            harness.Seed(new Expense
            {
                Id = id,
                BusinessId = BusinessId,
                BranchId = "br-quay",
                ExpenseDateUtc = local.ToUniversalTime(),
                Category = category,
                Description = description,
                Amount = amount,
                UserName = "Hana Owner",
                Status = ExpenseStatus.Active
            });
        }

        /// <summary>
        /// Switches to the Settings tab and taps the report's entry once its text appears there.
        /// MoreReportsTests uses this helper too.
        /// </summary>
        internal static void OpenReport(StandInPhone phone, string item)
        {
            phone.Tab("Settings");
            phone.Tap(phone.WaitForText(item).Find(item));
        }

        /// <summary>
        /// Opens the report's date-range calendar and picks the first and the last day of last month.
        /// </summary>
        internal static void PickLastMonth(StandInPhone phone, Screen screen)
        {
            // The range field is the tappable element whose text holds " - " between its start and
            // end dates.
            phone.Tap(screen.Elements.First(e => e.Kind == "tap" && e.Text.Contains(" - ")));
            screen = phone.WaitForText(DateTime.Today.ToString("MMMM yyyy"));
            // The arrow before the month's title (an icon glyph) goes back a month.
            phone.Tap(screen[screen.Find(DateTime.Today.ToString("MMMM yyyy"), "button").Number - 1]);
            screen = phone.WaitForText(LastMonth.ToString("MMMM yyyy"));
            // Day 1, then the month's last day, e.g. 30 in a 30-day month.
            phone.Tap(screen.Find("1", "button"));
            screen = phone.ReadScreen();
            phone.Tap(screen.Find(DateTime.DaysInMonth(LastMonth.Year, LastMonth.Month).ToString(), "button"));
            // The calendar counts as closed once last month's title is no longer shown.
            phone.WaitUntil(s => !s.Shows(LastMonth.ToString("MMMM yyyy")));
        }

        /// <summary>
        /// Waits until the phone's output since the mark holds the text, and returns that output.
        /// </summary>
        internal static string WaitForOutput(StandInPhone phone, int mark, string text)
        {
            // Polls for up to 20 seconds, letting the phone settle between reads.
            var until = DateTime.UtcNow.AddSeconds(20);
            while (!phone.ReadOutputSince(mark).Contains(text) && DateTime.UtcNow < until)
            {
                phone.Settle();
            }

            var output = phone.ReadOutputSince(mark);
            // On timeout, the assertion fails with everything written since the mark as its
            // message.
            Assert.True(output.Contains(text), output);
            return output;
        }
    }
}
