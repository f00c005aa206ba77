/*
 * Tests the service centre's visit list end to end: each test starts a fresh server and phone
 * through StartAsync (or its own seeding), then drives the phone's screens and checks both what
 * they show and what the server's store or outbox holds afterwards. Every test first opens the
 * list with TapFigure, then acts on single rows through TapRowUntil, which keeps tapping until the
 * expected result appears. Visit and Jobcard read the stored visits back for assertions. The
 * harness is disposed by await using when each test ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Views.Customers;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The visit list of an automobile service centre and what is done from it, on the phone
    /// against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class VisitListTests
    {
        /// <summary>
        /// Set on every seeded entity and used by Visit and Jobcard to pick the business's visits
        /// out of the store.
        /// </summary>
        private const string BusinessId = "biz-garage";

        [Fact]
        public async Task TheDaysVisitsAreListedFromTheDashboard()
        {
            await using var harness = await StartAsync();
            var phone = harness.Phone;

            TapFigure(phone, "Visits");
            // Clutch Plate belongs to the jobcard dated three days back, so its absence shows the
            // list opens on today's visits only.
            var screen = phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Brake Pads") && s.Shows("Engine Oil"));
            Assert.False(screen.Shows("Clutch Plate"));
        }

        [Fact]
        public async Task TheListIsFilteredByJobcardStatusAndByDate()
        {
            await using var harness = await StartAsync();
            var phone = harness.Phone;

            // The dashboard's Opened figure lists the open jobcards only.
            TapFigure(phone, "Opened");
            var screen = phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Brake Pads"));
            // Engine Oil is the paid check-out with status Completed, so the Opened figure leaves
            // it out.
            Assert.False(screen.Shows("Engine Oil"));
            // The row's item text carries the jobcard's status alongside its item.
            Assert.Contains("Open", screen.Find("Brake Pads", "item").Text);
            phone.Back();

            // The day's visits, then a range from three days back to today takes in the older jobcard.
            TapFigure(phone, "Visits");
            screen = phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Engine Oil") && s.Shows("Search without date range"));
            Assert.False(screen.Shows("Clutch Plate"));
            // The picker works in local dates. When three days back falls in the previous month
            // (today the 2nd gives the 27th, 28th, 29th or 30th), it steps back with "<" to tap
            // that day and then forward with ">" to tap today.
            var today = DateTime.Now.Date;
            var first = today.AddDays(-3);
            void TapButton(string text) => phone.Tap(phone.WaitUntil(s => s.Find(text, "button") != null).Find(text, "button"));
            // The " - " element is the date range; tapping it opens the day picker, and TapButton
            // waits for each button to appear before tapping it.
            phone.Tap(screen.Find(" - ", "tap"));
            if (first.Month != today.Month)
            {
                TapButton("<");
            }
            TapButton(first.Day.ToString());
            if (first.Month != today.Month)
            {
                TapButton(">");
            }
            TapButton(today.Day.ToString());
            // With the range widened to three days back, all three seeded visits are listed.
            phone.WaitUntil(s => s.Shows("Clutch Plate") && s.Shows("Engine Oil") && s.Shows("Brake Pads"));
        }

        [Fact]
        public async Task AVisitOutsideThePeriodIsFoundBySearchingWithoutADateRange()
        {
            await using var harness = await StartAsync();
            var phone = harness.Phone;

            TapFigure(phone, "Visits");
            var screen = phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Engine Oil") && s.Shows("Search without date range"));
            // The checkbox sits two positions before its label in Elements. The label's Number is
            // used as an index into that list.
            phone.Toggle(screen.Elements[screen.Find("Search without date range", "label").Number - 2]);
            // Jobcard numbers are "JC-" plus the visit id, so this matches only visit-older's
            // jobcard.
            phone.Type("Search", "JC-visit-older");
            phone.Enter("Search");
            screen = phone.WaitUntil(s => s.Shows("Clutch Plate"));
            // The search narrows the list to the matching jobcard, so today's two visits drop out.
            Assert.False(screen.Shows("Engine Oil") || screen.Shows("Brake Pads"));
        }

        [Fact]
        public async Task AVisitsDetailsShowItsItemsAndTotals()
        {
            await using var harness = await StartAsync();
            var phone = harness.Phone;

            TapFigure(phone, "Visits");
            phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Engine Oil"));
            TapRowUntil(phone, "Engine Oil", "Engine Oil", s => s.Page is VisitDetailsPage);
            // The seeded price of 600 at 18% gives a tax of 108 and a total of 708.
            var screen = phone.WaitUntil(s => s.Page is VisitDetailsPage && s.Shows("Total: 708.00"));
            Assert.True(screen.Shows("Subtotal: 600.00") && screen.Shows("Tax: 108.00") && screen.Shows("Cash"));

            // Edit opens the check-out page with the visit's lines and their totals.
            phone.Tap(screen.Find("Edit", "button"));
            screen = phone.WaitUntil(s => s.Page is CheckOutPage && s.Shows("Engine Oil"));
            // The Total value is the element right after its label. The Payment button must be
            // enabled because the visit already carries its amounts.
            Assert.Equal(("708.00", true), (screen[screen.Find("Total", "label").Number + 1].Text, screen.Find("Payment", "button").IsEnabled));
        }

        [Fact]
        public async Task AnUnpaidJobcardIsVoidedAndAPaidVisitRefunded()
        {
            await using var harness = await StartAsync();
            var phone = harness.Phone;

            TapFigure(phone, "Visits");
            phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Brake Pads"));
            // Brake Pads is the unpaid open jobcard, so its row offers Void, which asks for a
            // confirmation dialog.
            TapRowUntil(phone, "Brake Pads", "Void", s => s.Dialog != null);
            phone.Answer("Yes");
            phone.WaitUntil(s => !s.Shows("Brake Pads") && s.Shows("Engine Oil"));
            // VoidedDT is unset on the seeded visit, so any value here shows the void reached the
            // server.
            Assert.NotEqual(default, Visit(harness, "visit-open").VoidedDT);

            // The refund needs its reason.
            TapRowUntil(phone, "Engine Oil", "Refund", s => s.Shows("Refund - INV0001"));
            var screen = phone.WaitForText("Refund - INV0001");
            // Tapping refund with no reason typed brings up a dialog about the reason instead of
            // refunding.
            phone.Tap(screen.Find("Refund ₹708.00", "button"));
            Assert.Contains("reason", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            phone.Type("Refund Reason", "Oil leaked");
            // The button is looked up again once enabled, since the screen read before typing is
            // stale.
            phone.Tap(phone.WaitUntil(s => s.Find("Refund ₹708.00", "button").IsEnabled).Find("Refund ₹708.00", "button"));
            phone.WaitForDialog();
            phone.Answer("Yes");
            // After the full 708.00 is refunded, the row shows a net amount of 0.00.
            phone.WaitUntil(s => s.Shows("0.00 · Engine Oil"));

            var refunded = Visit(harness, "visit-paid");
            Assert.Equal((708m, "Oil leaked"), (refunded.RefundAmount, refunded.RefundReason));
            // The visit has one service item, and the whole amount is refunded against it.
            Assert.Equal(708m, refunded.ServiceItems.Single().RefundTotal);
        }

        [Fact]
        public async Task AVisitsReceiptIsSentAgainBySmsAndByEmail()
        {
            await using var harness = await StartAsync();
            var phone = harness.Phone;

            TapFigure(phone, "Visits");
            phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Engine Oil"));

            // The resend page shows the customer's mobile number, which is the sign it has opened.
            TapRowUntil(phone, "Engine Oil", "Resend Invoice to Mobile", s => s.Shows("9000000013"));
            phone.Tap(phone.ReadScreen().Find("SMS", "button"));
            Assert.Contains("SMS sent", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            // The SMS button disappearing shows the resend page has closed, so the row can be used
            // again for the e-mail.
            phone.WaitUntil(s => s.Find("SMS", "button") == null);
            TapRowUntil(phone, "Engine Oil", "Resend Invoice to Mobile", s => s.Shows("arjun@example.com"));
            phone.Tap(phone.ReadScreen().Find("Email", "button"));
            Assert.Contains("E-mail sent", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            // The SMS recipient is the stored mobile number with the branch's +91 prefix.
            Assert.Contains(harness.Server.Outbox, m => m.Recipient == "+919000000013" && m.Text.Contains("receipt for 708.00"));
            Assert.Contains(harness.Server.Outbox, m => m.Recipient == "arjun@example.com" && m.Text.Contains("receipt for 708.00"));
        }

        [Fact]
        public async Task AJobcardOpenedInTheAppIsListedAndMovedThroughInProgressAndCompletedFromItsRow()
        {
            // This test seeds its own data instead of calling StartAsync, so the jobcard it checks
            // is one raised in the app.
            await using var harness = await JobHarness.StartServerAsync();
            VisitTests.SeedGarage(harness);
            // The car's paid check-out earlier today is no jobcard, so raising one asks nothing.
            harness.Seed(new CustomerVisit { Id = "visit-paid", BusinessId = BusinessId, BranchId = "br-main", CustomerId = "cus-arjun", VisitType = VisitType.Checkout, Status = VisitStatuses.Completed.ToString(), Paid = true, CheckIn = DateTime.UtcNow, CheckOut = DateTime.UtcNow, VehicleDetails = new VehicleDetails { Number = "KA01AB1234" } });
            // Launches the phone and logs the owner in with the saved login, as StartAsync does.
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", "9876500013");

            // The customer's Raise Job Card, the brake pads, the request and the service advisor, then Save.
            phone.WaitForText("Raise Job Card");
            phone.Tab("Customers");
            phone.Type("Vehicle Number or Name or Phone Number", "9000000013");
            phone.Enter("Vehicle Number or Name or Phone Number");
            phone.Tap(phone.WaitForText("Arjun Rao").Find("Arjun Rao"));
            phone.Tap(phone.WaitForText("Raise Job Card").Find("Raise Job Card"));
            // The check-in page is ready once it lists Sunil, who is picked below as service
            // advisor.
            var screen = phone.WaitUntil(s => s.Page is AutomobileCheckInPage && s.Shows("Sunil"));
            phone.Tap(screen.Find("Products", "button"));
            // Typing "e" is enough of a search to bring up the product list that includes Brake
            // Pads.
            phone.Type(phone.WaitForText("Search here...").FindField("Search here...", "entry"), "e");
            phone.Enter("Search here...");
            phone.Tap(phone.WaitForText("Brake Pads").Find("Brake Pads"));
            phone.Tap(phone.ReadScreen().Find("Ok", "button"));
            screen = phone.WaitUntil(s => s.Shows("Brake Pads") && s.Page is AutomobileCheckInPage);
            phone.Type(screen.FindField("Customers Request", "entry", "editor"), "Brakes squeal");
            phone.Pick("Service Advisor", "Sunil");
            phone.Tap(phone.ReadScreen().Find("Save", "button"));
            phone.WaitForDialog();
            phone.Answer("Ok");
            // After the save dialog the app moves to the check-out options page. The Overview tab
            // returns to the dashboard so the Visits figure can be tapped.
            phone.WaitForPage<SelectCheckoutOptionsPage>();
            phone.Tab("Overview");

            // Its row shows the day it was opened and its item; a service advisor chosen, its status moves on.
            TapFigure(phone, "Visits");
            screen = phone.WaitUntil(s => s.Page is VisitsPage && s.Shows("Brake Pads"));
            // The row's date is the local date in day/month/year form.
            Assert.Contains(DateTime.Now.ToString("dd/MM/yyyy"), screen.Find("Brake Pads", "item").Text);
            Assert.Contains("Assigned", screen.Find("Brake Pads", "item").Text);
            TapRowUntil(phone, "Brake Pads", "Status", s => s.Shows("Update"));
            screen = phone.WaitForText("Update");
            // Clears Assigned and ticks Work in Progress, using the same two-before-label box
            // position as the date-range checkbox.
            phone.Toggle(screen.Elements[screen.Find("Assigned", "label").Number - 2]);
            phone.Toggle(screen.Elements[screen.Find("Work in Progress", "label").Number - 2]);
            phone.Tap(screen.Find("Update", "button"));
            phone.WaitUntil(s => !s.Shows("Update"));

            // Jobcard needs exactly one jobcard for the business in the store.
            Assert.Equal(VisitStatuses.WorkInProgress.ToString(), Jobcard(harness).Status);

            TapRowUntil(phone, "Brake Pads", "Status", s => s.Shows("Update"));
            screen = phone.WaitForText("Update");
            // Each box is toggled only when its text differs from the wanted state, so the result
            // does not depend on which boxes the page ticked after the first update.
            foreach (var (status, wanted) in new[] { ("Assigned", "[ ]"), ("Work in Progress", "[ ]"), ("Completed", "[x]") })
            {
                var box = screen.Elements[screen.Find(status, "label").Number - 2];
                if (box.Text != wanted)
                {
                    phone.Toggle(box);
                }
            }
            phone.Tap(screen.Find("Update", "button"));
            phone.WaitUntil(s => !s.Shows("Update"));

            Assert.Equal(VisitStatuses.Completed.ToString(), Jobcard(harness).Status);

            // Its details, from its next service sixty days on, add the item's tax.
            phone.Back();
            // 1,800 at 18% tax is 324, so the total comes to 2,124.
            screen = JobcardTests.OpenDetails(phone, 61);
            Assert.True(screen.Shows("Subtotal ₹1,800.00") && screen.Shows("Tax ₹324.00") && screen.Shows("Total ₹2,124.00"));
        }

        /// <summary>
        /// Taps a dashboard figure once it takes taps (the dashboard refreshes its figures when it shows).
        /// </summary>
        private static void TapFigure(StandInPhone phone, string figure)
        {
            // The lookup is null-safe, so the wait keeps polling until the figure exists and its
            // tap target is enabled.
            phone.Tap(phone.WaitUntil(s => s.Find(figure)?.TapTarget?.IsEnabled == true).Find(figure));
        }

        /// <summary>
        /// Taps the action of the row that shows the item, found afresh, until the screen shows its
        /// result: the list builds its rows again when its visits arrive, and a row just built
        /// takes taps only once its bindings have found the page.
        /// </summary>
        private static void TapRowUntil(StandInPhone phone, string item, string action, Func<Screen, bool> done)
        {
            // Checking done first keeps a tap that already took effect from being repeated on the
            // next poll. Returning false makes WaitUntil poll again.
            phone.WaitUntil(s =>
            {
                if (done(s))
                {
                    return true;
                }

                // The row is found afresh on each poll because the list rebuilds its rows when the
                // visits arrive.
                var row = s.Find(item, "item");
                if (row == null)
                {
                    return false;
                }

                // The action is the first element after the row, in screen order, whose text
                // starts with the action name. First throws if none follows.
                phone.Tap(s.Elements.First(e => e.Number > row.Number && e.Text.StartsWith(action)));
                // The screen is read again after the tap, since s was read before it.
                return done(phone.ReadScreen());
            });
        }

        private static CustomerVisit Visit(JobHarness harness, string id)
        {
            // Single throws unless exactly one visit of the business has the id.
            return harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single(v => v.Id == id);
        }

        private static CustomerVisit Jobcard(JobHarness harness)
        {
            return harness.Server.Store.Typed<CustomerVisit>(BusinessId).Single(v => v.VisitType == VisitType.Jobcard);
        }

        /// <summary>
        /// An Indian service centre with the jobcard module, its owner logged in on the phone,
        /// and a customer's visits: an open jobcard and a paid check-out today, a jobcard in
        /// progress three days ago.
        /// </summary>
        private static async Task<JobHarness> StartAsync()
        {
            // Seeds a business in the Automobile category with the Jobcard module enabled, OTP
            // login and a subscription running 90 days ahead, plus an owner with the BranchAdmin
            // role whose number the login below uses.
            var harness = await JobHarness.StartServerAsync();
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Rao Motors",
                Category = BusinessCategories.Automobile,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(90),
                EnabledModules = new List<AppModule> { new AppModule { Key = "Jobcard" } },
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "MG Road", CountryCode = "+91", Country = "IN", VehicleType = VehicleTypes.FourWheeler } }
            });
            harness.Seed(new UserProfile { Id = "user-owner", BusinessId = BusinessId, BranchId = "br-main", CountryCode = "+91", MobileNumber = "9876500013", UserName = "Vikram Rao", FirstName = "Vikram", Active = true, Role = UserRoles.BranchAdmin });
            // One timestamp shared by today's two visits, with the older jobcard three days before
            // it.
            var now = DateTime.UtcNow;
            harness.Seed(Visit("visit-open", VisitType.Jobcard, VisitStatuses.Open, now, "Brake Pads", 1800m));
            harness.Seed(Visit("visit-older", VisitType.Jobcard, VisitStatuses.WorkInProgress, now.AddDays(-3), "Clutch Plate", 2500m));
            var paid = Visit("visit-paid", VisitType.Checkout, VisitStatuses.Completed, now, "Engine Oil", 600m);
            paid.InvoiceNumber = "INV0001";
            paid.Paid = true;
            paid.PaidDT = now;
            // The chained assignment copies PaymentAmount (708 for a price of 600) into both
            // CashPayment and PaidAmount, so the paid visit shows as fully paid in cash.
            paid.PaidAmount = paid.CashPayment = paid.PaymentAmount;
            harness.Seed(paid);

            // The phone returned here is not kept; the tests reach it through harness.Phone.
            harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", "9876500013");
            return harness;
        }

        /// <summary>
        /// Builds a visit with one item at 18% tax, so a price of 600 gives a Tax of 108 and a
        /// PaymentAmount of 708. Only jobcards get a JobcardNumber, such as "JC-visit-older".
        /// CheckIn and CheckOut both equal at, and the promised date is seven days after it.
        /// </summary>
        private static CustomerVisit Visit(string id, VisitType type, VisitStatuses status, DateTime at, string item, decimal price)
        {
            return new CustomerVisit
            {
                Id = id,
                BusinessId = BusinessId,
                BranchId = "br-main",
                CustomerId = "cus-arjun",
                CustomerName = "Arjun Rao",
                CustomerMobileNumber = "9000000013",
                CustomerEmailId = "arjun@example.com",
                VisitType = type,
                Status = status.ToString(),
                JobcardNumber = type == VisitType.Jobcard ? "JC-" + id : null,
                CheckIn = at,
                CheckOut = at,
                ServiceDesc = item,
                Spend = price,
                Tax = price * 0.18m,
                PaymentAmount = price * 1.18m,
                VehicleDetails = new VehicleDetails { Number = "KA01AB1234" },
                VehicleServiceDetails = new VehicleServiceDetails { PromisedDateTime = at.AddDays(7) },
                ServiceItems = new List<ServiceItem> { new ServiceItem { Sequence = 1, Description = item, Quantity = 1, Price = price, TotalPrice = price, TaxPercent = 18m, TaxAmount = price * 0.18m } }
            };
        }
    }
}
