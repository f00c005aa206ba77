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
    /// The settings menu's jobs: the business and its branches, its staff, its customer programme.
    /// </summary>
    [Collection("Phone")]
    public class SettingsTests
    {
        private const string BusinessId = "biz-glow";
        private const string OwnerMobile = "9876500021";
        private const string AdminMobile = "+15550001111";

        [Fact]
        public async Task TheOwnerEditsTheBranchAndAddsASecondOne()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 2);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Branch Setup");
            phone.Tap(phone.WaitForText("Branch Locations").Find("Main Road"));
            phone.WaitForPage<BranchSetupPage>();
            phone.Type("Contact name", "Anita Rao");
            SaveAndConfirm(phone, "Save");
            phone.WaitForPage<BranchesPage>();

            // The title bar's add button opens an empty branch page.
            phone.Tap(phone.ReadScreen().Elements.First(element => element.Kind == "tap"));
            phone.WaitForPage<BranchSetupPage>();
            phone.Type("Branch name", "Lake View");
            phone.Type("Branch address", "4 Lake Road, Bengaluru, Karnataka, 560034, India");
            phone.Type("Contact name", "Vikram Shetty");
            phone.Type("Contact phone", "9876500031");
            phone.Type("Contact e-mail", "lake@glow.example");
            SaveAndConfirm(phone, "Save");
            var list = phone.WaitUntil(screen => screen.Page is BranchesPage && screen.Shows("Lake View"));
            Assert.True(list.Shows("Main Road"));

            var branches = StoredBusiness(harness).BranchLocations;
            Assert.Equal("Anita Rao", branches.Single(b => b.BranchId == "001").ContactName);
            var added = branches.Single(b => b.BranchId == "002");
            Assert.Equal(("Lake View", "+91", "560034"), (added.BranchName, added.CountryCode, added.ZipCode));
            Assert.Equal("INV2", added.InvoiceLabels.Single(label => label.Active).Description);

            // The plan allows two branches: a third is not offered.
            phone.Tap(list.Elements.First(element => element.Kind == "tap"));
            Assert.Contains("number of branches your plan allows", phone.WaitForDialog().Message);
        }

        [Fact]
        public async Task APlatformAdminDeletesABranch()
        {
            await using var harness = await JobHarness.StartServerAsync(AdminMobile);
            SeedSalon(harness, maximumBranches: 2, new BranchLocation { BranchId = "002", BranchName = "Lake View", CountryCode = "+91", Address = "4 Lake Road" });
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001111");
            phone.Tap(phone.WaitForText("Glow Salon").Find("Main Road"));
            phone.WaitForText("Hello Platform!");
            phone.Tab("Settings");

            OpenMenuItem(phone, "Branch Setup");
            phone.Tap(phone.WaitForText("Branch Locations").Find("Lake View"));
            phone.WaitForPage<BranchSetupPage>();
            phone.Tap("Delete");
            Assert.Equal("Delete this branch?", phone.WaitForDialog().Message);
            phone.Answer("Yes");

            phone.WaitUntil(screen => screen.Page is BranchesPage && !screen.Shows("Lake View"));
            Assert.Equal(new[] { "001" }, StoredBusiness(harness).BranchLocations.Select(b => b.BranchId));
        }

        /// <summary>
        /// Launches the app, logs the user in and opens the Settings tab.
        /// </summary>
        private static StandInPhone LogInToSettings(JobHarness harness, string countryCode, string mobile)
        {
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, countryCode, mobile);
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);
            phone.Tab("Settings");

            return phone;
        }

        private static void OpenMenuItem(StandInPhone phone, string item)
        {
            phone.Tap(phone.WaitForText(item).Find(item));
        }

        /// <summary>
        /// Taps the page's save button and confirms the changes.
        /// </summary>
        private static void SaveAndConfirm(StandInPhone phone, string save)
        {
            phone.Tap(phone.ReadScreen().Find(save, "button"));
            Assert.Equal("Save the changes?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
        }

        private static BusinessEntity StoredBusiness(JobHarness harness)
        {
            return harness.Server.Store.Typed<BusinessEntity>(BusinessId).Single();
        }

        /// <summary>
        /// A salon in India with its main branch (and any other branches given), within its
        /// subscription, and its owner.
        /// </summary>
        private static void SeedSalon(JobHarness harness, int maximumBranches, params BranchLocation[] otherBranches)
        {
            var main = new BranchLocation
            {
                BranchId = "001",
                BranchName = "Main Road",
                Address = "12 MG Road, Bengaluru, Karnataka, 560001, India",
                CountryCode = "+91",
                ContactName = "Ravi Kumar",
                ContactPhoneNumber = OwnerMobile,
                ContactEmailId = "main@glow.example",
                ReservationsDisabled = true,
                InvoiceLabels = new List<InvoiceLabel> { new InvoiceLabel { Description = "INV1", Active = true, TaxIncluded = true } }
            };
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Glow Salon",
                Category = BusinessCategories.Salon,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.AddDays(60),
                MaximumAllowedBranches = maximumBranches,
                BranchLocations = new[] { main }.Concat(otherBranches).ToList(),
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            harness.Seed(new UserProfile
            {
                Id = "user-ravi",
                BusinessId = BusinessId,
                BranchId = "001",
                CountryCode = "+91",
                MobileNumber = OwnerMobile,
                UserName = "Ravi Kumar",
                FirstName = "Ravi",
                LastName = "Kumar",
                EmailId = "ravi@glow.example",
                Active = true,
                Role = UserRoles.Owner
            });
        }
    }
}
