/*
 * Drives the platform admin's pages on the harness's phone against a server started by the
 * harness, and checks the server's stored app options after each change. Both tests begin with
 * StartAsAdminAsync, which seeds the options and a business, logs the owner in and opens the
 * Settings tab. Each step finds controls by their text or kind, answers the confirming dialog, and
 * waits for the screen to settle before reading the store. Admin users are kept as one
 * comma-joined string, so adding and removing are both checked by comparing that whole string.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views.Admin;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The platform admin's pages in the Settings tab, on the phone against the server stand-in.
    /// </summary>
    [Collection("Phone")]
    public class AdminTests
    {
        [Fact]
        public async Task ThePlatformAdminAddsAndRemovesAnAdminUser()
        {
            await using var harness = await StartAsAdminAsync();
            var phone = harness.Phone;

            // WaitForText returns the screen once the label is drawn, so Find searches a screen
            // that already holds it.
            phone.Tap(phone.WaitForText("Admin Users").Find("Admin Users"));
            var list = phone.WaitForPage<AdminUsersPage>();
            Assert.NotNull(list.Find("ops@harbour.example"));

            // A new admin in an admin domain.
            phone.Tap(list.Elements.First(e => e.Kind == "tap" || e.Kind == "image"));
            var setup = phone.WaitForPage<AdminUserSetupPage>();
            // The address is typed in mixed case; the checks below expect it lower-cased on screen
            // and in the store.
            phone.Type(setup.Elements.First(e => e.Kind == "entry"), "New@Harbour.example");
            phone.Tap("Save");
            phone.WaitForDialog();
            // Save raises a confirming dialog, and answering Yes lets the save go ahead.
            phone.Answer("Yes");
            list = phone.WaitForPage<AdminUsersPage>();
            phone.WaitUntil(s => s.Shows("new@harbour.example"));
            // The new user is appended after the seeded one with a bare comma, so both the order
            // and the separator matter to this check.
            Assert.Equal("ops@harbour.example,new@harbour.example", harness.Server.Store.AppOptions.AdminUsers);

            // The first one removed.
            phone.Tap(phone.ReadScreen().Find("ops@harbour.example"));
            // Tapping an existing row opens the same setup page, which now offers Delete.
            phone.WaitForPage<AdminUserSetupPage>();
            phone.Tap("Delete");
            phone.WaitForDialog();
            phone.Answer("Yes");
            // Waiting for the page, the gone row and the kept row in one condition means the store
            // is read only after the list has reloaded.
            phone.WaitUntil(s => s.Page is AdminUsersPage && !s.Shows("ops@harbour.example") && s.Shows("new@harbour.example"));
            Assert.Equal("new@harbour.example", harness.Server.Store.AppOptions.AdminUsers);
        }

        [Fact]
        public async Task ThePlatformAdminChangesASystemOptionAndReadsItInTheServersLog()
        {
            await using var harness = await StartAsAdminAsync();
            var phone = harness.Phone;

            phone.Tap(phone.WaitForText("System Config").Find("System Config"));
            phone.Tap(phone.WaitForText("Miscellaneous Configuration").Find("Miscellaneous Configuration"));
            phone.WaitForPage<SystemSettingsPage>();
            phone.Type("Support Email", "help@harbour.example");
            phone.Tap(phone.ReadScreen().Elements.First(e => e.Kind == "tap" || e.Kind == "image"));
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("OK");
            Assert.Equal("help@harbour.example", harness.Server.Store.AppOptions.SupportEmail);
            // Saving one option leaves the seeded admin list as it was.
            Assert.Equal("ops@harbour.example", harness.Server.Store.AppOptions.AdminUsers);

            phone.Back();
            // Two steps back leave the settings page and then the System Config menu.
            phone.Back();
            phone.Tap(phone.WaitForText("System Logs").Find("System Logs"));
            // Log files are listed by UTC day, so today's file holds the requests this test has
            // just made.
            var today = $"log-{DateTime.UtcNow:yyyy-MM-dd}.txt";
            phone.Tap(phone.WaitForText(today).Find(today));
            var log = phone.WaitUntil(s => s.Page is SystemLogPage && s.Elements.Any(e => e.Kind == "editor" && e.Text.Contains("/Account/SaveAppConfig")));
            // The same file also records the list request sent when System Logs was opened.
            Assert.Contains("/Account/GetAppLogList", log.Elements.First(e => e.Kind == "editor").Text);
        }

        /// <summary>
        /// The server with a business and a platform admin (admin domain harbour.example, one admin
        /// user), the admin logged in with the business picked, on the Settings tab.
        /// </summary>
        private static async Task<JobHarness> StartAsAdminAsync()
        {
            var harness = await JobHarness.StartServerAsync("+15550001111");
            // Stored before the app starts, so the admin list begins with exactly one user.
            harness.Server.Store.SaveAppOptions(new AppOptions { AdminDomains = "harbour.example", AdminUsers = "ops@harbour.example" });
            harness.Seed(new BusinessEntity
            {
                Id = "biz-harbour",
                BusinessId = "biz-harbour",
                CompanyName = "Harbour Garage",
                Category = BusinessCategories.Salon,
                AuthMode = AuthModes.OTP,
                SubscriptionEndDate = DateTime.UtcNow.Date.AddMonths(6),
                BranchLocations = new[] { new BranchLocation { BranchId = "br-quay", BranchName = "Harbour Quay", CountryCode = "+1", City = "Springfield" } }.ToList()
            });

            var phone = harness.Launch(fingerprint: true);
            // The country code and local number joined give the number the server was started
            // with: +1 and 5550001111 make +15550001111.
            SavedLogin.LogIn(harness, "+1", "5550001111");
            phone.Tap(phone.WaitForText("Harbour Garage").Find("Harbour Quay"));
            // The dashboard is ready once it shows Overview together with the chosen branch.
            phone.WaitUntil(s => s.Shows("Overview") && s.Shows("Harbour Quay"));
            phone.Tab("Settings");
            return harness;
        }
    }
}
