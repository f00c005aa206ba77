using System;
using System.Linq;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Views.Subscription;
using SydaRel.Infopoint.Phone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// The way in: from the launch page through the login page (mobile number and one-time
    /// password, or POS id and PIN) to the decision after login, a restart that logs in again by
    /// itself, and the lock on sleep.
    /// </summary>
    [Collection("Phone")]
    public class LoginTests
    {
        private const string BusinessId = "business-login";
        private const string BranchId = "branch-login";
        private const string UserId = "user-login";
        private const string Mobile = "9876500011";

        // What the login page and its messages show.
        private const string MobileNumber = "Mobile Number";
        private const string Continue = "Continue";
        private const string EnterCode = "Enter OTP";
        private const string EnterPosId = "Enter POS Id";
        private const string PosPin = "POS PIN";
        private const string Ok = "Ok";
        private const string FreeTrialEnded = "Free Trial Ended";
        private const string EnterAValidMobileNumber = "Please enter a valid mobile number.";
        private const string CodeDoesNotMatch = "The OTP does not match.";

        [Fact]
        public async Task LoginWithOneTimePasswordForABusinessWhoseTrialEndedShowsTheSubscriptionEndedPage()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusinessAndUser(harness, trialEnd: DateTime.UtcNow.AddDays(-1));
            var phone = harness.Launch();

            RequestCode(phone, Mobile);
            TypeCode(phone, EnterCode, harness.LastCodeSentTo(Mobile));

            var screen = phone.WaitForPage<SubscriptionEndedPage>();
            Assert.True(screen.Shows(FreeTrialEnded), screen.Text);
            Assert.True(screen.Shows("Asha"), screen.Text);
            // No session starts for a business whose trial has ended.
            Assert.Empty(harness.Server.Store.All(nameof(LoginActivity)));
        }

        [Fact]
        public async Task LoginWithOneTimePasswordForABusinessOnItsTrialOpensTheMainPage()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusinessAndUser(harness, trialEnd: DateTime.UtcNow.AddDays(10));
            var phone = harness.Launch();

            RequestCode(phone, Mobile);
            TypeCode(phone, EnterCode, harness.LastCodeSentTo(Mobile));

            var activity = WaitForLoginActivity(harness, 1);
            Assert.Equal(UserId, activity.Value<string>("UserId"));
            Assert.True(activity.Value<bool>("AcessedByOtp"));
            Assert.False(activity.Value<bool>("AutoLogin"));
            phone.WaitUntil(_ => harness.WentTo("/MainPage?selectedTab=OverviewPage"));
        }

        /// <summary>
        /// A tablet set up as this business's fixed POS terminal: tapping the business logo turns
        /// to POS login, the POS id asks the server for the check, and the user's PIN opens the
        /// tablet's main page.
        /// </summary>
        [Fact]
        public async Task PosLoginWithTheUsersPinOpensTheTabletMainPage()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusinessAndUser(harness, trialEnd: DateTime.UtcNow.AddDays(10));
            var phone = harness.Launch(tablet: true);
            var terminalSaved = phone.Run(() => new StorageClient(new ServiceClient()).SaveLocalGenericAsync("POSData", new POSData { BusinessId = BusinessId, BranchId = BranchId, CompanyName = "Asha Motors", CountryCode = "+91", TerminalId = "counter-1" }));
            Assert.True(await terminalSaved.WaitAsync(TimeSpan.FromSeconds(10)));

            RequestCode(phone, Mobile);
            // The logo takes taps once the code request has finished (the buttons are enabled again).
            phone.Tap(phone.WaitUntil(screen => screen.Find(Continue).IsEnabled && screen.Elements.Any(element => element.Kind == "image")).Elements.First(element => element.Kind == "image"));
            phone.Type(phone.WaitUntil(screen => screen.Find(EnterPosId) != null).Find(EnterPosId), "till-7");
            phone.Tap(phone.WaitUntil(screen => screen.Find(Continue).IsEnabled).Find(Continue));
            TypeCode(phone, PosPin, "4321");

            var activity = WaitForLoginActivity(harness, 1);
            Assert.True(activity.Value<bool>("AcessedByPin"));
            Assert.False(activity.Value<bool>("AcessedByOtp"));
            phone.WaitUntil(_ => harness.WentTo("/MainPageTablet?selectedTab=OverviewPageTablet"));

            // Restarted on the same data folder, the saved login is renewed as a POS login.
            phone.Run(() => Preferences.Set(LocalSettings.LocalAuthenticationEnabled, true));
            phone = harness.Launch(tablet: true, fingerprint: true);
            Assert.True(WaitForLoginActivity(harness, 2).Value<bool>("AutoLogin"));
            phone.WaitUntil(_ => harness.WentTo("/MainPageTablet?selectedTab=OverviewPageTablet"));
            var renewed = phone.Run(() => new StorageClient(new ServiceClient()).GetLocalGenericAsync<LoginResponse>("Login"));
            Assert.Equal(LoginTypes.Pos, (await renewed.WaitAsync(TimeSpan.FromSeconds(10))).LoggedInWith);
        }

        [Fact]
        public async Task RestartWithASavedLoginLogsInAgainByItself()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusinessAndUser(harness, trialEnd: DateTime.UtcNow.AddDays(10));
            var phone = harness.Launch();
            RequestCode(phone, Mobile);
            TypeCode(phone, EnterCode, harness.LastCodeSentTo(Mobile));
            WaitForLoginActivity(harness, 1);
            var codesSent = harness.Server.Outbox.Count;

            // The Settings tab, once shown, stores local authentication as off (its default) until
            // the user turns it on; with it on, the restart asks for the fingerprint on the phone.
            phone.Run(() => Preferences.Set(LocalSettings.LocalAuthenticationEnabled, true));
            phone = harness.Launch(fingerprint: true);

            var activity = WaitForLoginActivity(harness, 2);
            Assert.True(activity.Value<bool>("AutoLogin"));
            Assert.Equal(UserId, activity.Value<string>("UserId"));
            Assert.Equal(codesSent, harness.Server.Outbox.Count);
            Assert.Contains("[fingerprint]", phone.ReadOutput());
            phone.WaitUntil(_ => harness.WentTo("/MainPage?selectedTab=OverviewPage"));
        }

        /// <summary>
        /// With local authentication on, sleep hides the screen behind the launch page; on resume
        /// the fingerprint brings the user back to where the login led.
        /// </summary>
        [Fact]
        public async Task SleepLocksTheAppAndTheFingerprintUnlocksItOnResume()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusinessAndUser(harness, trialEnd: DateTime.UtcNow.AddDays(-1));
            var phone = harness.Launch(fingerprint: true);
            phone.Run(() => Preferences.Set(LocalSettings.LocalAuthenticationEnabled, true));
            RequestCode(phone, Mobile);
            TypeCode(phone, EnterCode, harness.LastCodeSentTo(Mobile));
            phone.WaitForPage<SubscriptionEndedPage>();

            phone.Sleep();
            phone.WaitForPage<LaunchPage>();

            var beforeResume = phone.OutputMark;
            phone.Resume();
            var screen = phone.WaitForPage<SubscriptionEndedPage>();
            Assert.True(screen.Shows(FreeTrialEnded), screen.Text);
            Assert.Contains("[fingerprint]", phone.ReadOutputSince(beforeResume));
        }

        [Fact]
        public async Task AnEmptyMobileNumberAndAWrongCodeGetTheirMessages()
        {
            await using var harness = await JobHarness.StartServerAsync();
            SeedBusinessAndUser(harness, trialEnd: DateTime.UtcNow.AddDays(10));
            var phone = harness.Launch();

            phone.Tap(MobileNumber);
            phone.Tap(Continue);
            Assert.Equal(EnterAValidMobileNumber, phone.WaitForDialog().Message);
            phone.Answer(Ok);
            Assert.Empty(harness.Server.Outbox);

            RequestCode(phone, Mobile);
            var code = harness.LastCodeSentTo(Mobile);
            var wrongCode = (code[0] == '9' ? "0" : "9") + code.Substring(1);
            TypeCode(phone, EnterCode, wrongCode);
            Assert.Equal(CodeDoesNotMatch, phone.WaitForDialog().Message);
            phone.Answer(Ok);

            var screen = phone.WaitUntil(now => now.Dialog == null && CodeBoxesAfter(now, EnterCode, 6).All(box => box.Text == string.Empty));
            Assert.IsType<LoginPage>(screen.Page);
            Assert.Empty(harness.Server.Store.All(nameof(LoginActivity)));
        }

        /// <summary>
        /// An Indian business whose user logs in by one-time password, with its trial ending on the
        /// given date; the user is also the business's POS user "till-7" with PIN 4321.
        /// </summary>
        private static void SeedBusinessAndUser(JobHarness harness, DateTime trialEnd)
        {
            harness.Seed(new BusinessEntity
            {
                Id = BusinessId,
                BusinessId = BusinessId,
                CompanyName = "Asha Motors",
                AuthMode = AuthModes.OTP,
                LogoUrl = "https://images.example/asha-motors.png",
                TrialEndDate = trialEnd,
                BranchLocations = { new BranchLocation { BranchId = BranchId, BranchName = "Anna Nagar", CountryCode = "+91" } }
            });
            harness.Seed(new UserProfile
            {
                Id = UserId,
                BusinessId = BusinessId,
                BranchId = BranchId,
                FirstName = "Asha",
                LastName = "Rao",
                MobileNumber = Mobile,
                CountryCode = "+91",
                Active = true,
                POSId = "till-7",
                POSPin = "4321"
            });
        }

        /// <summary>
        /// Chooses the mobile number, types it and asks for the code; waits until the code boxes show.
        /// </summary>
        private static void RequestCode(StandInPhone phone, string mobile)
        {
            LoginSteps.AskForCode(phone, mobile);
            phone.WaitForText(EnterCode);
        }

        private static void TypeCode(StandInPhone phone, string caption, string code) => LoginSteps.TypeCode(phone, caption, code);

        private static ScreenElement[] CodeBoxesAfter(Screen screen, string caption, int count) => LoginSteps.CodeBoxesAfter(screen, caption, count);

        private static Newtonsoft.Json.Linq.JObject WaitForLoginActivity(JobHarness harness, int count)
        {
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (harness.Server.Store.All(nameof(LoginActivity)).Count < count)
            {
                Assert.True(DateTime.UtcNow < deadline, "The server recorded no new login activity." + Environment.NewLine + harness.Phone.ScreenText);
                System.Threading.Thread.Sleep(50);
            }

            return harness.Server.Store.All(nameof(LoginActivity)).OrderBy(activity => activity.Value<DateTime>("CreatedDT")).Last();
        }
    }
}
