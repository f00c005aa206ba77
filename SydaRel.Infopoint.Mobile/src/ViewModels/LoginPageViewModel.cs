/*
 * Runs the login screen. It restores the last identifier mode (email, mobile number or POS id)
 * from preferences, checks what the user typed, and posts a login request; the response fills
 * app-wide state in LocalSettings and App. When a second step is needed, the code from the
 * response is kept, and ProcessOTP (six boxes) or ProcessPin (four boxes) compares the user's
 * entry with it before saving the response under the "Login" key and navigating by device idiom.
 * Google, Facebook, Yahoo, Microsoft and Apple sign-ins all end in ProcessUser, which calls
 * ProcessLogin(false) to skip the code step. Login commands observe CanNavigate, so a running
 * handler disables the other entry points.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.AppleSignIn;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Commands;
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using FormsDevice = Xamarin.Forms.Device;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// Handlers share state through fields. _loggedInWith selects the mode for validation,
    /// preference writes and the request. _loginResponse and _otpToMatch carry the result of the
    /// first login step into ProcessOTP and ProcessPin.
    /// </summary>
    public class LoginPageViewModel : ViewModelBase
    {
        #region Fields
        private bool _isEnabled;
        private bool _showOTP;
        private bool _posLoginEnabled;
        private bool _showPin;
        private bool _testMode;
        private bool _showTestMode;
        private bool _showBusinessLogo;
        private bool _useMobileNumber;
        private bool _useEmailId;
        private bool _canEnableTestMode;
        private string _tandcs;
        private string _emailId;
        private string _logoUrl;
        /// <summary>
        /// Each field holds one OTP box. ProcessOTP joins them in order from 1 to 6 to build the
        /// entered code.
        /// </summary>
        private string _otp1, _otp2, _otp3, _otp4, _otp5, _otp6;
        /// <summary>
        /// Set from the response by ProcessLogin only when the code step is requested. Until then
        /// it is null, and string.Equals against null is false, so every entered code is rejected.
        /// </summary>
        private string _otpToMatch;
        private string _error;
        private string _firstName;
        private string _lastName;
        private string _posId;
        /// <summary>
        /// The four PIN boxes used in POS mode. ProcessPin joins them in order and compares the
        /// result with the same _otpToMatch.
        /// </summary>
        private string _pin1, _pin2, _pin3, _pin4;
        private string _businessImageUrl;
        private string _mobileNumber;
        private string _selectedCountry;
        /// <summary>
        /// Derived from SelectedCountry by OnSelectCountry. It is sent as the request's CountryCode
        /// only on desktop; other idioms send LocalSettings.CountryCode.
        /// </summary>
        private string _selectedCountryCode;
        private ObservableCollection<string> _countries;
        /// <summary>
        /// Current identifier mode. It is set by OnClickUseEmailId, OnClickUseMobileNumber or
        /// SetPOSLogin, or restored from the "LoggedInWith" preference by SetLogin.
        /// </summary>
        private LoginTypes _loggedInWith;
        /// <summary>
        /// Loaded from local storage by SetPOSLogin. Its branch and business ids go into the login
        /// request, and both are sent as null while no POS data has been loaded.
        /// </summary>
        private POSData _posData;
        /// <summary>
        /// Kept between the first login step and the code check, so the code handlers can save
        /// exactly the response they confirmed.
        /// </summary>
        private LoginResponse _loginResponse;
        private readonly IPageDialogService _pageDialogService;
        private readonly IAppleSignInService _appleSignInService;
        /// <summary>
        /// Nothing in this class changes it. The login request's OTP flag reads this field rather
        /// than ProcessLogin's otp argument.
        /// </summary>
        private bool requestOtp = true;
        #endregion

        #region Public Properties
        /// <summary>
        /// Both actions are assigned by the view and invoked at the end of ProcessLogin when PIN or
        /// OTP entry becomes visible. The null-conditional call makes assigning them optional.
        /// </summary>
        public Action PinFocus { get; set; }
        public Action OTPFocus { get; set; }
        public DelegateCommand CommandLogin { get; set; }
        /// <summary>
        /// Static, and shared by the Google, Facebook and Yahoo flows. Each sign-in replaces it
        /// with a new instance and attaches handlers, which Authenticator_Completed detaches once
        /// it fires.
        /// </summary>
        public static OAuth2Authenticator Authenticator;
        public DelegateCommand CommandApple { get; private set; }
        public DelegateCommand CommandYahoo { get; private set; }
        public DelegateCommand CommandGoogle { get; private set; }
        public DelegateCommand CommandFacebook { get; private set; }
        public DelegateCommand CommandMicrosoft { get; private set; }
        public DelegateCommand CommandSetPOSLogin { get; private set; }
        public DelegateCommand CommandProcessOTP { get; private set; }
        public DelegateCommand CommandProcessPin { get; private set; }
        public DelegateCommand CommandTestMode { get; set; }
        public DelegateCommand CommandUseEmailId { get; set; }
        public DelegateCommand CommandUseMobileNumber { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Every login entry command observes CanNavigate, so while a handler has set it to false
        /// those buttons are disabled. The code, PIN, test-mode and mode-switch commands can always
        /// execute.
        /// </summary>
        public LoginPageViewModel(INavigationService navigationService,
            IStorageClient storageClient, IServiceClient serviceClient, IPageDialogService dialogService)
            : base(navigationService, serviceClient, storageClient)
        {
            _pageDialogService = dialogService;
            // The Apple sign-in service comes from the Xamarin.Forms DependencyService, not from
            // the injected constructor parameters.
            _appleSignInService = DependencyService.Get<IAppleSignInService>();
            TandCs = "www.terms-portal.example";
            CanEnableTestMode = false;
            CommandLogin = new DelegateCommand(Login)
                .ObservesCanExecute(() => CanNavigate);
            CommandApple = new DelegateCommand(SignInAppleAsync)
                .ObservesCanExecute(() => CanNavigate);
            CommandYahoo = new DelegateCommand(SignInYahooAsync)
                .ObservesCanExecute(() => CanNavigate);
            CommandGoogle = new DelegateCommand(SignInGoogleAsync)
                .ObservesCanExecute(() => CanNavigate);
            CommandFacebook = new DelegateCommand(SignInFacebookAsync)
                .ObservesCanExecute(() => CanNavigate);
            CommandMicrosoft = new DelegateCommand(SignInMicrosoftAsync)
                .ObservesCanExecute(() => CanNavigate);
            CommandProcessOTP = new DelegateCommand(ProcessOTP);
            CommandSetPOSLogin = new DelegateCommand(SetPOSLogin)
                .ObservesCanExecute(() => CanNavigate);
            CommandProcessPin = new DelegateCommand(ProcessPin);
            CommandTestMode = new DelegateCommand(SetTestMode);
            CommandUseEmailId = new DelegateCommand(OnClickUseEmailId);
            CommandUseMobileNumber = new DelegateCommand(OnClickUseMobileNumber);
        }

        #endregion

        #region Initialize/NavigateTo

        /// <summary>
        /// Order matters here. The country list and default country are set before SetLogin, so a
        /// restored desktop country can replace the default. The base Initialize runs only after
        /// the stored "Login" entry has been deleted. Because the method is async void, the caller
        /// does not wait for that delete.
        /// </summary>
        public async override void Initialize(INavigationParameters parameters)
        {
            Countries = new ObservableCollection<string>
            {
                "US", "IN", "AE"
            };
            // The setter runs OnSelectCountry through SetProperty, so _selectedCountryCode is
            // already filled before SetLogin may change the country.
            SelectedCountry = "IN";
            ShowBusinessLogo = false;
            SetLogin();
            // Assigning through the TestMode setter writes the same value back to Preferences.
            TestMode = Preferences.Get("TestMode", false);
            // Removing the saved response means an earlier session is not reused. A new one is
            // saved only after a login without the code step or after a matching code.
            await StorageClient.DeleteLocalGenericAsync("Login");
            base.Initialize(parameters);
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Switching to email hides any pending OTP entry and turns POS mode off. IsEnabled is not
        /// recomputed here; it updates on the next EmailId, MobileNumber or POSId change.
        /// </summary>
        private void OnClickUseEmailId()
        {
            ShowOTP = false;
            _loggedInWith = LoginTypes.Email;
            UseEmailId = true;
            UseMobileNumber = false;
            POSLoginEnabled = false;
        }

        /// <summary>
        /// Mirror of OnClickUseEmailId for mobile mode, with the same effect on OTP entry, POS mode
        /// and IsEnabled.
        /// </summary>
        private void OnClickUseMobileNumber()
        {
            ShowOTP = false;
            UseEmailId = false;
            _loggedInWith = LoginTypes.Mobile;
            UseMobileNumber = true;
            POSLoginEnabled = false;
        }

        /// <summary>
        /// Restores the previous mode and identifier. For example, a stored "Mobile" runs
        /// OnClickUseMobileNumber, restores the country on desktop, then sets MobileNumber. With
        /// nothing stored it defaults to email. Enum.Parse throws if the stored text is not a
        /// LoginTypes name.
        /// </summary>
        private void SetLogin()
        {
            string previousLogin = GetValueFromPreference("LoggedInWith");
            if (!string.IsNullOrWhiteSpace(previousLogin))
            {
                _loggedInWith = (LoginTypes)Enum.Parse(typeof(LoginTypes), previousLogin);
                switch (_loggedInWith)
                {
                    case LoginTypes.Email:
                        OnClickUseEmailId();
                        EmailId = GetValueFromPreference("EmailId");
                        break;
                    case LoginTypes.Mobile:
                        OnClickUseMobileNumber();
                        if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                        {
                            SelectedCountry = GetValueFromPreference("Country");
                            // Called directly because SetProperty skips its callback when the
                            // restored country equals the current one, for example both "IN". An
                            // empty stored country makes OnSelectCountry use its fallback code.
                            OnSelectCountry();
                        }
                        MobileNumber = GetValueFromPreference("MobileNumber");
                        break;
                    case LoginTypes.Pos:
                        // SetPOSLogin is async void and not awaited, so POSId is set before its
                        // storage lookup finishes. If no POS data is found, that method switches
                        // back to email mode.
                        SetPOSLogin();
                        POSId = GetValueFromPreference("POSId");
                        break;
                }
            }
            else
                OnClickUseEmailId();
        }

        /// <summary>
        /// Returns an empty string for a blank key or a key that was never stored, so callers can
        /// test the result with IsNullOrWhiteSpace.
        /// </summary>
        private string GetValueFromPreference(string key)
        {
            if (!string.IsNullOrWhiteSpace(key) && Preferences.ContainsKey(key))
                return Preferences.Get(key, "");
            else
                return string.Empty;
        }

        /// <summary>
        /// Blank keys and values are ignored, so clearing a field never overwrites a remembered
        /// identifier.
        /// </summary>
        private void AddValueToPreference(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value))
                return;

            Preferences.Set(key, value);
        }

        /// <summary>
        /// Checks the field for the current mode, each regex bounded by a 250 ms match timeout.
        /// Every early return sets CanNavigate back to true, so the commands do not stay disabled
        /// after a validation alert.
        /// </summary>
        private async void Login()
        {
            CanNavigate = false;

            switch (_loggedInWith)
            {
                case LoginTypes.Email:
                    if (string.IsNullOrWhiteSpace(EmailId) || !Regex.IsMatch(EmailId, _emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorPleaseEnterEmail);
                        CanNavigate = true;
                        return;
                    }
                    break;
                case LoginTypes.Mobile:
                    if (string.IsNullOrWhiteSpace(MobileNumber) || !Regex.IsMatch(MobileNumber, _phoneNumberRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMobileNumber);
                        CanNavigate = true;
                        return;
                    }
                    break;
                case LoginTypes.Pos:
                    // A POS id is required only while POS login is switched on; with it off, Pos
                    // mode passes validation without one.
                    if (POSLoginEnabled && string.IsNullOrWhiteSpace(POSId))
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorPleaseEnterPosId);
                        CanNavigate = true;
                        return;
                    }
                    break;
            }

            // CanNavigate is restored only after ProcessLogin finishes, covering its network call
            // and any dialogs it awaits.
            await ProcessLogin(requestOtp);
            CanNavigate = true;
        }

        /// <summary>
        /// Only toggles visibility of the test-mode option; the TestMode value itself is left
        /// unchanged.
        /// </summary>
        private void SetTestMode()
        {
            ShowTestMode = !ShowTestMode;
        }

        /// <summary>
        /// With no stored POS data it falls back to email mode. With data and the "SidecarEnabled"
        /// preference off, each call toggles POS mode, and turning it off returns to email. With
        /// the preference on, it shows the loading indicator and navigates to SidecarPage.
        /// </summary>
        private async void SetPOSLogin()
        {
            CanNavigate = false;
            _posData = await StorageClient.GetLocalGenericAsync<POSData>("POSData");
            if (_posData != null)
            {
                // The mode becomes Pos even when the toggle below turns POS mode off;
                // OnClickUseEmailId then sets it back to Email.
                _loggedInWith = LoginTypes.Pos;
                if (!Preferences.Get("SidecarEnabled", false))
                {
                    POSLoginEnabled = !POSLoginEnabled;
                    if (!POSLoginEnabled)
                    {
                        OnClickUseEmailId();
                    }
                }
                else
                {
                    UserDialogs.Instance.ShowLoading();
                    await NavigationService.NavigateAsync("SidecarPage");
                }
            }
            else
                OnClickUseEmailId();
            CanNavigate = true;
        }
        #endregion

        #region Login Handlers

        /// <summary>
        /// With otp true it stops after the first step and shows code or PIN entry. With otp false
        /// (social sign-in) it saves the response and navigates at once. Exceptions are caught:
        /// with internet access they are reported to App Center and their message is shown,
        /// otherwise an offline alert is shown.
        /// </summary>
        private async Task ProcessLogin(bool otp)
        {
            try
            {
                ShowOTP = false;
                // Hides the code entry and clears earlier code boxes before any new request, so a
                // stale code cannot be submitted.
                OTP1 = OTP2 = OTP3 = OTP4 = OTP5 = OTP6 = string.Empty;

                // The connectivity check is skipped while LocalSettings.IsDebug is set.
                if (!LocalSettings.IsDebug && Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                    return;
                }
                UserDialogs.Instance.ShowLoading();
                // A token built by Utils.BuildToken from a UTC timestamp string authorises this
                // call. After a successful response the server's token replaces it.
                LocalSettings.DeviceInfo = new DeviceInformation
                {
                    Token = Utils.BuildToken($"{DateTime.UtcNow:yyyyMMdd-hhmmss.fffff}-INFOPOINT", 60),
                };
                // Cached business data from the previous session is emptied before the response
                // refills it.
                LocalSettings.Campaigns.Clear();
                LocalSettings.Reservations.Clear();
                LocalSettings.Products.Clear();
                LocalSettings.CheckIns.Clear();
                // Preferences are written before the request, so even a failed login remembers the
                // mode and identifier for the next launch.
                AddValueToPreference("LoggedInWith", _loggedInWith.ToString());
                switch (_loggedInWith)
                {
                    case LoginTypes.Mobile:
                        if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                        {
                            AddValueToPreference("Country", SelectedCountry);
                        }
                        AddValueToPreference("MobileNumber", MobileNumber?.Trim());
                        break;
                    case LoginTypes.Email:
                        // The email is stored lowercased, matching the login id sent below, so the
                        // restored value and the sent value agree.
                        AddValueToPreference("EmailId", EmailId?.Trim().ToLower());
                        break;
                    case LoginTypes.Pos:
                        AddValueToPreference("POSId", POSId);
                        break;
                }

                // Only Email mode sends the email; every other mode, Pos included, sends the
                // trimmed mobile number, which LoginHelper.BuildLoginId then turns into the login
                // id.
                var loginId = _loggedInWith == LoginTypes.Email
                    ? EmailId?.Trim().ToLower() : MobileNumber?.Trim();
                var response = await ServiceClient.PostAsync<LoginRequest, LoginResponse>(MethodOperations.Post, string.Empty, "{0}/Account/Login", new LoginRequest
                {
                    BranchId = _posData?.BranchId,
                    BusinessId = _posData?.BusinessId,
                    DeviceName = DeviceInfo.Name,
                    DevicePlatform = $"{DeviceInfo.Platform}",
                    DeviceVersion = DeviceInfo.VersionString,
                    LoginId = LoginHelper.BuildLoginId(loginId),
                    LoggedInWith = _loggedInWith,
                    CountryCode = DeviceInfo.Idiom == DeviceIdiom.Desktop ? _selectedCountryCode : LocalSettings.CountryCode,
                    Manufacturer = DeviceInfo.Manufacturer,
                    Model = DeviceInfo.Model,
                    OTP = requestOtp,
                    OTPSender = "Infopoint",
                    POSId = POSId,
                    POSLogin = POSLoginEnabled,
                    Secret = AppSettingsManager.Settings["Secret"],
                    EnterpriseId = "XUVI"
                }, LocalSettings.DeviceInfo.Token);
                _loginResponse = response;
                UserDialogs.Instance.HideLoading();
                // When the response is null, the flow ends with only the loading indicator hidden.
                if (_loginResponse == null)
                    return;

                // When the server demands an app update, the user sees only the alert, and App
                // state keeps its previous values.
                if (_loginResponse.ForceAppUpdate)
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.StringInfo, AppMessages.ForceAppUpdate, AppResources.StringOK);
                    return;
                }

                // Set before the user check, so the admin flag also decides the branch taken when
                // no user is returned.
                App.Admin = _loginResponse.Admin;
                App.AppConfiguration = _loginResponse.AppConfiguration;

                // No user returned. On desktop, non-admins are told to use iOS or Android. On
                // other idioms they may confirm sign-up and go to BusinessSetupPage with the
                // email, mobile number and any names saved by ProcessUser. Admins get an
                // account-not-found error.
                if (_loginResponse.User == null)
                {
                    if (!App.Admin)
                    {
                        if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                        {
                            await UserDialogs.Instance.AlertAsync(AppMessages.ErrorUseIosOrAndroid, AppResources.StringInfo, AppResources.StringOK);
                        }
                        else if (await _pageDialogService.DisplayAlertAsync(AppResources.StringConfirm, AppMessages.ConfirmSignup, AppResources.StringYes, AppResources.StringNo))
                        {
                            await NavigationService.NavigateAsync("BusinessSetupPage", new NavigationParameters
                            {
                                { "EmailId", EmailId },
                                { "FirstName", _firstName },
                                { "LastName", _lastName },
                                { "NewRegistration", true },
                                { "LogInWith", _loggedInWith },
                                { "MobileNumber", MobileNumber }
                            });
                            return;
                        }
                    }
                    else
                        await _pageDialogService.DisplayAlertAsync(AppResources.StringError, AppMessages.AdminAccountNotFound, AppResources.StringOK);
                    return;
                }

                // The saved "Login" entry is deleted again when LoginHelper reports the desktop
                // module as unavailable, so no session survives this branch.
                if (!LoginHelper.IsDesktopModuleEnabled(_loginResponse.User, _loginResponse.BusinessEntityConfig, _loginResponse.BusinessEntities))
                {
                    await StorageClient.DeleteLocalGenericAsync("Login");
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorActivateDesktop, AppResources.StringInfo, AppResources.StringOK);
                    return;
                }

                LocalSettings.PaymentsKey = _loginResponse.PaymentsKey;
                // Null lists from the response become empty lists, so later code can enumerate
                // them without null checks.
                LocalSettings.BusinessEntities = _loginResponse.BusinessEntities?.ToList() ?? new List<BusinessEntity>();
                LocalSettings.User = _loginResponse.User;
                LocalSettings.MakeAndModels = _loginResponse.MakeAndModels;
                LocalSettings.DeviceInfo = new DeviceInformation
                {
                    PublicKey = _loginResponse.PublicKey,
                    PublicKeyType = _loginResponse.PublicKeyType,
                    Token = _loginResponse.Token,
                };
                // The server key and token are stored through Utils.SaveSecureAsync before the
                // Active check, so they are persisted even for a locked user.
                await Utils.SaveSecureAsync(LocalSettings.DeviceInfo);

                if (!_loginResponse.User.Active)
                {
                    // The support number depends on the user's country code: "+1" uses the US
                    // option and anything else the IN option. A missing configuration or option
                    // yields an empty string in the message.
                    await _pageDialogService.DisplayAlertAsync(AppResources.StringError, string.Format(AppMessages.ErrorUserLocked, (_loginResponse.User.CountryCode == "+1" ?
                        _loginResponse.AppConfiguration?.Options?.SupportContactNumberUS :
                        _loginResponse.AppConfiguration?.Options?.SupportContactNumberIN) ?? string.Empty),
                        AppResources.StringOK);
                    return;
                }

                // Users who are neither admins nor enterprise admins get their branch, stats and
                // lists cached and go to the overview. Admins and enterprise admins continue to
                // SelectBusinessPage instead.
                if (!App.Admin && LocalSettings.User != null && !LocalSettings.User.IsEnterpriseAdmin)
                {
                    App.BusinessEntityConfiguration = _loginResponse.BusinessEntityConfig;
                    App.Branch = App.BusinessEntityConfiguration.GetBranch(_loginResponse.User.BranchId);
                    LocalSettings.Stats = _loginResponse.Stats ?? new BranchStats();
                    LocalSettings.Campaigns = _loginResponse.Campaigns?.ToList() ?? new List<Campaign>();
                    LocalSettings.Reservations = _loginResponse.Reservations?.ToList() ?? new List<Reservation>();
                    LocalSettings.Products = _loginResponse.Products?.ToList() ?? new List<Product>();
                    LocalSettings.AMCPlans = _loginResponse.AMCPlans?.ToList() ?? new List<AMCPlan>();
                    // CheckIns is emptied again and rebuilt keyed by id. When the response repeats
                    // an id, TryAdd keeps the first check-in.
                    LocalSettings.CheckIns.Clear();
                    if (_loginResponse.CheckIns?.Any() ?? false)
                    {
                        foreach (var checkIn in _loginResponse.CheckIns)
                        {
                            LocalSettings.CheckIns.TryAdd(checkIn.Id, checkIn);
                        }
                    }
                    if (otp)
                    {
                        BusinessImageUrl = _loginResponse.BusinessEntityConfig.LogoUrl;
                        ShowBusinessLogo = !string.IsNullOrWhiteSpace(BusinessImageUrl);
                        // OTP entry and PIN entry exclude each other through POSLoginEnabled.
                        // Neither is shown unless the business AuthMode is OTP.
                        ShowOTP = !POSLoginEnabled && _loginResponse.BusinessEntityConfig.AuthMode == AuthModes.OTP;
                        ShowPin = POSLoginEnabled && _loginResponse.BusinessEntityConfig.AuthMode == AuthModes.OTP;
                        _otpToMatch = _loginResponse.OTP;
                    }
                    else
                    {
                        await StorageClient.SaveLocalGenericAsync("Login", _loginResponse);
                        // Routes starting with '/' are absolute in Prism and replace the
                        // navigation stack, so the login page is not reachable with back. An idiom
                        // that is not phone, tablet or desktop does not navigate.
                        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                            await NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                        else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                            await NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                        else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                            await NavigationService.NavigateAsync("/LoginNavPage/OverviewPageTablet");
                    }
                }
                else
                {
                    if (otp)
                    {
                        // For admins, code entry is chosen only by POS mode; AuthMode is not
                        // consulted.
                        ShowOTP = !POSLoginEnabled;
                        ShowPin = POSLoginEnabled;
                        _otpToMatch = _loginResponse.OTP;
                    }
                    else
                    {
                        await StorageClient.SaveLocalGenericAsync("Login", _loginResponse);
                        await NavigationService.NavigateAsync("SelectBusinessPage");
                    }
                }

                // Both connections are opened after any response with an active user, including a
                // first step whose code has not been checked yet.
                if (!LocalSettings.IsMessagingConnected)
                {
                    await Utils.EstablishMessagingConnection();
                }

                if (!LocalSettings.IsActionHubConnected)
                {
                    await Utils.EstablishActionHubConnection();
                }

                // Called last, after the entry flags are set and the connections are opened, so
                // the view moves focus to an entry that is already visible.
                if (ShowOTP)
                    OTPFocus?.Invoke();
                if (ShowPin)
                    PinFocus?.Invoke();
            }
            catch (Exception exception)
            {
                // The loading indicator is hidden first, because an exception may occur after
                // ShowLoading and before the normal HideLoading.
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await _pageDialogService.DisplayAlertAsync(AppResources.StringError, exception.Message, AppResources.StringOK);
                }
                else
                {
                    await _pageDialogService.DisplayAlertAsync(AppResources.StringOffline, AppMessages.ErrorNoInternetAccess, AppResources.StringOK);
                }

            }
        }

        /// <summary>
        /// Joins the six boxes in order; for example, boxes 4,8,1,9,0,2 give "481902". The result
        /// is compared ordinally with _otpToMatch. Null boxes become empty text in interpolation,
        /// so a partly filled entry is shorter and fails. On a match it saves the response, which
        /// Initialize had removed, then routes the user by role, subscription and idiom.
        /// </summary>
        private async void ProcessOTP()
        {
            string otp = $"{OTP1}{OTP2}{OTP3}{OTP4}{OTP5}{OTP6}" ?? string.Empty;
            if (!otp.Equals(_otpToMatch))
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorOTPMismatch, AppResources.StringInvalid, AppResources.StringOK);
                // All boxes are cleared after a mismatch, so the next try starts from empty boxes.
                OTP1 = OTP2 = OTP3 = OTP4 = OTP5 = OTP6 = string.Empty;
                return;
            }

            UserDialogs.Instance.ShowLoading();
            await StorageClient.SaveLocalGenericAsync("Login", _loginResponse);

            if (!App.Admin && LocalSettings.User != null && !LocalSettings.User.IsEnterpriseAdmin)
            {
                // Only the first branch location's country decides whether the subscription is
                // checked. With no locations, FirstOrDefault returns null, ?? false makes both
                // tests false, and the user goes on to the overview.
                if (((App.BusinessEntityConfiguration.BranchLocations.FirstOrDefault()?.IsBusinessCountryIndia() ?? false)
                    || (App.BusinessEntityConfiguration.BranchLocations.FirstOrDefault()?.IsBusinessCountryUAE() ?? false))
                    && !SubscriptionHelper.IsSubscriptionValid(App.BusinessEntityConfiguration))
                {
                    await NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Desktop ? "/LoginNavPage/SubscriptionEndedPage" : "SubscriptionEndedPage");
                }
                else
                {
                    // Login activity is recorded only on this path, not for admins or users sent
                    // to SubscriptionEndedPage.
                    await SaveLoginActivity(true);
                    if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                        await NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                    else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                        await NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                    else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                        await NavigationService.NavigateAsync("/LoginNavPage/OverviewPageTablet");
                }
            }
            else
                await NavigationService.NavigateAsync("SelectBusinessPage");
            // Hidden only after navigation completes. An exception before this line leaves the
            // indicator shown, since this async void method catches nothing.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Same flow as ProcessOTP, for the four PIN boxes in POS mode. It differs only in the
        /// mismatch message, in clearing the PIN boxes, and in the arguments passed to
        /// SaveLoginActivity.
        /// </summary>
        private async void ProcessPin()
        {
            string otp = $"{Pin1}{Pin2}{Pin3}{Pin4}" ?? string.Empty;
            if (!otp.Equals(_otpToMatch))
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorPinMismatch, AppResources.StringInvalid, AppResources.StringOK);
                Pin1 = Pin2 = Pin3 = Pin4 = string.Empty;
                return;
            }

            UserDialogs.Instance.ShowLoading();
            await StorageClient.SaveLocalGenericAsync("Login", _loginResponse);

            if (!App.Admin && LocalSettings.User != null && !LocalSettings.User.IsEnterpriseAdmin)
            {
                if (((App.BusinessEntityConfiguration.BranchLocations.FirstOrDefault()?.IsBusinessCountryIndia() ?? false)
                    || (App.BusinessEntityConfiguration.BranchLocations.FirstOrDefault()?.IsBusinessCountryUAE() ?? false))
                    && !SubscriptionHelper.IsSubscriptionValid(App.BusinessEntityConfiguration))
                {
                    await NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Desktop ? "/LoginNavPage/SubscriptionEndedPage" : "SubscriptionEndedPage");
                }
                else
                {
                    await SaveLoginActivity(false, true);
                    if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                        await NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                    else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                        await NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                    else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                        await NavigationService.NavigateAsync("/LoginNavPage/OverviewPageTablet");
                }
            }
            else
                await NavigationService.NavigateAsync("SelectBusinessPage");
            UserDialogs.Instance.HideLoading();
        }

        #endregion

        #region AppleSignin

        /// <summary>
        /// Builds an OAuth2 authenticator with the native UI, using the iOS or Android client id
        /// and redirect from settings, then presents it. The result arrives later through
        /// Authenticator_Completed&lt;GoogleUserInfo&gt;. On other platforms no new authenticator
        /// is built, and the static one left from an earlier sign-in is used.
        /// </summary>
        private async void SignInGoogleAsync()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return;
            }

            if (FormsDevice.RuntimePlatform == Device.iOS)
            {
                Authenticator = new OAuth2Authenticator(
                    clientId: AppSettingsManager.Settings["OAuthGmailClientIDiOS"],
                    clientSecret: null,
                    scope: AppSettingsManager.Settings["OAuthGmailScope"],
                    authorizeUrl: new Uri(AppSettingsManager.Settings["OAuthGmailAuthorizeURL"]),
                    redirectUrl: new Uri(AppSettingsManager.Settings["OAuthGmailRedirectURLiOS"]),
                    accessTokenUrl: new Uri(AppSettingsManager.Settings["OAuthGmailAccessTokenURL"]),
                    getUsernameAsync: null, isUsingNativeUI: true);
            }
            else if (FormsDevice.RuntimePlatform == Device.Android)
            {
                string gmailClientIDAndroid = AppSettingsManager.Settings["OAuthGmailClientIDAndroid"];
                string gmailScope = AppSettingsManager.Settings["OAuthGmailScope"];
                string gmailAuthorizeURL = AppSettingsManager.Settings["OAuthGmailAuthorizeURL"];
                string gmailRedirectURLAndroid = AppSettingsManager.Settings["OAuthGmailRedirectURLAndroid"];
                string gmailAccessTokenURL = AppSettingsManager.Settings["OAuthGmailAccessTokenURL"];
                Authenticator = new OAuth2Authenticator(
                    clientId: gmailClientIDAndroid,
                    clientSecret: null,
                    scope: gmailScope,
                    authorizeUrl: new Uri(gmailAuthorizeURL),
                    redirectUrl: new Uri(gmailRedirectURLAndroid),
                    accessTokenUrl: new Uri(gmailAccessTokenURL),
                    getUsernameAsync: null, isUsingNativeUI: true);
            }

            // Handlers are attached to the fresh instance each time; the completion handler
            // removes both once it fires.
            Authenticator.Error += Authenticator_Error;
            Authenticator.Completed += Authenticator_Completed<GoogleUserInfo>;
            OAuthLoginPresenter presenter = new OAuthLoginPresenter();
            presenter.Login(Authenticator);
        }

        /// <summary>
        /// Signs in through MicrosoftAuthService and maps the returned account into a UserProfile
        /// keyed by email. Sign-out runs after ProcessUser or the error alert. Any exception,
        /// including one from sign-out, is shown as an alert.
        /// </summary>
        private async void SignInMicrosoftAsync()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return;
            }

            try
            {
                MicrosoftAuthService microsoftAuthService = new MicrosoftAuthService();
                microsoftAuthService.Initialize();
                var microsoftUser = await microsoftAuthService.OnSignInAsync();
                if (microsoftUser != null)
                {
                    var userProfile = new UserProfile
                    {
                        EmailId = microsoftUser.Email,
                        FirstName = microsoftUser.GivenName,
                        Id = microsoftUser.Email,
                        LastName = microsoftUser.Surname,
                        PictureURL = string.Empty,
                        UserName = microsoftUser.DisplayName
                    };
                    await ProcessUser(userProfile);
                }
                else
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorServerUnavailable, AppResources.StringError, AppResources.StringOK);
                await microsoftAuthService.OnSignOutAsync();
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
        }

        /// <summary>
        /// Uses the authenticator constructor without a client secret or access-token URL, and the
        /// web UI rather than the native one. The profile is fetched later in AuthorizationSuccess.
        /// </summary>
        private async void SignInFacebookAsync()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return;
            }

            Authenticator = new OAuth2Authenticator(
                clientId: AppSettingsManager.Settings["OAuthFacebookClientID"],
                scope: AppSettingsManager.Settings["OAuthFacebookScope"],
                authorizeUrl: new Uri(AppSettingsManager.Settings["OAuthFacebookAuthorizeURL"]),
                redirectUrl: new Uri(AppSettingsManager.Settings["OAuthFacebookRedirectURL"]),
                getUsernameAsync: null, isUsingNativeUI: false);
            Authenticator.Error += Authenticator_Error;
            Authenticator.Completed += Authenticator_Completed<FacebookUserInfo>;
            OAuthLoginPresenter presenter = new OAuthLoginPresenter();
            presenter.Login(Authenticator);
        }

        /// <summary>
        /// When Apple returns an email, the profile is cached locally under Apple's user id and
        /// then processed. When only the user id comes back, the profile cached earlier under that
        /// id is used. If neither yields a profile, the method ends without any message.
        /// </summary>
        private async void SignInAppleAsync()
        {
            var userInfo = await _appleSignInService.SignInAsync();
            if (userInfo != null && !string.IsNullOrWhiteSpace(userInfo.Email))
            {
                var userProfile = new UserProfile
                {
                    EmailId = userInfo.Email,
                    FirstName = userInfo.FirstName,
                    Id = userInfo.Email,
                    LastName = userInfo.LastName,
                    UserName = $"{userInfo.FirstName} {userInfo.LastName}"
                };
                await StorageClient.SaveLocalGenericAsync(userInfo.UserId, userProfile);
                await ProcessUser(userProfile);
            }
            else if (userInfo != null && !string.IsNullOrWhiteSpace(userInfo.UserId))
            {
                var userLogin = await StorageClient.GetLocalGenericAsync<UserProfile>(userInfo.UserId);
                if (userLogin != null)
                {
                    await ProcessUser(userLogin);
                }
            }
        }

        /// <summary>
        /// Unlike the Google and Facebook flows, this authenticator is given a client secret from
        /// settings. A missing scope setting is replaced by an empty string before the
        /// authenticator is built.
        /// </summary>
        private async void SignInYahooAsync()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                return;
            }

            Authenticator = new OAuth2Authenticator(
                clientId: AppSettingsManager.Settings["OAuthYahooClientID"],
                clientSecret: AppSettingsManager.Settings["OAuthYahooClientSecret"],
                scope: AppSettingsManager.Settings["OAuthYahooScope"] ?? string.Empty,
                authorizeUrl: new Uri(AppSettingsManager.Settings["OAuthYahooAuthorizeURL"]),
                redirectUrl: new Uri(AppSettingsManager.Settings["OAuthYahooRedirectURL"]),
                accessTokenUrl: new Uri(AppSettingsManager.Settings["OAuthYahooAccessTokenURL"]),
                getUsernameAsync: null, isUsingNativeUI: false);

            Authenticator.Error += Authenticator_Error;
            Authenticator.Completed += Authenticator_Completed<YahooUserInfo>;
            OAuthLoginPresenter presenter = new OAuthLoginPresenter();
            presenter.Login(Authenticator);
        }

        /// <summary>
        /// The alert is dispatched to the main thread, and any Xamarin.Auth error is titled with
        /// the offline string.
        /// </summary>
        private void Authenticator_Error(object sender, AuthenticatorErrorEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                await UserDialogs.Instance.AlertAsync(e.Message, AppResources.StringOffline, AppResources.StringOK);
            });
        }

        /// <summary>
        /// Generic so that each provider has its own handler; typeof(T).Name selects the matching
        /// branch in AuthorizationSuccess. Both handlers are detached from the static Authenticator
        /// before the result is checked. A cancelled or failed sign-in ends silently.
        /// </summary>
        private void Authenticator_Completed<T>(object sender, AuthenticatorCompletedEventArgs e)
        {
            if (Authenticator != null)
            {
                Authenticator.Completed -= Authenticator_Completed<T>;
                Authenticator.Error -= Authenticator_Error;
            }

            if (e.IsAuthenticated)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await AuthorizationSuccess(e.Account, typeof(T).Name);
                });
            }
        }

        /// <summary>
        /// Fetches the provider's profile using the account: Facebook and Yahoo through
        /// ServiceClient.GetAsync with the access token, Google through an OAuth2Request signed by
        /// the account. An unknown type, a missing profile or a profile with no Id shows a
        /// server-unavailable alert. Exceptions are shown with the offline title.
        /// </summary>
        private async Task AuthorizationSuccess(Account account, string type)
        {
            try
            {
                UserProfile userLogin = null;
                switch (type)
                {
                    case "FacebookUserInfo":
                        {
                            var userInfo = await ServiceClient.GetAsync<FacebookUserInfo>(AppSettingsManager.Settings["OAuthFacebookUserInfoURL"], account.Properties["access_token"], "application/json");
                            if (userInfo != null)
                            {
                                // The Facebook mapping carries no first or last name, so a sign-up
                                // handoff from this provider passes no names.
                                userLogin = new UserProfile
                                {
                                    EmailId = userInfo.Email,
                                    Id = userInfo.Email,
                                    PictureURL = userInfo.Picture?.Data?.URL ?? string.Empty,
                                    UserName = userInfo.Name ?? string.Empty
                                };
                            }
                        }
                        break;
                    case "YahooUserInfo":
                        {
                            var userInfo = await ServiceClient.GetAsync<YahooUserInfo>(AppSettingsManager.Settings["OAuthYahooUserInfoURL"], account.Properties["access_token"], "application/json");
                            if (userInfo != null)
                            {
                                userLogin = new UserProfile
                                {
                                    EmailId = userInfo.EmailId,
                                    FirstName = userInfo.FirstName,
                                    Id = userInfo.EmailId,
                                    LastName = userInfo.LastName,
                                    PictureURL = userInfo.PictureUrl,
                                    UserName = userInfo.Name
                                };
                            }
                        }
                        break;
                    case "GoogleUserInfo":
                        {
                            var request = new OAuth2Request(
                                method: "GET",
                                url: new Uri(AppSettingsManager.Settings["OAuthGmailUserInfoURL"]),
                                parameters: null,
                                account: account);

                            // The response is disposed after its text has been read and
                            // deserialized.
                            using (var response = await request.GetResponseAsync())
                            {
                                if (response != null)
                                {
                                    var userInfo = JsonConvert.DeserializeObject<GoogleUserInfo>(response.GetResponseText());
                                    userLogin = new UserProfile
                                    {
                                        EmailId = userInfo.Email,
                                        FirstName = userInfo.GivenName,
                                        Id = userInfo.Email,
                                        LastName = userInfo.FamilyName,
                                        PictureURL = userInfo.Picture ?? string.Empty,
                                        UserName = userInfo.Name ?? string.Empty
                                    };
                                }
                            }
                        }
                        break;
                }
                if (userLogin != null && !string.IsNullOrWhiteSpace(userLogin.Id))
                {
                    await ProcessUser(userLogin);
                }
                else
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorServerUnavailable, AppResources.StringError, AppResources.StringOK);
            }
            catch (Exception exception)
            {
                await UserDialogs.Instance.AlertAsync(exception.Message, AppResources.StringOffline, AppResources.StringOK);
            }
        }

        /// <summary>
        /// The profile Id, always the email in the mappings here, becomes EmailId, and the names
        /// are kept for a possible sign-up handoff. _loggedInWith is left unchanged, and
        /// ProcessLogin sends EmailId as the login id only in Email mode. A null profile or blank
        /// Id does nothing.
        /// </summary>
        private async Task ProcessUser(UserProfile userProfile)
        {
            if (userProfile != null && !string.IsNullOrWhiteSpace(userProfile.Id))
            {
                EmailId = userProfile.Id;
                _firstName = userProfile.FirstName;
                _lastName = userProfile.LastName;
                await ProcessLogin(false);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Maps the selected country through CountryHelper. An empty selection falls back to a
        /// fixed code.
        /// </summary>
        private void OnSelectCountry()
        {
            if (!string.IsNullOrWhiteSpace(SelectedCountry))
            {
                _selectedCountryCode = CountryHelper.GetCountryCode(SelectedCountry);
            }
            else
                _selectedCountryCode = "+91";
        }

        /// <summary>
        /// Enables login only when the active mode's switch is on and its field has text. It runs
        /// from the EmailId, MobileNumber and POSId setters, and each run also clears Error.
        /// </summary>
        private void CheckDetailsFilled()
        {
            Error = string.Empty;
            switch (_loggedInWith)
            {
                case LoginTypes.Email:
                    IsEnabled = UseEmailId && !string.IsNullOrWhiteSpace(EmailId);
                    break;
                case LoginTypes.Mobile:
                    IsEnabled = UseMobileNumber && !string.IsNullOrWhiteSpace(MobileNumber);
                    break;
                case LoginTypes.Pos:
                    IsEnabled = POSLoginEnabled && !string.IsNullOrWhiteSpace(POSId);
                    break;
            }
        }
        #endregion

        #region Properties
        public bool IsEnabled { get => _isEnabled; set => SetProperty(ref _isEnabled, value); }
        public bool ShowOTP { get => _showOTP; set => SetProperty(ref _showOTP, value); }
        public bool ShowPin { get => _showPin; set => SetProperty(ref _showPin, value); }
        public bool POSLoginEnabled { get => _posLoginEnabled; set => SetProperty(ref _posLoginEnabled, value); }
        /// <summary>
        /// Every assignment is written to Preferences, even when SetProperty reports no change.
        /// </summary>
        public bool TestMode
        {
            get => _testMode;
            set
            {
                SetProperty(ref _testMode, value);
                Preferences.Set("TestMode", value);
            }
        }
        public bool ShowTestMode { get => _showTestMode; set => SetProperty(ref _showTestMode, value); }
        public string TandCs { get => _tandcs; set => SetProperty(ref _tandcs, value); }
        public string LogoUrl { get => _logoUrl; set => SetProperty(ref _logoUrl, value); }
        public string OTP1
        {
            get => _otp1;
            set => SetProperty(ref _otp1, value);
        }
        public string OTP2
        {
            get => _otp2;
            set => SetProperty(ref _otp2, value);
        }
        public string OTP3
        {
            get => _otp3;
            set => SetProperty(ref _otp3, value);
        }
        public string OTP4
        {
            get => _otp4;
            set => SetProperty(ref _otp4, value);
        }
        public string OTP5
        {
            get => _otp5;
            set => SetProperty(ref _otp5, value);
        }
        public string OTP6
        {
            get => _otp6;
            set => SetProperty(ref _otp6, value);
        }
        public string EmailId
        {
            get => _emailId;
            // The value is trimmed before storing, so a whitespace-only entry becomes empty and
            // keeps IsEnabled false. CheckDetailsFilled runs only when the trimmed value differs.
            set => SetProperty(ref _emailId, value?.Trim(), CheckDetailsFilled);
        }
        public string POSId
        {
            get => _posId;
            // Not trimmed, unlike EmailId and MobileNumber, so the POS id is stored and sent
            // exactly as typed.
            set => SetProperty(ref _posId, value, CheckDetailsFilled);
        }

        public string Pin1
        {
            get => _pin1;
            set => SetProperty(ref _pin1, value);
        }
        public string Pin2
        {
            get => _pin2;
            set => SetProperty(ref _pin2, value);
        }
        public string Pin3
        {
            get => _pin3;
            set => SetProperty(ref _pin3, value);
        }
        public string Pin4
        {
            get => _pin4;
            set => SetProperty(ref _pin4, value);
        }

        public string Error
        {
            get => _error;
            set => SetProperty(ref _error, value);
        }

        public bool ShowBusinessLogo { get => _showBusinessLogo; set => SetProperty(ref _showBusinessLogo, value); }
        public string BusinessImageUrl { get => _businessImageUrl; set => SetProperty(ref _businessImageUrl, value); }
        public bool UseMobileNumber { get => _useMobileNumber; set => SetProperty(ref _useMobileNumber, value); }
        public bool UseEmailId { get => _useEmailId; set => SetProperty(ref _useEmailId, value); }
        /// <summary>
        /// Trimmed like EmailId; the change callback recomputes IsEnabled only when the trimmed
        /// value actually changes.
        /// </summary>
        public string MobileNumber { get => _mobileNumber; set => SetProperty(ref _mobileNumber, value?.Trim(), CheckDetailsFilled); }
        public ObservableCollection<string> Countries { get => _countries; set => SetProperty(ref _countries, value); }
        /// <summary>
        /// OnSelectCountry runs only when the value changes, which is why SetLogin also calls it
        /// directly.
        /// </summary>
        public string SelectedCountry { get => _selectedCountry; set => SetProperty(ref _selectedCountry, value, OnSelectCountry); }
        public bool CanEnableTestMode { get => _canEnableTestMode; set => SetProperty(ref _canEnableTestMode, value); }
        #endregion
    }
}
