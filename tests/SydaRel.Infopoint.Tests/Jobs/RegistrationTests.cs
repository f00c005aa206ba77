using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Views.Admin;
using SydaRel.Infopoint.Mobile.Views.Settings;
using SydaRel.Infopoint.Phone;
using Xamarin.Forms;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// A new user registers a business from the login page, is held on the subscription-ended page
    /// until the platform admin grants the business a subscription and modules on Business Config,
    /// and then reaches the dashboard.
    /// </summary>
    [Collection("Phone")]
    public class RegistrationTests
    {
        private const string AdminMobile = "+15550001111";
        private const string OwnerMobile = "9876543210";
        private const string CompanyName = "Sharma Auto Works";

        [Fact]
        public async Task ANewBusinessWaitsForThePlatformAdminsGrantBeforeItsOwnerReachesTheDashboard()
        {
            await using var harness = await JobHarness.StartServerAsync(AdminMobile);
            var phone = harness.Launch();

            // Nobody has this number yet: the app offers to sign up.
            AskForCode(phone, OwnerMobile);
            Assert.Contains($"No account is registered for {OwnerMobile}", phone.WaitForDialog().Message);
            phone.Answer("OK");
            Assert.Equal("No account was found. Sign up now?", phone.WaitForDialog().Message);
            phone.Answer("Yes");

            phone.WaitForText("Business Setup");
            phone.Pick("Country", "India");
            phone.Type("Company Name", CompanyName);
            phone.Type("Address", "12 MG Road, Bengaluru, Karnataka 560001, India");
            Assert.Null(phone.ReadScreen().Find("Next", "button"));
            phone.Toggle(phone.ReadScreen().Elements.Single(element => element.Kind == "check"));

            // The sign-up started from the owner's number, which Business Setup shows; emptied, the
            // registration is refused and nothing is kept.
            Assert.Equal(OwnerMobile, phone.ReadScreen().FindField("Mobile Number", "entry").Text);
            phone.Type("Mobile Number", string.Empty);
            phone.Tap("Next");
            Assert.Contains("Enter the owner's mobile number", phone.WaitForDialog().Message);
            phone.Answer("OK");
            Assert.Empty(harness.Server.Store.All(nameof(BusinessEntity)));

            phone.Type("Mobile Number", OwnerMobile);
            // Next takes taps again once the refused attempt has finished.
            phone.Tap(phone.WaitUntil(s => s.Find("Next", "button")?.IsEnabled == true).Find("Next", "button"));
            phone.WaitForText($"Hello {CompanyName}!");

            var business = harness.Server.Store.All(nameof(BusinessEntity)).Single().ToObject<BusinessEntity>();
            var owner = harness.Server.Store.InBusiness(nameof(UserProfile), business.Id).Single().ToObject<UserProfile>();
            Assert.Equal(CompanyName, business.CompanyName);
            Assert.Equal("+91", business.BranchLocations.Single().CountryCode);
            Assert.NotEqual(0, business.BranchLocations.Single().Latitude);
            Assert.Equal(OwnerMobile, owner.MobileNumber);
            Assert.Equal(UserRoles.Owner, owner.Role);
            Assert.False(SubscriptionHelper.IsSubscriptionValid(business));
            Assert.Empty(business.EnabledModules);

            // Logging in again meets the subscription check.
            LogOut(phone, phone.ReadScreen().Find("Logout", "button"));
            LogIn(harness, OwnerMobile, OwnerMobile);
            phone.WaitForText("Free Trial Ended");
            LogOut(phone, phone.ReadScreen().Find("Logout", "button"));

            // The platform admin picks the business and grants a year's subscription and a module.
            LogIn(harness, "+1 555 000 1111", "5550001111");
            var picker = phone.WaitForText("Select Business");
            phone.Tap(picker.Find(CompanyName, "tap"));
            phone.WaitForText("Hello Platform!");
            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("Business Config").Find("Business Config"));
            var config = phone.WaitForPage<BusinessConfigPage>();
            var subscriptionEnd = DateTime.Today.AddYears(1);
            phone.SetDate(config.Elements.Where(element => element.Kind == "date").Last(), subscriptionEnd);
            phone.Tap("Change");
            Assert.Equal("The subscription has been updated.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
            config = phone.ReadScreen();
            phone.Tap(config.Find("Jobcards", "tap"));
            phone.Tap(config.Elements.Where(element => element.Kind == "button" && element.Text == "Update").ElementAt(1));
            Assert.Equal("The app modules have been updated.", phone.WaitForDialog().Message);
            phone.Answer("Ok");

            business = harness.Server.Store.All(nameof(BusinessEntity)).Single().ToObject<BusinessEntity>();
            Assert.Equal(subscriptionEnd, business.SubscriptionEndDate.ToLocalTime().Date);
            Assert.Equal(new[] { "Jobcard" }, business.EnabledModules.Select(module => module.Key));
            Assert.True(SubscriptionHelper.IsModuleAvailable(business, "Jobcard"));

            phone.Back();
            LogOut(phone, phone.WaitForText("Logout").Find("Logout"));

            // Now the owner's login opens the dashboard and starts a session on the server.
            LogIn(harness, OwnerMobile, OwnerMobile);
            var dashboard = phone.WaitForText($"Hello {CompanyName}!");
            var session = harness.Server.Store.InBusiness(nameof(LoginActivity), business.Id).Single().ToObject<LoginActivity>();
            Assert.Equal(owner.Id, session.UserId);
            Assert.True(session.AcessedByOtp);

            // The dashboard shows the owner's previous login (today's, held by the subscription
            // check) and the QR code image the server made for the registered branch.
            Assert.True(dashboard.Shows("Last Login " + DateTime.Now.ToString("MMM dd yyyy")), dashboard.Text);
            var qrCode = business.BranchLocations.Single().QRCodeUrl;
            Assert.StartsWith(harness.Server.Url + "/codes/QR_CODE/", qrCode);
            Assert.NotNull(dashboard.Find(qrCode, "image"));
            using var http = new System.Net.Http.HttpClient();
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, (await http.GetByteArrayAsync(qrCode)).Take(4));

            // The owner holds the product rights: adds a product and opens it again to edit it.
            phone.Tab("Settings");
            phone.Tap(phone.WaitForText("Product Setup").Find("Product Setup"));
            phone.WaitForPage<ProductsPage>();
            CatalogueTests.AddProduct(phone, "Brake pad", "BP-01", "120", "180");
            phone.Tap(phone.ReadScreen().Find("Brake pad"));
            phone.WaitForPage<ProductSetupPage>();
            phone.Type("Price", "190");
            CatalogueTests.SaveConfirmed(phone);
            phone.WaitForPage<ProductsPage>();
            Assert.Equal(190m, harness.Server.Store.InBusiness(nameof(Product), business.Id).Single().ToObject<Product>().Price);
        }

        /// <summary>
        /// In the USA the sign-up takes three pages: the business, its first branch, and the owner's
        /// user, whose e-mail is the owner's login; the business is registered from the last one.
        /// </summary>
        [Fact]
        public async Task AUsaBusinessIsRegisteredWithItsFirstBranchAndItsOwnersUser()
        {
            const string ownerMobile = "2125550147";
            const string ownerEmail = "dana@cornergrocery.example";
            await using var harness = await JobHarness.StartServerAsync(AdminMobile);
            var phone = harness.Launch();

            AskForCode(phone, ownerMobile);
            phone.WaitForDialog();
            phone.Answer("OK");
            phone.WaitForDialog();
            phone.Answer("Yes");

            phone.WaitForText("Business Setup");
            phone.Pick("Country", "USA");
            phone.Tap("Grocery");
            phone.Type("Company Tax ID", "123456789");
            phone.Settle();
            phone.Type("Company Name", "Brooklyn Corner Grocery");
            phone.Type("Mobile Number", ownerMobile);
            phone.Type("Account Name", "Dana Whitfield");
            phone.Type("Account Email Id", ownerEmail);
            phone.Type("Account Mobile Number", "2125550190");
            phone.Tap("Next");

            phone.WaitForPage<BranchSetupPage>();
            phone.Type("Branch name", "Flatbush Avenue");
            phone.Type("Branch address", "210 Flatbush Ave, Brooklyn, NY, 11217, US");
            phone.Type("Tax percent", "8.875");
            phone.Type("Contact name", "Dana Whitfield");
            phone.Type("Contact phone", ownerMobile);
            phone.Type("Contact e-mail", ownerEmail);
            phone.Tap("Next");

            // The owner signs in by e-mail, which is left empty: the registration is refused and
            // nothing is kept.
            phone.WaitForPage<UserSetupPage>();
            phone.Type("First name", "dana");
            phone.Type("Last name", "whitfield");
            phone.Type("Job title", "Owner");
            phone.Type("Mobile number", ownerMobile);
            Save(phone);
            Assert.Contains("Enter the owner's e-mail address", phone.WaitForDialog().Message);
            phone.Answer("OK");
            Assert.Empty(harness.Server.Store.All(nameof(BusinessEntity)));

            phone.Type("Email", ownerEmail);
            Save(phone);
            phone.WaitForText("Hello Dana!");

            var business = harness.Server.Store.All(nameof(BusinessEntity)).Single().ToObject<BusinessEntity>();
            var branch = business.BranchLocations.Single();
            var owner = harness.Server.Store.InBusiness(nameof(UserProfile), business.Id).Single().ToObject<UserProfile>();
            Assert.Equal(BusinessCategories.Grocery, business.Category);
            Assert.Equal("USD", business.Currency);
            Assert.Equal("123456789", business.RegistrationId);
            Assert.Equal(("Flatbush Avenue", "+1", "11217", 8.875M), (branch.BranchName, branch.CountryCode, branch.ZipCode, branch.TaxPercent));
            Assert.Equal((ownerEmail, ownerEmail, LoginTypes.Email), (owner.Id, owner.EmailId, owner.LogInWith));
            Assert.Equal(("Dana", "Whitfield", ownerMobile), (owner.FirstName, owner.LastName, owner.MobileNumber));
            Assert.Equal((UserRoles.BusinessAdmin, branch.BranchId), (owner.Role, owner.BranchId));
        }

        /// <summary>
        /// Saves the user page as a new owner does: no profile photo, the login method noted,
        /// the changes confirmed.
        /// </summary>
        private static void Save(StandInPhone phone)
        {
            phone.Tap(phone.WaitUntil(s => s.Find("SAVE", "button")?.IsEnabled == true).Find("SAVE", "button"));
            Assert.Equal("Take profile picture", phone.WaitForDialog().Message);
            phone.Answer("Cancel");
            Assert.Equal("The login method cannot be changed.", phone.WaitForDialog().Message);
            phone.Answer("Ok");
            Assert.Equal("Save the changes?", phone.WaitForDialog().Message);
            phone.Answer("Yes");
        }

        private static void AskForCode(StandInPhone phone, string mobile) => LoginSteps.AskForCode(phone, mobile);

        /// <summary>
        /// Logs in with the mobile number as typed and the one-time password the server sent to it.
        /// </summary>
        private static void LogIn(JobHarness harness, string typed, string mobile)
        {
            LoginSteps.AskForCode(harness.Phone, typed);
            harness.Phone.WaitForText(LoginSteps.EnterCode);
            LoginSteps.TypeCode(harness.Phone, LoginSteps.EnterCode, harness.LastCodeSentTo(mobile));
        }

        private static void LogOut(StandInPhone phone, ScreenElement logout)
        {
            phone.Tap(logout);
            Assert.Equal("Log out?", phone.WaitForDialog().Message);
            phone.Answer("Ok");
            phone.WaitForText("Choose Signin method");
        }
    }
}
