/*
 * Drives the phone app end to end against a server started fresh for each test. Each test seeds
 * one salon business, launches the app, logs in through the saved-login helper, waits for the main
 * page, and then moves through tabs by their labels. SeedSalon and WaitForMainPage are the shared
 * steps, and the seeding always happens before launch, so the data is on the server before the app
 * logs in. The class is in the xUnit "Phone" collection, whose tests run one at a time. That
 * matters because WaitForMainPage reads the static Application.Current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Phone;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The main page after login: its tabs' first screens with the business's data, the tablet's
    /// main page, and log out.
    /// </summary>
    [Collection("Phone")]
    public class MainTabsTests
    {
        /// <summary>
        /// The owner's mobile number. SeedSalon gives it to the seeded user, and each test logs in
        /// with it and "+91", so the two must stay the same for login to find the user.
        /// </summary>
        private const string OwnerMobile = "9876500011";

        [Fact]
        public async Task TheTabsFirstScreensShowTheBusinessData()
        {
            // Await using disposes the harness when the test ends, including when an assertion
            // throws.
            await using var harness = await JobHarness.StartServerAsync();
            // With 5 days left, SubscriptionEndDate is today's UTC date plus 5 days at noon, so
            // the reminder below names 5. The other tests pass 60, far from the end.
            SeedSalon(harness, subscriptionDaysLeft: 5);
            var phone = harness.Launch(fingerprint: true);
            // The country code matches the seeded user's CountryCode.
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            // Five days before the subscription ends the main page reminds the owner.
            var reminder = phone.WaitForDialog();
            // The number in the text comes from subscriptionDaysLeft, so changing the seed changes
            // the expected phrase.
            Assert.Contains("subscription ends in 5 day(s)", reminder.Text);
            // The reminder is dismissed before the test waits for the main page.
            phone.Answer("Ok");
            // Launched without tablet: true, so the phone's MainPage is expected, not
            // MainPageTablet.
            WaitForMainPage<MainPage>(harness);

            phone.Tab("Customers");
            // Lower-case "meena" must still find "Meena Iyer", so the search is expected to ignore
            // case.
            phone.Type("Name or Phone Number", "meena");
            phone.Enter("Name or Phone Number");
            var customers = phone.WaitForText("Meena Iyer");
            // The other seeded customer must be filtered out, not just listed below.
            Assert.False(customers.Shows("Suresh Nair"));

            phone.Tab("Campaigns");
            // Only the live campaign of this business may show. The other seeded campaign is both
            // ended and of another business id.
            var campaigns = phone.WaitForText("Diwali Glow");
            Assert.False(campaigns.Shows("Old Summer Offer"));

            phone.Tab("Messages");
            var messages = phone.WaitForText("Is Saturday 4pm free?");
            // The conversation row shows the sending customer's name next to the last message.
            Assert.True(messages.Shows("Meena Iyer"));

            phone.Tab("Settings");
            // Settings shows the logged-in user's UserName and the Logout item.
            var settings = phone.WaitForText("Ravi Kumar");
            Assert.True(settings.Shows("Logout"));
        }

        [Fact]
        public async Task ATabletShowsTheTabletMainPageWithItsTabs()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, subscriptionDaysLeft: 60);
            var phone = harness.Launch(tablet: true, fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);

            // With tablet: true the main page must be MainPageTablet, and its header lists the
            // tabs, Campaigns among them.
            var main = WaitForMainPage<MainPageTablet>(harness);
            Assert.Contains("Campaigns", main.Header);

            // The parent of the page that shows the list is checked, so the list sits inside the
            // tablet's split page rather than being a page of its own.
            phone.Tab("Campaigns");
            // Each tab is a split page: its list is the side panel.
            Assert.IsType<CampaignsPageTablet>(phone.WaitForText("Diwali Glow").Page.Parent);
            phone.Tab("Settings");
            // Settings follows the same rule: the page holding Logout sits inside
            // SettingsPageTablet.
            Assert.IsType<SettingsPageTablet>(phone.WaitForText("Logout").Page.Parent);
        }

        [Fact]
        public async Task LoggingOutFromSettingsReturnsToTheLoginPage()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, subscriptionDaysLeft: 60);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            WaitForMainPage<MainPage>(harness);

            phone.Tab("Settings");
            phone.WaitForText("Logout");
            phone.Tap("Logout");
            // Logout asks for confirmation first; answering Ok carries it out.
            Assert.Contains("Log out?", phone.WaitForDialog().Text);
            phone.Answer("Ok");

            // After logging out the app's page is LoginPage again.
            phone.WaitForPage<LoginPage>();
            // The session the launch page opened is closed on the server.
            var session = harness.Server.Store.Typed<LoginActivity>("biz-salon").Single(a => a.UserId == "user-ravi");
            // Single expects exactly one login activity for the owner in this business. A
            // LoggedOutOn other than default means the logout stamped a time on it.
            Assert.NotEqual(default, session.LoggedOutOn);
        }

        /// <summary>
        /// Waits until the app's main page is a page of this type.
        /// </summary>
        private static Screen WaitForMainPage<TPage>(JobHarness harness)
        {
            // The predicate ignores the screen it is given and reads the app's current main page
            // inside Phone.Run, testing only its type. WaitUntil returns the screen at which the
            // test first held.
            return harness.Phone.WaitUntil(_ => harness.Phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is TPage);
        }

        /// <summary>
        /// A salon in India with one branch, its owner, two customers, a live campaign of the
        /// branch and an ended one of another business, and a customer's message to the owner.
        /// </summary>
        private static void SeedSalon(JobHarness harness, int subscriptionDaysLeft)
        {
            // The business uses OTP login, and its subscription ends at noon UTC on the day
            // subscriptionDaysLeft ahead. For example, 5 gives today plus 5 days at 12:00.
            harness.Seed(new BusinessEntity
            {
                Id = "biz-salon",
                BusinessId = "biz-salon",
                CompanyName = "Glow Salon",
                Category = BusinessCategories.Salon,
                Currency = "INR",
                AuthMode = AuthModes.OTP,
                TrialEndDate = DateTime.UtcNow.AddDays(-30),
                SubscriptionEndDate = DateTime.UtcNow.Date.AddDays(subscriptionDaysLeft).AddHours(12),
                BranchLocations = new List<BranchLocation> { new BranchLocation { BranchId = "br-main", BranchName = "Main Road", CountryCode = "+91" } },
                Tiers = new List<Tier> { new Tier { Name = "Silver", Default = true } }
            });
            // The owner is an active BranchAdmin of the business's only branch. Id, mobile and
            // country code must match what the tests log in with and look up.
            harness.Seed(new UserProfile
            {
                Id = "user-ravi",
                BusinessId = "biz-salon",
                BranchId = "br-main",
                CountryCode = "+91",
                MobileNumber = OwnerMobile,
                UserName = "Ravi Kumar",
                FirstName = "Ravi",
                EmailId = "ravi@glow.example",
                Active = true,
                Role = UserRoles.BranchAdmin
            });
            // Both customers are on the Silver tier, the business's default tier.
            harness.Seed(new CustomerPass { Id = "pass-meena", BusinessId = "biz-salon", CustomerId = "cus-meena", UserName = "Meena Iyer", CountryCode = "+91", MobileNumber = "9000000001", TierName = "Silver" });
            harness.Seed(new CustomerPass { Id = "pass-suresh", BusinessId = "biz-salon", CustomerId = "cus-suresh", UserName = "Suresh Nair", CountryCode = "+91", MobileNumber = "9000000002", TierName = "Silver" });
            // The live campaign: started 2 days ago, ends in 10, status Active, in this business's
            // branch.
            harness.Seed(new Campaign { Id = "camp-diwali", BusinessId = "biz-salon", BranchId = "br-main", Name = "Diwali Glow", Start = DateTime.UtcNow.AddDays(-2), End = DateTime.UtcNow.AddDays(10), Status = CampaignStatus.Active, Segments = new List<CampaignSegment>() });
            // This campaign belongs to another business id and ended 60 days ago, so it must never
            // show in this business's Campaigns tab.
            harness.Seed(new Campaign { Id = "camp-other", BusinessId = "biz-other", BranchId = "br-other", Name = "Old Summer Offer", Start = DateTime.UtcNow.AddDays(-90), End = DateTime.UtcNow.AddDays(-60), Status = CampaignStatus.Ended, Segments = new List<CampaignSegment>() });
            // GroupId joins the customer's id and the owner's id with a comma. The customer is
            // marked as both sender and customer, and the message is already sent, 20 minutes ago.
            harness.Seed(new MessageData
            {
                Id = "msg-1",
                BusinessId = "biz-salon",
                CompanyName = "Glow Salon",
                UserId = "cus-meena",
                GroupId = "cus-meena,user-ravi",
                Message = "Is Saturday 4pm free?",
                MessageDT = DateTime.UtcNow.AddMinutes(-20),
                MediaList = new List<MessageMedia>(),
                MessageUsers = new List<MessageUser>
                {
                    new MessageUser { UserId = "cus-meena", Name = "Meena Iyer", FirstName = "Meena", Sender = true, Customer = true },
                    new MessageUser { UserId = "user-ravi", Name = "Ravi Kumar", FirstName = "Ravi" }
                },
                Sent = true
            });
        }
    }
}
