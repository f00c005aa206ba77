/*
 * Runs the Settings menu's jobs end to end against a server the harness starts for each test. Each
 * test seeds a salon business, its owner and sometimes extra records into the server's store, then
 * launches the app and logs in through SavedLogin. It then taps, types and answers dialogs as a
 * person would, and asserts on both the screen and the stored records. Seeding has to come before
 * launch and login, because the login is made for the seeded owner. The private helpers wrap
 * repeated sequences such as saving with its confirmation dialog or filling a new tier, user or
 * group page. xUnit runs tests that share the "Phone" collection one at a time.
 */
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
        /// <summary>
        /// Key for every store query in this class; StoredBusiness's Single() needs exactly one
        /// business stored under it.
        /// </summary>
        private const string BusinessId = "biz-glow";
        /// <summary>
        /// Used as the seeded owner's mobile number, as the main branch's contact phone and as the
        /// login number, so all three line up.
        /// </summary>
        private const string OwnerMobile = "9876500021";
        /// <summary>
        /// Passed to StartServerAsync by the platform-admin tests. Those tests then log in with
        /// "+1" and "5550001111", this number split into country code and local part, and land on a
        /// list of businesses.
        /// </summary>
        private const string AdminMobile = "+15550001111";

        /// <summary>
        /// The plan allows two branches and one is seeded, so exactly one more can be added. The
        /// later taps check that the limit is then enforced.
        /// </summary>
        [Fact]
        public async Task TheOwnerEditsTheBranchAndAddsASecondOne()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 2);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Branch Setup");
            // Waits for the list heading, then taps the Main Road row on that same screen.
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
            // WaitUntil returns the screen it matched, so list is the branches list as it stood
            // after the add. Its first tap element is reused below.
            var list = phone.WaitUntil(screen => screen.Page is BranchesPage && screen.Shows("Lake View"));
            Assert.True(list.Shows("Main Road"));

            // Reads the saved branches from the server's store, not from the screen, so the
            // asserts check what the save actually sent.
            var branches = StoredBusiness(harness).BranchLocations;
            Assert.Equal("Anita Rao", branches.Single(b => b.BranchId == "001").ContactName);
            var added = branches.Single(b => b.BranchId == "002");
            // The new branch is expected to get id 002 after the seeded 001. Its zip, 560034, is
            // the code typed inside the address, and its country code is +91, which was never
            // typed.
            Assert.Equal(("Lake View", "+91", "560034"), (added.BranchName, added.CountryCode, added.ZipCode));
            // The seeded branch has the label INV1; the new branch is expected to have exactly one
            // active label, INV2.
            Assert.Equal("INV2", added.InvoiceLabels.Single(label => label.Active).Description);

            // The plan allows two branches: a third is not offered.
            phone.Tap(list.Elements.First(element => element.Kind == "tap"));
            Assert.Contains("number of branches your plan allows", phone.WaitForDialog().Message);
            phone.Answer("OK");

            // User Setup names both branches; the owner's user is given the new one.
            phone.Back();
            OpenMenuItem(phone, "User Setup");
            phone.Tap(phone.WaitForText("Ravi Kumar").Find("Ravi Kumar"));
            var user = phone.WaitUntil(screen => screen.Page is UserSetupPage && screen.Shows("Lake View"));
            Assert.True(user.Shows("Main Road"));
            // Toggles the element numbered one below the Lake View label, which is the switch
            // placed just before that label.
            phone.Toggle(user.Find("Lake View", "label").Number - 1);
            SaveAndConfirm(phone, "SAVE");
            // Saving a user brings up a separate "Changes saved." dialog, unlike a branch save,
            // which goes straight back to the list.
            ConfirmChangesSaved(phone);
            phone.WaitForPage<UsersPage>();
            // The owner is the only seeded user, so Single holds; the owner's branch changes from
            // 001 to 002.
            Assert.Equal("002", harness.Server.Store.Typed<UserProfile>(BusinessId).Single().BranchId);
        }

        [Fact]
        public async Task OnATabletBranchSetupOpensTheCurrentBranchBesideTheMenu()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 2);
            // A tablet launch shows MainPageTablet rather than the MainPage that LogInToSettings
            // waits for, so these steps are spelled out here.
            var phone = harness.Launch(tablet: true, fingerprint: true);
            SavedLogin.LogIn(harness, "+91", OwnerMobile);
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPageTablet);
            phone.Tab("Settings");

            OpenMenuItem(phone, "Branch Setup");
            // The menu stays beside the page it opens: the screen turns to that page.
            phone.Tap(phone.ReadScreen().Elements.First(element => element.Kind == "menu"));
            // The page is only ready once its Branch name field holds Main Road; typing earlier
            // could be overwritten when the branch loads.
            phone.WaitUntil(screen => screen.Page is BranchSetupPage && screen.FindField("Branch name", "entry")?.Text == "Main Road");
            phone.Type("Contact name", "Anita Rao");
            SaveAndConfirm(phone, "Save");
            // Polls the store, because on a tablet the save leaves the page in place and there is
            // no page change to wait for.
            phone.WaitUntil(_ => StoredBusiness(harness).BranchLocations.Single(b => b.BranchId == "001").ContactName == "Anita Rao");
        }

        [Fact]
        public async Task InIndiaTheBranchsReminderTimeIsKeptWhenTheBranchIsSaved()
        {
            // The app's local time is the test process's: India's for this test only.
            var zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Kolkata");
            TimeZoneInfo.ClearCachedData();
            try
            {
                await using var harness = await JobHarness.StartServerAsync();
                SeedSalon(harness, maximumBranches: 1);
                var business = StoredBusiness(harness);
                // 03:00 in India, kept as a UTC time of day.
                business.BranchLocations[0].ServiceReminderTriggerTime = new TimeSpan(21, 30, 0);
                // Writes the changed business back into the store, so the app loads the branch
                // with this reminder time.
                harness.Seed(business);
                var phone = LogInToSettings(harness, "+91", OwnerMobile);

                OpenMainRoadBranch(phone);
                SaveAndConfirm(phone, "Save");
                phone.WaitForPage<BranchesPage>();
                // The branch is saved with no edits, so the stored time must come back exactly as
                // 21:30 after being loaded into the page and saved again.
                Assert.Equal(new TimeSpan(21, 30, 0), StoredBusiness(harness).BranchLocations.Single().ServiceReminderTriggerTime);
            }
            finally
            {
                // Puts back the earlier TZ. If it was unset, zone is null, and setting null
                // removes the variable. The cache is cleared again so later tests get the original
                // zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public async Task InTheUsaABranchWithItsTaxIdIsSavedWhenEdited()
        {
            await using var harness = await JobHarness.StartServerAsync();
            // countryCode "+1" gives the business USD and makes the branch and owner American.
            SeedSalon(harness, maximumBranches: 1, countryCode: "+1");
            var business = StoredBusiness(harness);
            // A registration id and a tax rate are seeded on the branch; only the contact name is
            // edited, and the registration id must survive the save.
            business.BranchLocations[0].RegistrationId = "123456789";
            business.BranchLocations[0].TaxPercent = 8.875M;
            harness.Seed(business);
            var phone = LogInToSettings(harness, "+1", OwnerMobile);

            OpenMainRoadBranch(phone);
            phone.Type("Contact name", "Dana Whitfield");
            SaveAndConfirm(phone, "Save");
            phone.WaitForPage<BranchesPage>();
            var branch = StoredBusiness(harness).BranchLocations.Single();
            Assert.Equal(("Dana Whitfield", "123456789"), (branch.ContactName, branch.RegistrationId));
        }

        [Fact]
        public async Task APlatformAdminDeletesABranch()
        {
            await using var harness = await JobHarness.StartServerAsync(AdminMobile);
            // The optional branch is passed by position after maximumBranches, so the business
            // starts with branches 001 and 002.
            SeedSalon(harness, maximumBranches: 2, new BranchLocation { BranchId = "002", BranchName = "Lake View", CountryCode = "+91", Address = "4 Lake Road" });
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001111");
            // After an admin login a list of businesses appears; tapping the Main Road row under
            // Glow Salon opens that branch's dashboard, where the greeting then shows.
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
            // Only branch 001 remains in the stored business after the delete.
            Assert.Equal(new[] { "001" }, StoredBusiness(harness).BranchLocations.Select(b => b.BranchId));
        }

        [Fact]
        public async Task TheOwnerAddsTwoUsersEditsOneAndDeletesTheOther()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "User Setup");
            phone.WaitForText("Ravi Kumar");

            // Meera signs in by e-mail, left empty at first: refused, and nobody is added.
            AddUser(phone, string.Empty, "meera", "nair", "9876500041");
            Assert.Contains("Enter the user's e-mail address", phone.WaitForDialog().Message);
            phone.Answer("OK");
            // The store still holds only the owner, so the refused save added no user.
            Assert.Single(harness.Server.Store.Typed<UserProfile>(BusinessId));
            // The new-user page is still open with its fields filled, so only the e-mail is typed
            // before saving again; AddUser would open a fresh page.
            phone.Type("Email", "meera@glow.example");
            SaveNewUser(phone);
            ConfirmChangesSaved(phone);
            AddUser(phone, "arjun@glow.example", "arjun", "das", "9876500042");
            // AddUser ends at the "Save the changes?" answer, so the saved notice that follows is
            // handled here.
            ConfirmChangesSaved(phone);
            var users = phone.WaitUntil(screen => screen.Page is UsersPage && screen.Shows("Arjun Das"));
            Assert.True(users.Shows("Meera Nair"));

            phone.Tap(users.Find("Meera Nair"));
            phone.WaitForPage<UserSetupPage>();
            phone.Type("Job title", "Senior Stylist");
            // Editing an existing user skips the login-method notice SaveNewUser expects: only the
            // confirmation and the saved dialogs appear.
            phone.Tap("SAVE");
            Assert.Equal("Save the changes?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            phone.Tap(phone.WaitUntil(screen => screen.Page is UsersPage).Find("Arjun Das"));
            phone.WaitForPage<UserSetupPage>();
            phone.Tap("DELETE");
            Assert.Equal("Delete this user?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
            phone.WaitUntil(screen => screen.Page is UsersPage && !screen.Shows("Arjun Das") && screen.Shows("Meera Nair"));

            var stored = harness.Server.Store.Typed<UserProfile>(BusinessId);
            // The names were typed in lower case ("meera", "nair") and are expected back
            // capitalised. They are ordered so the comparison does not depend on store order.
            Assert.Equal(new[] { "Meera Nair", "Ravi Kumar" }, stored.Select(u => u.UserName).OrderBy(n => n));
            var meera = stored.Single(u => u.UserName == "Meera Nair");
            // With an e-mail given, the user is expected to sign in by e-mail, to keep the
            // Operator role and edited job title, and to be on 001, the only branch.
            Assert.Equal(("meera@glow.example", LoginTypes.Email, UserRoles.Operator, "Senior Stylist", "001"), (meera.EmailId, meera.LogInWith, meera.Role, meera.JobTitle, meera.BranchId));
        }

        [Fact]
        public async Task TheOwnerEditsTheBusinessAndAsksForItsDeletion()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Business Setup");
            phone.WaitForPage<BusinessSetupPage>();
            phone.Type("Company Name", "Glow Salon and Spa");
            phone.Type("Website", "www.glowspa.example");
            // The business page has exactly one check box; Single fails if that changes.
            phone.Toggle(phone.ReadScreen().Elements.Single(element => element.Kind == "check"));
            SaveAndConfirm(phone, "Save");
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
            var business = StoredBusiness(harness);
            // A website typed without a scheme is expected back stored as https with an explicit
            // port 443 and a trailing slash.
            Assert.Equal(("Glow Salon and Spa", "https://www.glowspa.example:443/"), (business.CompanyName, business.Website));
            // The subscription end seeded 60 days ahead must not change when the business is
            // saved. Rounding covers the seconds that pass: 59.99 days rounds to 60.
            Assert.Equal(60, Math.Round((business.SubscriptionEndDate - DateTime.UtcNow).TotalDays));

            phone.Tap(phone.ReadScreen().Find("Delete", "button"));
            phone.WaitForPage<BusinessDeleteConfirmationPage>();
            phone.Toggle(phone.ReadScreen().Elements.Single(element => element.Kind == "check"));
            // More than one element reads "Confirm"; the last one is the one tapped.
            phone.Tap(phone.ReadScreen().FindAll("Confirm").Last());
            Assert.Equal("Your request to delete the business has been received.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
            phone.WaitForPage<SettingsPage>();
            Assert.True(StoredBusiness(harness).IsDeleteRequested);
        }

        [Fact]
        public async Task AFailedDeletionRequestTakesTheLoadingIndicatorAway()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Business Setup");
            phone.Tap(phone.WaitForPage<BusinessSetupPage>().Find("Delete", "button"));
            phone.WaitForPage<BusinessDeleteConfirmationPage>();
            phone.Toggle(phone.ReadScreen().Elements.Single(element => element.Kind == "check"));
            // The owner's user is removed meanwhile: the server no longer takes the session and the request throws.
            harness.Server.Store.Remove(nameof(UserProfile), BusinessId, "user-ravi");
            // Marks the output before the tap, so ReadOutputSince below sees only what the failed
            // request writes.
            var mark = phone.OutputMark;
            phone.Tap(phone.ReadScreen().FindAll("Confirm").Last());
            // A "[crash]" line in the output shows that the request threw.
            phone.WaitUntil(_ => phone.ReadOutputSince(mark).Contains("[crash]"));
            // Lets any work still queued after the failure finish before the output is read.
            phone.Settle();
            var loading = phone.ReadOutputSince(mark).Split('\n').Where(line => line.StartsWith("[loading]")).ToList();
            // The last "[loading]" line must be "done": the loading indicator was hidden after the
            // failure. Trim drops a trailing '\r' left over from splitting on '\n'.
            Assert.Equal("[loading] done", loading.Last().Trim());
        }

        [Fact]
        public async Task APlatformAdminDeletesABusiness()
        {
            await using var harness = await JobHarness.StartServerAsync(AdminMobile);
            SeedSalon(harness, maximumBranches: 1);
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, "+1", "5550001111");
            phone.Tap(phone.WaitForText("Glow Salon").Find("Main Road"));
            phone.WaitForText("Hello Platform!");
            phone.Tab("Settings");

            OpenMenuItem(phone, "Business Setup");
            phone.WaitForPage<BusinessSetupPage>();
            phone.Tap("Delete business");
            Assert.Equal("Delete this business?", phone.WaitForDialog().Message);
            phone.Answer("Yes");

            // Deleting the business returns the admin to the business picker.
            phone.WaitForPage<SelectBusinessPage>();
            // The whole store, not just this business, has no businesses left, and no user remains
            // under BusinessId.
            Assert.Empty(harness.Server.Store.All(nameof(BusinessEntity)));
            Assert.Empty(harness.Server.Store.InBusiness(nameof(UserProfile), BusinessId));
        }

        [Fact]
        public async Task TheOwnerChangesTheProfilePicture()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);
            // The harness folder holds a camera folder for the phone; a small file named me.jpg is
            // written into it for the picture choice below.
            var camera = System.IO.Path.Combine(harness.Folder, "phone", "camera");
            System.IO.Directory.CreateDirectory(camera);
            System.IO.File.WriteAllBytes(System.IO.Path.Combine(camera, "me.jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0, 16, (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 0xFF, 0xD9 });

            // Taps the first image on the settings screen, after the owner's name has appeared.
            phone.Tap(phone.WaitForText("Ravi Kumar").Elements.First(element => element.Kind == "image"));
            phone.WaitForDialog();
            phone.Answer("Select Picture");
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            var pictureUrl = harness.Server.Store.Typed<UserProfile>(BusinessId).Single().PictureURL;
            // The stored picture URL is expected to point under the harness server's /images/
            // path.
            Assert.StartsWith(harness.Server.Url + "/images/", pictureUrl);
            // The screen must show an image with exactly the stored URL, so the page refreshes
            // after the upload.
            phone.WaitUntil(screen => screen.Elements.Any(element => element.Kind == "image" && element.Text == pictureUrl));
        }

        [Fact]
        public async Task TheMenuChangesTheLanguageShowsThePricingPageAndSharesTheReferralCode()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Language");
            phone.Tap(phone.WaitForPage<SettingsLanguagePage>().Find("Tamil - தமிழ்"));
            phone.WaitUntil(screen => screen.Page is SettingsPage && screen.Shows("Tamil - தமிழ்"));
            // The language choice is kept in Preferences as "Tamil". It is read through phone.Run
            // so that it is read on the app's side.
            Assert.Equal("Tamil", phone.Run(() => Xamarin.Essentials.Preferences.Get("Language", string.Empty)));

            OpenMenuItem(phone, "Pricing");
            var website = phone.WaitForPage<ShowWebsitePage>();
            Assert.StartsWith("https://www.vendor.example/pricing-in.html", website.Elements.Single(element => element.Kind == "web").Text);
            phone.Tap("Close");
            phone.WaitForPage<SettingsPage>();

            // The referral code is shared rather than shown, so it is found in the output written
            // after this mark; GLOW2026 is the code seeded on the business.
            var mark = phone.OutputMark;
            OpenMenuItem(phone, "Referral Code");
            phone.WaitUntil(_ => phone.ReadOutputSince(mark).Contains("GLOW2026"));

            phone.Toggle(phone.ReadScreen().Find("Fixed POS Terminal", "switch"));
            phone.Type(phone.ReadScreen().Find("Terminal ID", "entry"), "T-7");
            // Settle lets the switch and the entry write their preferences before they are read
            // back.
            phone.Settle();
            Assert.True(phone.Run(() => Xamarin.Essentials.Preferences.Get("FixedPOSTerminal", false)));
            Assert.Equal("T-7", phone.Run(() => Xamarin.Essentials.Preferences.Get("TerminalId", string.Empty)));
        }

        [Fact]
        public async Task TheOwnerAddsTwoTiersEditsOneAndDeletesTheOther()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Tier Setup");
            phone.WaitForText("Silver");
            // Silver, seeded as the default, covers 0 to 999; Gold (1000 to 4999) and Platinum
            // (5000 to 20000) follow it.
            AddTier(phone, "Gold", "2", "1000", "4999");
            AddTier(phone, "Platinum", "3", "5000", "20000");

            phone.Tap(phone.WaitUntil(screen => screen.Page is TiersPage && screen.Shows("Platinum")).Find("Gold"));
            phone.WaitForPage<TierSetupPage>();
            phone.Type("Points Earn Ratio", "2.5");
            SaveAndConfirm(phone, "Save");
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            phone.Tap(phone.WaitForPage<TiersPage>().Find("Platinum"));
            phone.WaitForPage<TierSetupPage>();
            phone.Tap("Delete");
            Assert.Equal("Delete this tier?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
            phone.WaitUntil(screen => screen.Page is TiersPage && !screen.Shows("Platinum"));

            var tiers = StoredBusiness(harness).Tiers;
            Assert.Equal(new[] { "Silver", "Gold" }, tiers.Select(t => t.Name));
            // Gold is tiers[1], after Silver. Its earn ratio is the edited 2.5 rather than the 1
            // that AddTier types, and it is not the default.
            Assert.Equal((1000, 4999, 2.5m, false), (tiers[1].PointsRangeStart, tiers[1].PointsRangeEnd, tiers[1].PointsEarnRatio, tiers[1].Default));
        }

        [Fact]
        public async Task TheOwnerReadsTheWeeksEnquiriesAndClearsOne()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1, countryCode: "+1");
            // Two enquiries are one and two days old and one is thirty days old; only the two
            // recent ones are expected in the list.
            harness.Seed(new CustomerEnquiry { Id = "enq-1", BusinessId = BusinessId, Name = "Dana Whitfield", PhoneNumber = "2125550147", Email = "dana@example.com", Description = "Do you open on Sundays?", CreatedDT = DateTime.UtcNow.AddDays(-2) });
            harness.Seed(new CustomerEnquiry { Id = "enq-2", BusinessId = BusinessId, Name = "Lee Park", Description = "Gift cards?", CreatedDT = DateTime.UtcNow.AddDays(-1) });
            harness.Seed(new CustomerEnquiry { Id = "enq-old", BusinessId = BusinessId, Name = "Old Asker", Description = "Last month", CreatedDT = DateTime.UtcNow.AddDays(-30) });
            var phone = LogInToSettings(harness, "+1", OwnerMobile);

            OpenMenuItem(phone, "Enquiries");
            var list = phone.WaitUntil(screen => screen.Page is CustomerEnquiriesPage && screen.Shows("Dana Whitfield") && screen.Shows("Lee Park"));
            Assert.False(list.Shows("Old Asker"));
            phone.Tap(list.Find("Dana Whitfield"));
            phone.WaitForText("Do you open on Sundays?");
            phone.Tap("Clear");
            Assert.Equal("Save the changes?", phone.WaitForDialog().Message);
            phone.Answer("Yes");

            phone.WaitForPage<CustomerEnquiriesPage>();
            // Clearing marks the enquiry as cleared in the store instead of removing it.
            Assert.True(harness.Server.Store.Typed<CustomerEnquiry>(BusinessId).Single(e => e.Id == "enq-1").IsCleared);
        }

        [Fact]
        public async Task TheOwnerAddsTwoCustomerGroupsRenamesOneAndDeletesTheOther()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            // All three customers' numbers start with 9000, which is the search AddGroup types.
            harness.Seed(new CustomerPass { Id = "pass-meena", BusinessId = BusinessId, CustomerId = "cus-meena", UserName = "Meena Iyer", CountryCode = "+91", MobileNumber = "9000000001" });
            harness.Seed(new CustomerPass { Id = "pass-suresh", BusinessId = BusinessId, CustomerId = "cus-suresh", UserName = "Suresh Nair", CountryCode = "+91", MobileNumber = "9000000002" });
            harness.Seed(new CustomerPass { Id = "pass-kavya", BusinessId = BusinessId, CustomerId = "cus-kavya", UserName = "Kavya Rao", CountryCode = "+91", MobileNumber = "9000000003" });
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Customer Group Setup");
            AddGroup(phone, "Bridal Clients", "Meena Iyer", "Suresh Nair");
            AddGroup(phone, "Weekend Regulars", "Kavya Rao");

            phone.WaitUntil(screen => screen.Page is CustomerGroupsPage && screen.Shows("Weekend Regulars"));
            WaitUntilLoaded(phone);
            phone.Tap(phone.ReadScreen().Find("Bridal Clients"));
            // "Selected (2)" confirms the group loaded both members before the search narrows the
            // list.
            phone.WaitForText("Selected (2)");
            // A search that shows one of the two members leaves the other in the group.
            phone.Type(phone.ReadScreen().Elements.Where(element => element.Kind == "entry").ElementAt(1), "Meena");
            phone.WaitUntil(screen => screen.Shows("Meena Iyer") && !screen.Shows("Suresh Nair"));
            phone.Type(NameEntry(phone), "Bridal Parties");
            SaveAndConfirm(phone, "Save");
            phone.WaitUntil(screen => screen.Page is CustomerGroupsPage && screen.Shows("Bridal Parties"));
            WaitUntilLoaded(phone);
            phone.Tap(phone.ReadScreen().Find("Weekend Regulars"));
            phone.WaitForPage<CustomerGroupSetupPage>();
            phone.Tap(phone.ReadScreen().Find("Delete", "button"));
            Assert.Equal("Delete this group?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
            phone.WaitUntil(screen => screen.Page is CustomerGroupsPage && !screen.Shows("Weekend Regulars"));

            var group = harness.Server.Store.Typed<CustomerGroup>(BusinessId).Single();
            Assert.Equal("Bridal Parties", group.Name);
            // Group members are stored under the pass ids (pass-…), not the customer ids. Both
            // members remain even though the search showed only one.
            Assert.Equal(new[] { "pass-meena", "pass-suresh" }, group.Customers.Select(c => c.CustomerId).OrderBy(id => id));
        }

        /// <summary>
        /// The group page's name field: the first entry (its caption is drawn under it).
        /// </summary>
        private static ScreenElement NameEntry(StandInPhone phone)
        {
            // Takes the first entry on the screen, so it only finds the name field while that
            // field comes before the search box.
            return phone.ReadScreen().Elements.First(element => element.Kind == "entry");
        }

        /// <summary>
        /// Adds a group from the groups list, its customers found by their numbers.
        /// </summary>
        private static void AddGroup(StandInPhone phone, string name, params string[] customers)
        {
            phone.WaitUntil(screen => screen.Page is CustomerGroupsPage);
            WaitUntilLoaded(phone);
            // The first tap element on the groups list is its add button.
            phone.Tap(phone.ReadScreen().Elements.First(element => element.Kind == "tap"));
            var page = phone.WaitForPage<CustomerGroupSetupPage>();
            // The second entry is the customer search; "9000" matches every seeded customer
            // number, so each name given can then be tapped.
            phone.Type(page.Elements.Where(element => element.Kind == "entry").ElementAt(1), "9000");
            foreach (var customer in customers)
            {
                phone.Tap(phone.WaitForText(customer).Find(customer));
            }

            // The name is checked as it is typed, with the customers chosen.
            phone.WaitForText($"Selected ({customers.Length})");
            phone.Type(NameEntry(phone), name);
            // Waits until Save is enabled, which happens only once a name is typed with customers
            // selected.
            phone.WaitUntil(screen => screen.Find("Save", "button").IsEnabled);
            SaveAndConfirm(phone, "Save");
        }

        [Fact]
        public async Task TheOwnerSetsTheSignUpAndBirthdayRewards()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedSalon(harness, maximumBranches: 1);
            harness.Seed(new Product { Id = "prd-oil", BusinessId = BusinessId, Code = "OI1", ShortDesc = "Hair Oil", Description = "Hair Oil", Price = 300 });
            harness.Seed(new Product { Id = "prd-gel", BusinessId = BusinessId, Code = "GE1", ShortDesc = "Hair Gel", Description = "Hair Gel", Price = 250 });
            var phone = LogInToSettings(harness, "+91", OwnerMobile);

            OpenMenuItem(phone, "Customer Setup");
            phone.WaitForPage<CustomerSetupPage>();
            // Cash for sign-up: the first Edit opens the amount, and 200 is picked from its
            // buttons.
            phone.Pick("Signup offer", "Cash");
            phone.Tap(phone.ReadScreen().FindAll("Edit").First());
            phone.Tap(phone.ReadScreen().Find("200", "button"));
            phone.Tap(phone.ReadScreen().Find("OK", "button"));
            phone.Pick("Birthday offer", "Free");
            phone.Tap(phone.ReadScreen().Find("Select Product", "button"));
            phone.Tap(phone.WaitForText("Hair Oil").Find("Hair Oil"));
            phone.Tap(phone.ReadScreen().Find("Hair Gel"));
            phone.Tap("Select");
            // The products button reads "2 Products Selected" once both products are chosen.
            phone.WaitUntil(screen => screen.Page is CustomerSetupPage && screen.Find("2 Products Selected", "button") != null);
            SaveAndConfirm(phone, "Save");
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            var events = StoredBusiness(harness).Events;
            // The sign-up event is expected with cash 200. The birthday event is expected to hold
            // the two product codes, sorted and joined as "GE1 OI1".
            Assert.Equal((OfferTypes.Cash, 200m), events.Where(e => e.Type == EventTypes.Signup).Select(e => (e.OfferType, e.OfferValue)).Single());
            Assert.Equal((OfferTypes.Free, "GE1 OI1"), events.Where(e => e.Type == EventTypes.Birthday).Select(e => (e.OfferType, string.Join(" ", e.ProductsY.Select(p => p.Value).OrderBy(v => v)))).Single());
        }

        /// <summary>
        /// Waits until the page has loaded what it shows and takes taps again.
        /// </summary>
        private static void WaitUntilLoaded(StandInPhone phone)
        {
            // Ready means the page's view model reports CanNavigate. It is read through phone.Run,
            // and a screen with no page counts as not ready.
            phone.WaitUntil(screen => phone.Run(() => screen.Page?.BindingContext is SydaRel.Infopoint.Mobile.ViewModels.Base.ViewModelBase viewModel && viewModel.CanNavigate));
        }

        /// <summary>
        /// Adds a tier from the tiers list.
        /// </summary>
        private static void AddTier(StandInPhone phone, string name, string level, string start, string end)
        {
            // Waits for the tiers list and taps its first tap element, the add button.
            phone.Tap(phone.WaitUntil(screen => screen.Page is TiersPage).Elements.First(element => element.Kind == "tap"));
            phone.WaitForPage<TierSetupPage>();
            phone.Type("Name", name);
            phone.Type("Level", level);
            phone.Type("Card Color", "#FFD700");
            phone.Type("Points Range Start", start);
            phone.Type("Points Range End", end);
            phone.Type("Points Expiry Days", "365");
            phone.Type("Points Earn Ratio", "1");
            phone.Type("Points Redemption Ratio", "0.5");
            SaveAndConfirm(phone, "Save");
            // Each tier save ends with a "Changes saved." notice, which is answered here so that
            // the next step starts on the list.
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
        }

        /// <summary>
        /// Fills the new-user page for an operator who signs in with the e-mail address, from the
        /// users list, and saves it.
        /// </summary>
        private static void AddUser(StandInPhone phone, string email, string firstName, string lastName, string mobile)
        {
            // The first tap element on the users list is its add button.
            phone.Tap(phone.WaitUntil(screen => screen.Page is UsersPage).Elements.First(element => element.Kind == "tap"));
            phone.WaitForPage<UserSetupPage>();
            phone.Type("Email", email);
            phone.Type("First name", firstName);
            phone.Type("Last name", lastName);
            phone.Type("Job title", "Stylist");
            phone.Type("Mobile number", mobile);
            // An empty email is passed on unchanged, which lets a test check that a user without
            // an e-mail is refused.
            phone.Pick("Role", "Operator");
            SaveNewUser(phone);
        }

        /// <summary>
        /// Saves a new user: the login method noted, the changes confirmed.
        /// </summary>
        private static void SaveNewUser(StandInPhone phone)
        {
            // Waits until SAVE is enabled. A new user's save first shows the login-method notice
            // and then the usual confirmation, in that order.
            phone.Tap(phone.WaitUntil(screen => screen.Find("SAVE", "button").IsEnabled).Find("SAVE", "button"));
            Assert.Equal("The login method cannot be changed.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
            Assert.Equal("Save the changes?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
        }

        /// <summary>
        /// The saved user's confirmation, which returns to the list.
        /// </summary>
        private static void ConfirmChangesSaved(StandInPhone phone)
        {
            // Shared by the user tests: the saved notice comes after the confirmation.
            Assert.Equal("Changes saved.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
        }

        /// <summary>
        /// Launches the app, logs the user in and opens the Settings tab.
        /// </summary>
        private static StandInPhone LogInToSettings(JobHarness harness, string countryCode, string mobile)
        {
            // Launching comes first, with a fingerprint, since SavedLogin restarts the running app
            // from LaunchPage.
            var phone = harness.Launch(fingerprint: true);
            SavedLogin.LogIn(harness, countryCode, mobile);
            // Waits for the phone layout's main page before switching tabs; the tablet test waits
            // for MainPageTablet instead.
            phone.WaitUntil(_ => phone.Run(() => Xamarin.Forms.Application.Current.MainPage) is MainPage);
            phone.Tab("Settings");

            return phone;
        }

        private static void OpenMenuItem(StandInPhone phone, string item)
        {
            // Waits until the item's text is on screen and taps it on that same screen.
            phone.Tap(phone.WaitForText(item).Find(item));
        }

        /// <summary>
        /// Opens Branch Setup from the menu, then the Main Road branch's page once its fields are filled.
        /// </summary>
        private static void OpenMainRoadBranch(StandInPhone phone)
        {
            OpenMenuItem(phone, "Branch Setup");
            phone.Tap(phone.WaitForText("Branch Locations").Find("Main Road"));
            // The branch page is ready only once its name field shows Main Road.
            phone.WaitUntil(screen => screen.Page is BranchSetupPage && screen.FindField("Branch name", "entry")?.Text == "Main Road");
        }

        /// <summary>
        /// Taps the page's save button and confirms the changes.
        /// </summary>
        private static void SaveAndConfirm(StandInPhone phone, string save)
        {
            // Looks only for a button with this text, so labels or other elements with the same
            // text are not tapped.
            phone.Tap(phone.ReadScreen().Find(save, "button"));
            Assert.Equal("Save the changes?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
        }

        private static BusinessEntity StoredBusiness(JobHarness harness)
        {
            // Single fails if the business is missing or stored twice.
            return harness.Server.Store.Typed<BusinessEntity>(BusinessId).Single();
        }

        /// <summary>
        /// A salon in India (or the country given) with its main branch (and another if given), within its
        /// subscription, and its owner.
        /// </summary>
        private static void SeedSalon(JobHarness harness, int maximumBranches, BranchLocation otherBranch = null, string countryCode = "+91")
        {
            // The main branch is id 001, with the owner as its contact and a single active label
            // INV1. Its zip 560001 is part of the address.
            var main = new BranchLocation
            {
                BranchId = "001",
                BranchName = "Main Road",
                Address = "12 MG Road, Bengaluru, Karnataka, 560001, India",
                CountryCode = countryCode,
                ContactName = "Ravi Kumar",
                ContactPhoneNumber = OwnerMobile,
                ContactEmailId = "main@glow.example",
                ReservationsDisabled = true,
                InvoiceLabels = new List<InvoiceLabel> { new InvoiceLabel { Description = "INV1", Active = true, TaxIncluded = true } }
            };
            // Currency is USD for "+1" and INR otherwise. The subscription ends 60 days from now,
            // and a null otherBranch is filtered out of the branch list. Silver is the only tier
            // and the default.
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Glow Salon",
                Category = BusinessCategories.Salon,
                Currency = countryCode == "+1" ? "USD" : "INR",
                AuthMode = AuthModes.OTP,
                ReferralCode = "GLOW2026",
                SubscriptionEndDate = DateTime.UtcNow.AddDays(60),
                MaximumAllowedBranches = maximumBranches,
                BranchLocations = new[] { main, otherBranch }.Where(branch => branch != null).ToList(),
                Tiers = new List<Tier> { new Tier { Name = "Silver", Level = "1", PointsRangeStart = 0, PointsRangeEnd = 999, Default = true } }
            });
            // The owner's profile has the id "user-ravi", which the failed-deletion test removes,
            // and sits on branch 001.
            harness.Seed(new UserProfile
            {
                Id = "user-ravi",
                BusinessId = BusinessId,
                BranchId = "001",
                CountryCode = countryCode,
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
