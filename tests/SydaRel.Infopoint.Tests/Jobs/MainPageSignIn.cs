using System;
using System.Threading.Tasks;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// Gets a started app to its main page without the login screen: logs in with the app's own
    /// ServiceClient as the login page does, keeps the login as the login page does once the
    /// one-time password is accepted, and opens the launch page, whose auto-login renews the
    /// session and opens the main page.
    /// </summary>
    public static class MainPageSignIn
    {
        public static void SignIn(JobHarness harness, string mobileNumber)
        {
            var phone = harness.Phone;
            var app = harness.App;
            var done = new TaskCompletionSource<bool>();
            phone.Run(async () =>
            {
                try
                {
                    var serviceClient = app.Container.Resolve<IServiceClient>();
                    var storageClient = app.Container.Resolve<IStorageClient>();
                    LocalSettings.DeviceInfo = new DeviceInformation { Token = Utils.BuildToken($"{DateTime.UtcNow:yyyyMMdd-hhmmss.fffff}-INFOPOINT", 60) };
                    var response = await serviceClient.PostAsync<LoginRequest, LoginResponse>(MethodOperations.POST, string.Empty, "{0}/Account/Login", new LoginRequest
                    {
                        LoginId = mobileNumber,
                        LoggedInWith = LoginTypes.MobileNumber,
                        CountryCode = LocalSettings.CountryCode,
                        OTP = true,
                        OTPSender = "Infopoint",
                        Secret = AppSettingsManager.Settings["Secret"],
                        EnterpriseId = "XUVI"
                    }, LocalSettings.DeviceInfo.Token);

                    LocalSettings.DeviceInfo = new DeviceInformation { PublicKey = response.PublicKey, PublicKeyType = response.PublicKeyType, Token = response.Token };
                    await Utils.SaveSecureAsync(LocalSettings.DeviceInfo);
                    await storageClient.SaveLocalGenericAsync("Login", response);
                    // No fingerprint on this phone: with local authentication on, the launch page
                    // would send the user to the login page.
                    Preferences.Set("LocalAuthenticationEnabled", false);

                    await app.Container.Resolve<INavigationService>().NavigateAsync("/LaunchPage");
                    done.SetResult(true);
                }
                catch (Exception exception)
                {
                    done.SetException(exception);
                }
            });
            if (!done.Task.Wait(TimeSpan.FromSeconds(30)))
            {
                throw new TimeoutException("The login did not finish.");
            }

            phone.Settle();
        }
    }
}
