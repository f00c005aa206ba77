using System;
using System.Threading.Tasks;
using Prism.Ioc;
using Prism.Navigation;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Phone;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// Reaches the user's first screen without the login page: the login request LoginPageViewModel
    /// sends (with the token the app builds before login), its answer kept where LaunchPage's
    /// auto-login looks for it (the secure DeviceInformation and the local "Login"), then the app
    /// started over from LaunchPage, which renews the session and opens the dashboard or, for a
    /// platform admin, the business picker.
    /// </summary>
    public static class SavedLogin
    {
        /// <summary>
        /// Logs the user with this mobile number in on the running app (launched with a matching
        /// fingerprint, which LaunchPage asks for) and waits until the app has settled.
        /// </summary>
        public static void LogIn(JobHarness harness, string countryCode, string mobileNumber)
        {
            var phone = harness.Phone;
            var saved = phone.Loop.Invoke(() => SaveLoginAsync(countryCode, mobileNumber));
            if (!saved.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The login request did not finish.");
            }

            phone.Run(() => harness.App.Container.Resolve<INavigationService>().NavigateAsync("/LaunchPage"));
            phone.Settle();
        }

        private static async Task SaveLoginAsync(string countryCode, string mobileNumber)
        {
            var serviceClient = new ServiceClient();
            var storageClient = new StorageClient(serviceClient);
            var appToken = Utils.BuildToken($"{DateTime.UtcNow:yyyyMMdd-hhmmss.fffff}-INFOPOINT", 60);
            var response = await serviceClient.PostAsync<LoginRequest, LoginResponse>(MethodOperations.Post, string.Empty, "{0}/Account/Login", new LoginRequest
            {
                LoginId = mobileNumber,
                CountryCode = countryCode,
                LoggedInWith = LoginTypes.Mobile,
                OTP = false,
                Secret = AppSettingsManager.Settings["Secret"],
                EnterpriseId = "XUVI"
            }, appToken);
            if (response?.User == null || string.IsNullOrEmpty(response.Token))
            {
                throw new InvalidOperationException($"The server did not log {countryCode} {mobileNumber} in.");
            }

            await Utils.SaveSecureAsync(new DeviceInformation
            {
                PublicKey = response.PublicKey,
                PublicKeyType = response.PublicKeyType,
                Token = response.Token
            });
            await storageClient.SaveLocalGenericAsync("Login", response);
        }
    }
}
