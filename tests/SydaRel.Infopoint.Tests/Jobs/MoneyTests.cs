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
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);

            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("Payout Setup").Find("Payout Setup"));
            phone.Tap(phone.WaitForPage<PayoutBranchesPage>().Find("Main Street", "tap"));
            var form = phone.WaitForPage<PayoutSetupPage>();
            phone.Pick(form.FindField("Payout Type", "picker"), "Product");
            phone.Type(EntryTitled(form, "Account Name"), "Corner Shop LLC");
            phone.Type(EntryTitled(form, "Routing Number"), "021000021");
            phone.Type(EntryTitled(form, "Account Number"), "123456789012");
            phone.Type(EntryTitled(form, "Re-Enter Account Number"), "123456789012");

            // The bank name is left empty: the page says every field is needed.
            phone.Tap("Save");
            phone.Answer("Yes");
            Assert.Contains("All fields are mandatory.", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            phone.Type(EntryTitled(phone.ReadScreen(), "Bank Name"), "First Bank");
            phone.Tap("Save");
            phone.Answer("Yes");
            Assert.Contains("Changes saved.", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            var payout = harness.Server.Store.Typed<BusinessEntity>("biz-shop").Single().BranchLocations.Single().Payout.Single();
            Assert.Equal(("Product", "Corner Shop LLC", "123456789012", "021000021", "First Bank"),
                (payout.PayoutType, payout.PayoutAccountName, payout.PayoutAccountNumber, payout.PayoutAccountFICode, payout.PayoutAccountBankName));
        }

        [Fact]
        public async Task AUpiIdIsSetUp()
        {
            await using var harness = await JobHarness.StartServerAsync();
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

        /// <summary>
        /// The entry of the app's titled entry control: its title label comes after the entry.
        /// </summary>
        internal static ScreenElement EntryTitled(Screen screen, string title)
        {
            var label = screen.Elements.First(e => e.Kind == "label" && e.Text == title);

            return screen.Elements.Last(e => e.Kind == "entry" && e.Number < label.Number);
        }

        /// <summary>
        /// A shop with one branch in the country and its owner.
        /// </summary>
        internal static void Seed(JobHarness harness, string businessId, string countryCode, string country, string mobile)
        {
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
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-" + businessId, BranchName = "Main Street", CountryCode = countryCode, Country = country } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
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
                Role = UserRoles.BranchAdmin
            });
        }
    }
}
