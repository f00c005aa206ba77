/*
 * Startup, lifecycle and lock-screen flow for a Prism app, with the static properties holding
 * session state that every page can read. OnInitialized reports unobserved task errors to crash
 * tracking and subscribes to a "Sleep" message, then opens LaunchPage. The Sleep handler cancels
 * the hub token and, if local authentication is enabled, sets Paused and returns to LaunchPage. On
 * the next OnResume, HubConnCTS is renewed, messaging reconnects if needed, and a Paused app runs
 * AuthenticateAsync. AuthenticateAsync checks the stored login and a fingerprint, restores the
 * session and routes by role, subscription and device idiom. An accepted app link sets
 * CustomerMode, and OnResume then does nothing more.
 */
using Acr.UserDialogs;
using DevExpress.XamarinForms.Scheduler;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Plugin.Media;
using Prism;
using Prism.DryIoc;
using Prism.Ioc;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : PrismApplication
    {
        /* 
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : this(null) { }

        /// <summary>
        /// Taken from the stored login response; when true, AuthenticateAsync goes to
        /// SelectBusinessPage instead of the overview pages.
        /// </summary>
        public static bool Admin { get; set; }
        /// <summary>
        /// Set by the Sleep handler when the app is locked; OnResume then demands
        /// re-authentication, and AuthenticateAsync clears it.
        /// </summary>
        public static bool Paused { get; set; }
        /// <summary>
        /// True while a fingerprint prompt is pending, so neither the Sleep handler nor OnResume
        /// starts a second lock or prompt.
        /// </summary>
        public static bool Authenticating { get; set; }
        /// <summary>
        /// Set by an accepted app link and not cleared anywhere here; while true, OnResume returns
        /// right after the base call.
        /// </summary>
        public static bool CustomerMode { get; set; }
        public static AppConfig AppConfiguration { get; set; }
        public static BusinessEntity BusinessEntityConfiguration { get; set; }
        public static BranchLocation Branch { get; set; }
        /// <summary>
        /// Recreated in OnStart and OnResume, and cancelled and disposed by the Sleep handler.
        /// </summary>
        public static CancellationTokenSource HubConnCTS { get; set; }
        public static UPI UPI { get; set; }
        protected override async void OnInitialized()
        {
            try
            {
                InitializeComponent();
                // Faulted tasks that nobody awaited are reported instead of being lost silently.
                TaskScheduler.UnobservedTaskException += delegate (object sender, UnobservedTaskExceptionEventArgs e)
                {
                    Crashes.TrackError(e.Exception);
                };
                MessagingCenter.Subscribe<Object>(LocalSettings.DummyObject, "Sleep", async (obj) =>
                {
                    try
                    {
                        HubConnCTS.Cancel();
                        HubConnCTS.Dispose();
                    }
                    catch { }
                    // Locks only when the "LocalAuthenticationEnabled" preference is on (it
                    // defaults to false) and no lock or prompt is already in progress.
                    if (!Paused && !Authenticating && Preferences.Get("LocalAuthenticationEnabled", false))
                    {
                        Paused = true;
                        Authenticating = false;
                        await NavigationService.NavigateAsync("/LaunchPage");
                    }
                });
                // App initialisation and the media plugin are set up before the first page opens.
                Initializer.Init();
                await CrossMedia.Current.Initialize();
                await NavigationService.NavigateAsync("/LaunchPage");
                // On Android the window resizes when the soft keyboard opens.
                On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        protected override void OnAppLinkRequestReceived(Uri uri)
        {
            // Only links whose host ends with the app-link domain, compared case-insensitively,
            // are handled; other links are ignored.
            if (uri.Host.EndsWith("applinks.example", StringComparison.OrdinalIgnoreCase))
            {
                CustomerMode = true;
                // Example: the path "/customer/Hi&there" yields the segments "/", "customer/" and
                // "Hi&there", so Debug is "customer" and the alert shows "Hi there".
                if (uri.Segments != null && uri.Segments.Length == 3)
                {
                    string Debug = uri.Segments[1].Replace("/", "");
                    string Message = uri.Segments[2];
                    if (Debug == "customer" && !string.IsNullOrEmpty(Message))
                    {
                        // The alert is sent to the main thread, because page UI must be touched
                        // there.
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await App.Current.MainPage.DisplayAlert("hello", Message.Replace("&", " "), "ok");
                        });
                    }
                }
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            HubConnCTS = new CancellationTokenSource();
            // AppCenter analytics and crash reporting start on every platform except UWP.
            if (DeviceInfo.Platform != DevicePlatform.UWP)
                AppCenter.Start("uwp=YOUR_UWP_APP_SECRET;android=YOUR_ANDROID_APP_SECRET;ios=YOUR_IOS_APP_SECRET", typeof(Analytics), typeof(Crashes));
        }

        protected override async void OnResume()
        {
            base.OnResume();
            // In customer mode, resuming skips the hub token, the messaging reconnect and
            // re-authentication.
            if (CustomerMode) { return; }
            HubConnCTS = new CancellationTokenSource();
            if (!LocalSettings.IsMessagingConnected)
            {
                await Utils.EstablishMessagingConnection();
            }
            // The flag is set before awaiting, so an overlapping resume cannot open a second
            // prompt.
            if (Paused && !Authenticating)
            {
                Authenticating = true;
                await AuthenticateAsync();
            }
        }


        private async Task AuthenticateAsync()
        {
            // The prompt lets the user fall back to the device's alternative authentication.
            var dialogConfig = new AuthenticationRequestConfiguration(AppResources.StringVerifyYourIdentity, AppResources.StringVerifyYourIdentityReason)
            {
                CancelTitle = AppResources.StringCancel,
                FallbackTitle = AppResources.StringUseAlternateAuthentication,
                AllowAlternativeAuthentication = true
            };
            ServiceClient serviceClient = new ServiceClient();
            StorageClient storageClient = new StorageClient(serviceClient);
            LoginResponse loginResponse = await storageClient.GetLocalGenericAsync<LoginResponse>("Login");
            // Goes to the login page, resetting the stack, if any stored or in-memory session
            // piece is missing, or if the fingerprint check fails or is cancelled.
            if (loginResponse == null || loginResponse.User == null || loginResponse.AppConfiguration == null || loginResponse.BusinessEntityConfig == null || LocalSettings.User == null || AppConfiguration == null || BusinessEntityConfiguration == null)
                await NavigationService.NavigateAsync($"/LoginNavPage/LoginPage");
            else if (!(await CrossFingerprint.Current.AuthenticateAsync(dialogConfig, new CancellationTokenSource().Token)).Authenticated)
                await NavigationService.NavigateAsync($"/LoginNavPage/LoginPage");
            else
            {
                if (loginResponse != null)
                {
                    // The session is restored from the stored response, and null collections
                    // become empty lists.
                    LocalSettings.Stats = loginResponse.Stats;
                    LocalSettings.User = loginResponse.User;
                    LocalSettings.Reservations = loginResponse.Reservations?.ToList() ?? new System.Collections.Generic.List<Reservation>();
                    LocalSettings.Campaigns = loginResponse.Campaigns?.ToList() ?? new System.Collections.Generic.List<Campaign>();
                    LocalSettings.BusinessEntities = loginResponse.BusinessEntities?.ToList() ?? new System.Collections.Generic.List<BusinessEntity>();
                    LocalSettings.Products = loginResponse.Products?.ToList() ?? new System.Collections.Generic.List<Product>();
                    LocalSettings.PaymentsKey = loginResponse.PaymentsKey;
                    Admin = loginResponse.Admin;
                    AppConfiguration = loginResponse.AppConfiguration;
                    BusinessEntityConfiguration = loginResponse.BusinessEntityConfig;
                    Branch = BusinessEntityConfiguration.GetBranch(loginResponse.User?.BranchId);
                    // A non-admin first sees SubscriptionEndedPage if the subscription is invalid;
                    // otherwise the target depends on the idiom (phone, tablet or desktop), and
                    // any other idiom navigates nowhere.
                    if (!Admin)
                    {
                        if (!SubscriptionHelper.IsSubscriptionValid(App.BusinessEntityConfiguration))
                            await NavigationService.NavigateAsync($"SubscriptionEndedPage");
                        else if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                            await NavigationService.NavigateAsync($"/MainPage?selectedTab=OverviewPage");
                        else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                            await NavigationService.NavigateAsync($"/MainPageTablet?selectedTab=OverviewPageTablet");
                        else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                            await NavigationService.NavigateAsync($"MainNavPage/OverviewPageTablet");
                    }
                    else
                        await NavigationService.NavigateAsync($"SelectBusinessPage");
                }
                else
                    await NavigationService.NavigateAsync($"/LoginNavPage/LoginPage");
            }
            // Both flags are reset once AuthenticateAsync completes, whatever the outcome, so the
            // next Sleep can lock again.
            Authenticating = false;
            Paused = false;
        }
    }
}
