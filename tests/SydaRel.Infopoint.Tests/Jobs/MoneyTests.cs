using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Views.Settings;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// Money settings from the Settings tab: a branch's payout account and its UPI id.
    /// </summary>
    [Collection("Phone")]
    public class MoneyTests
    {
        [Fact]
        public async Task APayoutAccountIsSetUpOnceEveryFieldIsFilled()
        {
            await using var harness = await JobHarness.StartServerAsync();
            Seed(harness, "biz-shop", "+1", "US", "5550001717");
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001717");
            // Reads Application.Current.MainPage through phone.Run and waits until it is a
            // MainPage, so the Settings tab exists before it is tapped.
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);

            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("Payout Setup").Find("Payout Setup"));
            // Seed gives the business a single branch named "Main Street"; its row is found by
            // that text as a tap target.
            phone.Tap(phone.WaitForPage<PayoutBranchesPage>().Find("Main Street", "tap"));
            var form = phone.WaitForPage<PayoutSetupPage>();
            // FillUsPayoutForm leaves the bank name empty on purpose, so the first save below
            // fails validation.
            FillUsPayoutForm(phone, form, "Corner Shop LLC", "123456789012");

            // The bank name is left empty: the page says every field is needed.
            phone.Tap("Save");
            // The confirmation comes first; the "All fields are mandatory." message only appears
            // after it is answered Yes.
            phone.Answer("Yes");
            Assert.Contains("All fields are mandatory.", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            // The screen is read again after the dialogs closed, rather than reusing the earlier
            // form snapshot.
            phone.Type(EntryTitled(phone.ReadScreen(), "Bank Name"), "First Bank");
            phone.Tap("Save");
            phone.Answer("Yes");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            // Each Single fails the test if the store holds more than one business, branch or
            // payout entry. The routing number "021000021" comes from FillUsPayoutForm.
            var payout = harness.Server.Store.Typed<BusinessEntity>("biz-shop").Single().BranchLocations.Single().Payout.Single();
            Assert.Equal(("Product", "Corner Shop LLC", "123456789012", "021000021", "First Bank"),
                (payout.PayoutType, payout.PayoutAccountName, payout.PayoutAccountNumber, payout.PayoutAccountFICode, payout.PayoutAccountBankName));

            // Reopened, the account shows masked; changing only the bank name keeps the stored number.
            phone.Back();
            phone.Tap(phone.WaitForPage<PayoutBranchesPage>().Find("Main Street", "tap"));
            phone.Type(EntryTitled(phone.WaitForPage<PayoutSetupPage>(), "Bank Name"), "Second Bank");
            phone.Tap("Save");
            phone.Answer("Yes");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");
            // The store is read again after the second save. Single here also shows that the edit
            // replaced the payout entry rather than adding a second one.
            payout = harness.Server.Store.Typed<BusinessEntity>("biz-shop").Single().BranchLocations.Single().Payout.Single();
            Assert.Equal(("Second Bank", "123456789012"), (payout.PayoutAccountBankName, payout.PayoutAccountNumber));
        }

        [Fact]
        public async Task APayoutAccountIsSetUpForTheBranchChosenInTheList()
        {
            await using var harness = await JobHarness.StartServerAsync();
            Seed(harness, "biz-shop", "+1", "US", "5550001717");
            var business = harness.Server.Store.Typed<BusinessEntity>("biz-shop").Single();
            business.BranchLocations.Add(new BranchLocation { BranchId = "br-harbor", BranchName = "Harbor Road", CountryCode = "+1", Country = "US", PayoutsEnabled = true });
            // The business is seeded again with the added branch, so the stored business has two
            // branches before the app launches.
            harness.Seed(business);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001717");
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);

            // The owner works in Main Street and sets up the account of Harbor Road.
            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("Payout Setup").Find("Payout Setup"));
            // The second row, not the user's own branch, is chosen here.
            phone.Tap(phone.WaitForPage<PayoutBranchesPage>().Find("Harbor Road", "tap"));
            var form = phone.WaitForPage<PayoutSetupPage>();
            FillUsPayoutForm(phone, form, "Harbor Shop LLC", "987654321098");
            phone.Type(EntryTitled(phone.ReadScreen(), "Bank Name"), "First Bank");
            phone.Tap("Save");
            phone.Answer("Yes");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            var branches = harness.Server.Store.Typed<BusinessEntity>("biz-shop").Single().BranchLocations;
            Assert.Equal("Harbor Shop LLC", branches.Single(b => b.BranchId == "br-harbor").Payout.Single().PayoutAccountName);
            // "br-biz-shop" is the id Seed builds as "br-" + businessId. Its empty payout list
            // shows that the save went only to the chosen branch.
            Assert.Empty(branches.Single(b => b.BranchId == "br-biz-shop").Payout);
        }

        [Fact]
        public async Task AUpiIdIsSetUp()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // Because country is not "US", Seed gives this business the currency INR.
            Seed(harness, "biz-cafe", "+91", "IN", "9876500018");
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", "9876500018");
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);

            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("UPI Setup").Find("UPI Setup"));
            var form = phone.WaitForPage<UPISetupPage>();
            phone.Type(EntryTitled(form, "UPI Payee Name"), "Corner Cafe");
            phone.Type(EntryTitled(form, "UPI Id"), "cornercafe@okbank");
            phone.Type(EntryTitled(form, "Re-Enter UPI Id"), "cornercafe@okbank");
            phone.Tap("Save");
            phone.Answer("Yes");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            var upi = harness.Server.Store.Typed<BusinessEntity>("biz-cafe").Single().BranchLocations.Single().UPI;
            Assert.Equal(("cornercafe@okbank", "Corner Cafe"), (upi.UPIId, upi.UPIPayeeName));
        }

        [Fact]
        public async Task AnIndianBranchWithNoUpiDetailsYetIsOfferedTheUpiFields()
        {
            await using var harness = await JobHarness.StartServerAsync();
            Seed(harness, "biz-cafe", "+91", "IN", "9876500018");
            var business = harness.Server.Store.Typed<BusinessEntity>("biz-cafe").Single();
            // The branch's UPI details are cleared and re-seeded, so the page must offer the
            // fields with nothing stored.
            business.BranchLocations.Single().UPI = null;
            harness.Seed(business);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", "9876500018");
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);

            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("UPI Setup").Find("UPI Setup"));
            // Finding the payee name label is enough to show that the form rendered its fields
            // despite the null UPI.
            Assert.NotNull(phone.WaitForPage<UPISetupPage>().Find("UPI Payee Name", "label"));
        }

        [Fact]
        public async Task PaidVisitsAreSettledLessTheirFees()
        {
            // Payouts are shown to a USA super dealer and settled by a platform admin.
            await using var harness = await JobHarness.StartServerAsync("+15550001111");
            Seed(harness, "biz-shop", "+1", "US", "5550001718");
            // The user for the number passed to StartServerAsync is read from the store as JSON,
            // given the SuperDealer role and written back with Upsert.
            var admin = harness.Server.Store.FindUserByMobile("5550001111", "+1");
            admin["Role"] = Newtonsoft.Json.Linq.JToken.FromObject(UserRoles.SuperDealer);
            harness.Server.Store.Upsert(nameof(UserProfile), admin);
            var today = DateTime.UtcNow;
            // A card payment of a visit with a mixed fee (2.5% + 0.30 of 100 + 8 tax + 2 tip = 3.05)
            // and a cash payment of a visit with a fixed fee of 1.00.
            harness.Seed(new CustomerVisit { Id = "visit-card", BusinessId = "biz-shop", BranchId = "br-biz-shop", Paid = true, PaidDT = today, CheckOut = today, Tip = 2, FeeMethod = new FeeMethod { Type = FeeTypes.Mixed, Value = 2.5m, Constant = 0.30m }, ServiceItems = new List<ServiceItem> { new ServiceItem { TotalPrice = 100, TaxAmount = 8 } } });
            harness.Seed(new CustomerVisit { Id = "visit-cash", BusinessId = "biz-shop", BranchId = "br-biz-shop", Paid = true, PaidDT = today, CheckOut = today, FeeMethod = new FeeMethod { Type = FeeTypes.Fixed, Value = 1 }, ServiceItems = new List<ServiceItem> { new ServiceItem { TotalPrice = 50 } } });
            // 110 to the business is 100 spend + 8 tax + 2 tip. The mixed fee is 2.5% of 110 =
            // 2.75, plus 0.30 = 3.05.
            harness.Seed(new Payment { Id = "pay-card", BusinessId = "biz-shop", PayToBusinessBranchId = "br-biz-shop", PaidByCustomerVisitId = "visit-card", CreatedDT = today, Spend = 100, Tax = 8, Tip = 2, PayToBusinessAmount = 110 });
            harness.Seed(new Payment { Id = "pay-cash", BusinessId = "biz-shop", PayToBusinessBranchId = "br-biz-shop", PaidByCustomerVisitId = "visit-cash", CreatedDT = today, Spend = 50, Cash = true, CashAmount = 50, PayToBusinessAmount = 50 });
            // Two card payments already paid out, each visit's customer paying a fee of 1.50.
            foreach (var id in new[] { "paid-1", "paid-2" })
            {
                harness.Seed(new CustomerVisit { Id = "visit-" + id, BusinessId = "biz-shop", BranchId = "br-biz-shop", Paid = true, PaidDT = today, CheckOut = today, IncludeFees = true, Fees = 1.50m });
                // Each settled payment's 21.50 is its 20 spend plus the 1.50 fee its customer
                // paid.
                harness.Seed(new Payment { Id = "pay-" + id, BusinessId = "biz-shop", PayToBusinessBranchId = "br-biz-shop", PaidByCustomerVisitId = "visit-" + id, CreatedDT = today, Spend = 20, PayToBusinessAmount = 21.50m, Payouts = new List<PayoutInfo> { new PayoutInfo { Settled = true, SettledAmount = 21.50m } } });
            }
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001111");
            phone.Tap(phone.WaitForText("Corner Shop").Find("Main Street"));

            phone.Tap(phone.WaitForText("Payouts").Find("Payouts", "tap"));
            phone.WaitForPage<PayoutsPage>();
            // The unpaid total is the card payment's 110 - 3.05 = 106.95, less the cash visit's
            // fixed 1.00 fee, which is 105.95.
            var payouts = phone.WaitForText("105.95");
            // If no "Unpaid" tap target exists, the exception carries the screen text so the
            // failure shows what was on screen.
            phone.Tap(payouts.Elements.FirstOrDefault(e => e.Kind == "tap" && e.Text.Contains("Unpaid")) ?? throw new InvalidOperationException(phone.ReadScreen().Text));
            phone.Tap(phone.WaitUntil(screen => screen.Find("Pay $105.95", "button") != null).Find("Pay $105.95", "button"));
            Assert.Contains("Pay out", phone.WaitForDialog().Text);
            phone.Answer("Yes");
            // Settlement is asynchronous on the server, so the test polls until the card payment
            // is marked Settled.
            phone.WaitUntil(_ => harness.Server.Store.Typed<Payment>("biz-shop").Single(p => p.Id == "pay-card").Settled);

            var payments = harness.Server.Store.Typed<Payment>("biz-shop");
            var payout = payments.Single(p => p.Id == "pay-card").Payouts.Single();
            // PayoutAmount is in cents: 10695 is the 106.95 left after the 3.05 fee. The 1.00 cash
            // fee is not taken from it; it is recorded on the cash payment below.
            Assert.Equal((110m, 10695L, 3.05m), (payout.SettledAmount, payout.PayoutAmount, payout.PayoutFees));
            var cash = payments.Single(p => p.Id == "pay-cash");
            Assert.Equal((true, 1m), (cash.FeeSettled, cash.FeeSettledAmount));

            // Searching "paid" (the card payments; the cash one's takings stay in the till) lists
            // the day's 140.00 spend with both fees its customers paid.
            phone.WaitForText("$190.00");
            // The first entry on the payouts page is taken as the search box, and the first tap
            // target below as the control that runs the search.
            phone.Type(phone.ReadScreen().Elements.First(e => e.Kind == "entry"), "paid");
            phone.Tap(phone.ReadScreen().Elements.First(e => e.Kind == "tap"));
            var found = phone.WaitUntil(screen => screen.Shows("$140.00") && !screen.Shows("$190.00"));
            // "+ $3.00" is the two settled visits' fees of 1.50 each.
            Assert.Equal("+ $3.00", found.Elements[found.Find("Fee Paid", "label").Number].Text);
        }

        /// <summary>
        /// The entry of the app's titled entry control: its title label comes after the entry.
        /// </summary>
        /// <summary>
        /// A USA product payout's type, account name, routing number and account number twice; the bank name is left.
        /// </summary>
        private static void FillUsPayoutForm(StandInPhone phone, Screen form, string accountName, string accountNumber)
        {
            // "Product" matches the PayoutType the payout tests assert after saving.
            phone.Pick(form.FindField("Payout Type", "picker"), "Product");
            phone.Type(EntryTitled(form, "Account Name"), accountName);
            // Every payout filled here uses the same routing number, which the first test checks
            // in the store.
            phone.Type(EntryTitled(form, "Routing Number"), "021000021");
            phone.Type(EntryTitled(form, "Account Number"), accountNumber);
            phone.Type(EntryTitled(form, "Re-Enter Account Number"), accountNumber);
        }

        /// <summary>
        /// On these titled entries the entry comes before its title label in the element order, so
        /// the last entry numbered below the label is taken. The label must match the title
        /// exactly, so "Account Number" never picks "Re-Enter Account Number". First and Last throw
        /// if the label or a preceding entry is missing.
        /// </summary>
        internal static ScreenElement EntryTitled(Screen screen, string title)
        {
            var label = screen.Elements.First(e => e.Kind == "label" && e.Text == title);

            return screen.Elements.Last(e => e.Kind == "entry" && e.Number < label.Number);
        }

        /// <summary>
        /// A shop with one branch in the country and its owner.
        /// </summary>
        internal static void Seed(JobHarness harness, string businessId, string countryCode, string country, string mobile, UserRoles role = UserRoles.BranchAdmin)
        {
            // The trial ended 30 days ago but the subscription runs 60 more days; with this, the
            // tests expect MainPage right after login.
            harness.Seed(new BusinessEntity
            {
                Id = businessId,
                BusinessId = businessId,
                CompanyName = "Corner Shop",
                Category = BusinessCategories.Retail,
                Currency = country == "US" ? "USD" : "INR",
                AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(-30),
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(60),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-" + businessId, BranchName = "Main Street", CountryCode = countryCode, Country = country, PayoutsEnabled = true } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            // Ids follow the pattern "user-" + businessId and "br-" + businessId, matching the
            // branch above. The owner is a BranchAdmin unless another role is given.
            harness.Seed(new UserProfile
            {
                Id = "user-" + businessId,
                BusinessId = businessId,
                BranchId = "br-" + businessId,
                CountryCode = countryCode,
                MobileNumber = mobile,
                UserName = "Dana Lee",
                FirstName = "Dana",
                EmailId = "dana@shop.example",
                Active = true,
                Role = role
            });
        }
    }
}
