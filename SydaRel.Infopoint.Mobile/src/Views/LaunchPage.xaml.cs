/*
 * Decides where the app lands at startup. It sets the thread and resource cultures from the stored
 * country code and user language. If a saved login response and secure device information both
 * exist, it replays the login against the service with the stored token and keys. A refreshed
 * response is copied into Core.LocalSettings and App state, saved back under "Login", and
 * messaging and action hub connections are opened. Control then goes either to a fingerprint
 * prompt in AuthenticateAsync or straight to NavigateToMainPageAsync, and the failure branches
 * shown end on the login page.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Microsoft.Identity.Client;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels;

using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;

using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Xamarin.Essentials;
using Xamarin.Forms;
using GridLength = Xamarin.Forms.GridLength;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class LaunchPage 
    {
        public LaunchPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Returns at once while App.Paused is set. In this file, only AuthenticateAsync
                // clears that flag, after the fingerprint prompt has finished.
                if (App.Paused) return;

                try
                {
                    // The country code picks the culture. "+91" starts with en-IN and may switch
                    // to ta-IN or hi-IN by the user's stored language. "+971" uses ar-AE, and "+1"
                    // or any other code falls to en-US. Only the "+91" branch with a recognised
                    // language also sets AppResources.Culture.
                    switch (Core.LocalSettings.CountryCode)
                    {
                        case "+91":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-IN");
                            // A null user or a blank language keeps en-IN and leaves
                            // AppResources.Culture untouched. A language other than English, Tamil
                            // or Hindi does the same.
                            if (string.IsNullOrWhiteSpace(Core.LocalSettings.User?.Language ?? string.Empty)) break;
                            else if (Core.LocalSettings.User.Language == "English")
                            {
                                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-IN");
                                Resx.AppResources.Culture = new System.Globalization.CultureInfo("en-IN");
                            }
                            else if (Core.LocalSettings.User.Language == "Tamil")
                            {
                                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("ta-IN");
                                Resx.AppResources.Culture = new System.Globalization.CultureInfo("ta-IN");
                            }
                            else if (Core.LocalSettings.User.Language == "Hindi")
                            {
                                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("hi-IN");
                                Resx.AppResources.Culture = new System.Globalization.CultureInfo("hi-IN");
                            }
                            break;
                        case "+971":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("ar-AE");
                            break;
                        case "+1":
                        default:
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
                            break;
                    }
                    // DefaultThreadCurrentCulture only governs threads that have not set their own
                    // culture, so the current thread's culture and UI culture are set to the same
                    // value explicitly.
                    System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
                    System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;

                    // The bound context must be a LaunchPageViewModel. A different type makes the
                    // cast throw, and the outer general catch handles that.
                    var vm = (LaunchPageViewModel)BindingContext;
                    UserDialogs.Instance.ShowLoading();

                    // Cached lists are emptied before the stored login is read. An admin login or
                    // an early return therefore never leaves earlier branch data behind.
                    Core.LocalSettings.Campaigns.Clear();
                    Core.LocalSettings.Reservations.Clear();
                    Core.LocalSettings.Products.Clear();
                    Core.LocalSettings.CheckIns.Clear();

                    // Reads the login response saved under "Login" and the device information from
                    // secure storage. A silent login is attempted only when both are present.
                    var localClaims = await vm.StorageClient.GetLocalGenericAsync<SydaRel.Infopoint.Base.Struct.LoginResponse>("Login");
                    Core.LocalSettings.DeviceInfo = await Helpers.Utils.GetSecureAsync<DeviceInformation>();
                    if (Core.LocalSettings.DeviceInfo != null && localClaims != null)
                    {
                        // The saved login is deleted before the request. If the replay throws or
                        // returns no user, the stale claims are not found on the next launch. It
                        // is written back only after a successful refresh further down.
                        await vm.StorageClient.DeleteLocalGenericAsync("Login");
                        // The request combines the saved user and login type with the current
                        // device's name, platform, version, manufacturer and model. POSLogin is
                        // true and POSId is filled only when the saved login type was Pos;
                        // otherwise POSId is an empty string.
                        Infopoint.Base.Service.LoginRequest request = new Infopoint.Base.Service.LoginRequest
                        {
                            BusinessId = localClaims.User.BusinessId,
                            CountryCode = localClaims.User.CountryCode,
                            DeviceName = DeviceInfo.Name,
                            DevicePlatform = DeviceInfo.Platform.ToString(),
                            DeviceVersion = DeviceInfo.VersionString,
                            LoginId = localClaims.User.Id,
                            Manufacturer = DeviceInfo.Manufacturer,
                            LoggedInWith = localClaims.LoggedInWith,
                            POSLogin = localClaims.LoggedInWith == LoginTypes.Pos,
                            POSId = localClaims.LoggedInWith == LoginTypes.Pos ? localClaims.User.POSId : string.Empty,
                            Model = DeviceInfo.Model,
                            ProductsDT = localClaims.ProductsDT,
                            PublicKey = Core.LocalSettings.DeviceInfo.PublicKey,
                            PublicKeyType = Core.LocalSettings.DeviceInfo.PublicKeyType,
                            Secret = AppSettingsManager.Settings["Secret"],
                            Token = Core.LocalSettings.DeviceInfo.Token,
                            EnterpriseId = "XUVI",
                        };
                        // Posts to the Account/Login route, authorised with the stored device
                        // token, and the reply replaces the saved claims. If this raises
                        // Core.ServiceAuthenticationException, the outer catch shows the
                        // session-expired alert.
                        localClaims = await vm.ServiceClient.PostAsync<Infopoint.Base.Service.LoginRequest, SydaRel.Infopoint.Base.Struct.LoginResponse>(Infopoint.Base.MethodOperations.Create, string.Empty, "{0}/Account/Login", request, Core.LocalSettings.DeviceInfo.Token);

                        // A null response or one without a user means the login cannot be
                        // restored. Because the saved login is already gone, the user has to sign
                        // in again.
                        if (localClaims == null || localClaims.User == null)
                        {
                            UserDialogs.Instance.HideLoading();
                            await vm.NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
                            return;
                        }

                        // A forced update stops the launch after an alert. At this point neither
                        // App nor LocalSettings state has been updated from the response.
                        if (localClaims.ForceAppUpdate)
                        {
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ForceAppUpdate, Resx.AppResources.StringInfo, Resx.AppResources.StringOK);
                            await vm.NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
                            return;
                        }

                        // Admin and configuration are stored before the desktop-module check, so
                        // they stay set even when that check sends the user to the login page.
                        App.Admin = localClaims.Admin;
                        App.AppConfiguration = localClaims.AppConfiguration;
                        // If the desktop module is not enabled for this user and business, the
                        // "Login" entry is removed, an alert is shown and the login page opens.
                        if (!Helpers.LoginHelper.IsDesktopModuleEnabled(localClaims.User, localClaims.BusinessEntityConfig, localClaims.BusinessEntities))
                        {
                            await vm.StorageClient.DeleteLocalGenericAsync("Login");
                            UserDialogs.Instance.HideLoading();
                            await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorActivateDesktop, Resx.AppResources.StringInfo, Resx.AppResources.StringOK);
                            await vm.NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
                            return;
                        }
                        Core.LocalSettings.User = localClaims.User;
                        Core.LocalSettings.PaymentsKey = localClaims.PaymentsKey;
                        Core.LocalSettings.BusinessEntities = localClaims.BusinessEntities?.ToList() ?? new System.Collections.Generic.List<BusinessEntity>();
                        // The key, key type and token returned by the service replace the device
                        // values and are written to secure storage. The next launch's request then
                        // uses the refreshed token.
                        Core.LocalSettings.DeviceInfo.PublicKey = localClaims.PublicKey;
                        Core.LocalSettings.DeviceInfo.PublicKeyType = localClaims.PublicKeyType;
                        Core.LocalSettings.DeviceInfo.Token = localClaims.Token;
                        Core.LocalSettings.MakeAndModels = localClaims.MakeAndModels;
                        await Helpers.Utils.SaveSecureAsync(Core.LocalSettings.DeviceInfo);
                        // Branch data is loaded only for a user who is neither app admin nor
                        // enterprise admin. Admins keep the lists cleared above, and
                        // NavigateToMainPageAsync later sends them to business selection.
                        if (!App.Admin && Core.LocalSettings.User != null && !Core.LocalSettings.User.IsEnterpriseAdmin)
                        {
                            App.BusinessEntityConfiguration = localClaims.BusinessEntityConfig;
                            App.Branch = App.BusinessEntityConfiguration.GetBranch(localClaims.User.BranchId);
                            // Each collection falls back to an empty list when the response omits
                            // it, so later code can enumerate it without null checks.
                            Core.LocalSettings.Products = localClaims.Products?.ToList() ?? new System.Collections.Generic.List<Infopoint.Base.Struct.Product>();
                            Core.LocalSettings.Campaigns = localClaims.Campaigns?.ToList() ?? new System.Collections.Generic.List<Infopoint.Base.Struct.Campaign>();
                            Core.LocalSettings.Reservations = localClaims.Reservations?.ToList() ?? new System.Collections.Generic.List<Infopoint.Base.Struct.Reservation>();
                            Core.LocalSettings.AMCPlans = localClaims.AMCPlans?.ToList() ?? new System.Collections.Generic.List<Infopoint.Base.Struct.AMCPlan>();
                            Core.LocalSettings.Stats = localClaims.Stats ?? new BranchStats();
                            // CheckIns is keyed by check-in Id and filled with TryAdd. A duplicate
                            // Id in the response keeps the first entry and drops the later ones.
                            Core.LocalSettings.CheckIns.Clear();
                            if (localClaims.CheckIns?.Any() ?? false)
                                foreach (var checkIn in localClaims.CheckIns)
                                {
                                    Core.LocalSettings.CheckIns.TryAdd(checkIn.Id, checkIn);
                                }
                        }
                        // The refreshed response is saved under "Login", so the next launch can
                        // replay it.
                        await vm.StorageClient.SaveLocalGenericAsync("Login", localClaims);
                        // Each hub connection is opened only if it is not already connected.
                        if (!Core.LocalSettings.IsMessagingConnected) await Helpers.Utils.EstablishMessagingConnection();
                        if (!Core.LocalSettings.IsActionHubConnected) await Helpers.Utils.EstablishActionHubConnection();
                        // Local authentication counts as enabled when the preference has never
                        // been set. When it is turned off, the app goes straight to the main page
                        // without any prompt.
                        if (Xamarin.Essentials.Preferences.Get("LocalAuthenticationEnabled", true))
                        {
                            // On UWP, or when no fingerprint sensor is available (checked without
                            // counting alternative authentication), the user goes to the login
                            // page. A simulator passes this check and skips the prompt entirely.
                            if (DeviceInfo.Platform != DevicePlatform.UWP && (await CrossFingerprint.Current.IsAvailableAsync(false) || Core.LocalSettings.IsSimulator))
                            {
                                if (Core.LocalSettings.IsSimulator)
                                {
                                    await NavigateToMainPageAsync();
                                }
                                else
                                {
                                    await AuthenticateAsync();
                                }

                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                await vm.NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
                            }
                        }
                        else
                        {
                            await NavigateToMainPageAsync();
                        }
                    }
                    else
                    {
                        // No stored login or no device information, so the user goes straight to
                        // the login page.
                        UserDialogs.Instance.HideLoading();
                        await vm.NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
                    }
                    vm = null;
                    localClaims = null;
                }
                catch (MsalUiRequiredException) { await ((LaunchPageViewModel)BindingContext).NavigationService.NavigateAsync("/LoginNavPage/LoginPage"); }
            }
            catch (Core.ServiceAuthenticationException exAuthentication)
            {
                 // Catches an authentication failure raised anywhere in the outer try. The user is
                 // told the session expired and is sent to sign in.
                 UserDialogs.Instance.HideLoading();
                 await UserDialogs.Instance.AlertAsync(Resx.AppMessages.SessionExpired, Resx.AppResources.StringInfo, Resx.AppResources.StringOK);
                 await ((LaunchPageViewModel)BindingContext).NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // With internet access, the exception is reported to App Center and its message is
                // shown. Without access, only the offline message appears and nothing is reported.
                // Both cases end on the login page.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
                }                    
                await ((LaunchPageViewModel)BindingContext).NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
            }
        }

        /// <summary>
        /// Shows the biometric prompt with alternative authentication allowed. Success goes to
        /// NavigateToMainPageAsync; any other result hides the loading indicator and opens the
        /// login page. App.Authenticating is set for the duration, and clearing App.Paused
        /// afterwards lets OnAppearing run its logic again.
        /// </summary>
        async Task AuthenticateAsync()
        {
            App.Authenticating = true;
            var authConfig = new Plugin.Fingerprint.Abstractions.AuthenticationRequestConfiguration(
                Resx.AppResources.StringVerifyYourIdentity,
                Resx.AppResources.StringVerifyYourIdentityReason)
            {
                CancelTitle = Resx.AppResources.StringCancel,
                FallbackTitle = Resx.AppResources.StringUseAlternateAuthentication,
                AllowAlternativeAuthentication = true
            };
            var cancellationToken = new CancellationTokenSource().Token;
            var authResult = await CrossFingerprint.Current.AuthenticateAsync(authConfig, cancellationToken);
            if (authResult.Authenticated)
            {
                await NavigateToMainPageAsync();
            }
            else
            {
                UserDialogs.Instance.HideLoading();
                await ((LaunchPageViewModel)BindingContext).NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
            }
            // Both flags are reset after navigation completes, whichever way the prompt ended.
            App.Authenticating = false;
            App.Paused = false;
        }

        /// <summary>
        /// Chooses the landing page. A user who is not an admin, with a user record, needs a valid
        /// subscription, gets a login activity recorded and then the main page for the device
        /// idiom. Admins, enterprise admins and a missing user go to business selection.
        /// </summary>
        async Task NavigateToMainPageAsync()
        {
            var vm = (LaunchPageViewModel)BindingContext;
            // With no view model bound, nothing navigates, and the loading indicator is left as it
            // is.
            if (vm is null) return;
            if (!App.Admin && Core.LocalSettings.User != null && !Core.LocalSettings.User.IsEnterpriseAdmin)
            {
                if (!Helpers.SubscriptionHelper.IsSubscriptionValid(App.BusinessEntityConfiguration))
                {
                    // Desktop opens the subscription-ended page inside MainNavPage; phone and
                    // tablet open it on its own. No login activity is saved in this case.
                    await vm.NavigationService.NavigateAsync(Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Desktop ? "MainNavPage/SubscriptionEndedPage" : "SubscriptionEndedPage");
                    return;
                }
                else await vm.SaveLoginActivity(false, false, true);
                // Phone and tablet open their main page with the overview tab selected, and
                // desktop opens the tablet overview inside MainNavPage. Any other idiom gets no
                // navigation at all.
                if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Phone)
                    await vm.NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                else if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet)
                    await vm.NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                else if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Desktop)
                    await vm.NavigationService.NavigateAsync("MainNavPage/OverviewPageTablet");
            }
            else
            {
                await vm.NavigationService.NavigateAsync("SelectBusinessPage");
            }
        }
    }
}
