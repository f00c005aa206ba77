/*
 * Backs a settings page by loading stored device preferences and the signed-in user's and
 * business's configuration into bindable properties when constructed. Each toggle or ID setter
 * writes its value back to Xamarin.Essentials Preferences. The terminal and sidecar setters also
 * keep a stored "POSData" record in step through SetFixedPOS. The three commands share the
 * CanNavigate flag, which EditDP and ShareReferralCode clear while they run so no second command
 * can start. EditDP captures or picks a photo and uploads it as base64, and Logout tears down
 * session state and returns to the login page.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Models;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// View model for the settings screen; derives from ViewModelBase, which supplies
    /// NavigationService, ServiceClient, StorageClient and the CanNavigate flag used here.
    /// </summary>
    public class SettingsPageViewModel : ViewModelBase
    {
        private bool _localAuthEnabled;
        private bool _notificationsEnabled;
        private bool _fixedPOSTerminal;
        private bool _sidecarEnabled;
        private bool _sidecarPayEnabled;
        private bool _handheldScanner;
        private bool _terminalSoftwareUpdate;
        private bool _loadProductsBeforeSearch;
        private bool _cashDrawerInstalled;
        private readonly IPageDialogService _pageDialogService;
        private string _emailId;
        private string _userName;
        private string _jobTitle;
        private string _language;
        private string _appVersion;
        private string _appServiceUrl;
        private string _terminalId;
        private string _sidecarId;

        public DelegateCommand CommandEditDP { get; set; }

        public DelegateCommand CommandRenewSubcriptions { get; set; }

        public DelegateCommand CommandShareReferralCode { get; set; }

        public SettingsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IPageDialogService pageDialogService) : base(navigationService, serviceClient, storageClient)
        {
            _pageDialogService = pageDialogService;
            // ObservesCanExecute re-evaluates each command whenever CanNavigate changes, so
            // clearing it disables all three commands together.
            CommandEditDP = new DelegateCommand(EditDP).ObservesCanExecute(() => CanNavigate);
            CommandRenewSubcriptions = new DelegateCommand(GoToSubscriptionsPage).ObservesCanExecute(() => CanNavigate);
            CommandShareReferralCode = new DelegateCommand(ShareReferralCode).ObservesCanExecute(() => CanNavigate);

            Title = AppResources.StringSettings;

            AppServiceUrl = LocalSettings.ServiceUrl;
            AppVersion = AppInfo.VersionString;

            // Every setter below writes to Preferences, so these assignments also write each value
            // (or its default) back to storage. Setters with a SetFixedPOS callback can run it
            // here when the loaded value differs from the field's initial value, for example
            // TerminalId going from null to an empty string.
            LocalAuthEnabled = Preferences.Get("LocalAuthenticationEnabled", false);
            NotificationsEnabled = Preferences.Get("NotificationsEnabled", true);
            // FixedPOSTerminal is loaded before SidecarId and TerminalId, so any SetFixedPOS run
            // those two trigger already sees the stored fixed-POS flag.
            FixedPOSTerminal = Preferences.Get("FixedPOSTerminal", false);
            SidecarEnabled = Preferences.Get("SidecarEnabled", false);
            SidecarPayEnabled = Preferences.Get("SidecarPayEnabled", false);
            SidecarId = Preferences.Get("SidecarId", string.Empty);
            TerminalId = Preferences.Get("TerminalId", string.Empty);
            HandheldScanner = Preferences.Get("HandheldScanner", false);
            TerminalSoftwareUpdate = Preferences.Get("TerminalSoftwareUpdate", false);
            LoadProductsBeforeSearch = Preferences.Get("LoadProductsBeforeSearch", true);
            CashDrawerInstalled = Preferences.Get("CashDrawerInstalled", false);
            // The "Language" preference holds a resource key, not display text; it is looked up in
            // AppResources to get the localized name, and GetString returns null if the key is
            // unknown.
            Language = AppResources.ResourceManager.GetString(Preferences.Get("Language", "English"));

            // Maps the branch country code to an IETF culture tag and takes that culture's
            // currency symbol.
            CurrencySymbol = CultureInfo.GetCultureInfoByIetfLanguageTag(CountryHelper.GetCulture(App.Branch.CountryCode)).NumberFormat.CurrencySymbol;

            if (LocalSettings.User != null)
            {
                EmailId = LocalSettings.User.EmailId;
                JobTitle = LocalSettings.User.JobTitle;
                UserName = LocalSettings.User.UserName;

                // Fallback avatar chosen by business category; any category other than Restaurant,
                // Salon or Grocery gets "Logo.png".
                var defaultImg = App.BusinessEntityConfiguration.Category == BusinessCategories.Restaurant ? "Food.png" : App.BusinessEntityConfiguration.Category == BusinessCategories.Salon ? "Salon.png" : App.BusinessEntityConfiguration.Category == BusinessCategories.Grocery ? "Grocery.png" : "Logo.png";

                // A PictureURL starting with "http" in any letter case is loaded as a remote Uri;
                // any other non-blank value is treated as a local file path; a blank value uses
                // the category default.
                ProfileImage = !string.IsNullOrWhiteSpace(LocalSettings.User.PictureURL) ? LocalSettings.User.PictureURL.StartsWith("http", StringComparison.InvariantCultureIgnoreCase) ? ImageSource.FromUri(new Uri(LocalSettings.User.PictureURL)) : ImageSource.FromFile(LocalSettings.User.PictureURL) : ImageSource.FromFile(defaultImg);
            }

            // Subscriptions, and so the renew option, apply only to businesses whose configured
            // currency is exactly "INR".
            IsSubscriptionApplicable = App.BusinessEntityConfiguration.Currency == "INR";

            ReferralCode = App.BusinessEntityConfiguration.ReferralCode;

            // A SubscriptionEndDate left at its default value means there is no subscription, so
            // the trial end date is reported instead. Each date is compared with UtcNow and shown
            // in local short-date form. For example, a trial ending yesterday gets
            // TrialEndedMessage, and a subscription ending next month gets
            // SubscriptionEndsMessage.
            SubcriptionOrTrialEndsOn = App.BusinessEntityConfiguration.SubscriptionEndDate == default ? App.BusinessEntityConfiguration.TrialEndDate < DateTime.UtcNow ? string.Format(AppMessages.TrialEndedMessage, App.BusinessEntityConfiguration.TrialEndDate.ToLocalTime().ToShortDateString()) : string.Format(AppMessages.TrialEndsMessage, App.BusinessEntityConfiguration.TrialEndDate.ToLocalTime().ToShortDateString()) : App.BusinessEntityConfiguration.SubscriptionEndDate < DateTime.UtcNow ? string.Format(AppMessages.SubscriptionEndedMessage, App.BusinessEntityConfiguration.SubscriptionEndDate.ToLocalTime().ToShortDateString()) : string.Format(AppMessages.SubscriptionEndsMessage, App.BusinessEntityConfiguration.SubscriptionEndDate.ToLocalTime().ToShortDateString());

            // Renew appears when seven or fewer days remain, including already-expired dates. An
            // end date 5 days away gives 5 <= 7, so it shows; one 10 days away does not.
            ShowRenew = (App.BusinessEntityConfiguration.SubscriptionEndDate - DateTime.UtcNow).TotalDays <= 7d && IsSubscriptionApplicable;

            // Garage businesses get spares and consumables wording instead of the generic product
            // and material labels.
            if (App.BusinessEntityConfiguration.Category == BusinessCategories.Garage)
            {
                ProductSetupDescription = AppResources.StringSparesSetup;
                MaterialSetupDescription = AppResources.StringConsumablesSetup;
            }
            else
            {
                ProductSetupDescription = AppResources.StringProductSetup;
                MaterialSetupDescription = AppResources.StringMaterialSetup;
            }
        }

        /// <summary>
        /// Phones navigate relative to the current stack, while other idioms route through
        /// MainNavPage.
        /// </summary>
        private async void GoToSubscriptionsPage()
        {
            await NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "SubscriptionsPage" : "MainNavPage/SubscriptionsPage");
        }

        /// <summary>
        /// Sets the service setup label on first navigation, using the labour wording for garages,
        /// then defers to the base initialization.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            ServiceSetupDescription = App.BusinessEntityConfiguration.Category == BusinessCategories.Garage ? AppResources.StringServiceLabourSetup : AppResources.StringServiceSetup;

            base.Initialize(parameters);
        }

        /// <summary>
        /// Re-reads the language preference each time the page is shown, so a language stored after
        /// construction is picked up.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Language = AppResources.ResourceManager.GetString(Preferences.Get("Language", "English"));

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Lets the user take or pick a profile photo, uploads it as base64, and swaps ProfileImage
        /// to the returned remote URL.
        /// </summary>
        private async void EditDP()
        {
            try
            {
                // Disables the commands for the whole flow; the finally block re-enables them on
                // every path, including cancel and failure.
                CanNavigate = false;

                var base64 = string.Empty;

                // On a simulator the whole picker and upload step is skipped.
                if (!LocalSettings.IsSimulator)
                {
                    // The result is compared against the literal button texts below; Cancel or
                    // dismissing the sheet matches neither, leaving base64 empty so nothing is
                    // uploaded.
                    var pickResult = await _pageDialogService.DisplayActionSheetAsync(AppResources.StringUpdateProfilePicture, "Cancel", null, "Select Picture", "Take Photo");

                    if (pickResult == "Take Photo")
                    {
                        var statusCameraPermission = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                        var statusStoragePermission = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();

                        // If either permission is missing, both are requested, and the photo is
                        // taken only when both end up granted.
                        if (statusCameraPermission != PermissionStatus.Granted || statusStoragePermission != PermissionStatus.Granted)
                        {
                            statusCameraPermission = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                            statusStoragePermission = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                        }

                        if (statusCameraPermission == PermissionStatus.Granted && statusStoragePermission == PermissionStatus.Granted)
                        {
                            // Front camera, small size and quality 25 keep the uploaded payload
                            // small; the media file is disposed after its stream is converted.
                            using (var mediaFile = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions { Directory = "infopoint", Name = "dp.jpg", AllowCropping = true, SaveToAlbum = false, DefaultCamera = CameraDevice.Front, SaveMetaData = false, CompressionQuality = 25, PhotoSize = PhotoSize.Small }))
                            {
                                if (!string.IsNullOrWhiteSpace(mediaFile?.Path))
                                {
                                    // A null conversion result becomes an empty string, which the
                                    // upload check below treats as no photo.
                                    base64 = Utils.ConvertToBase64(mediaFile.GetStream()) ?? string.Empty;
                                }
                            }
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(AppMessages.ErrorCameraUnavailable, AppResources.StringPermissionDenied, AppResources.StringOK);
                        }
                    }
                    else if (pickResult == "Select Picture")
                    {
                        // Picked photos are requested at full size and rotated, so they can be
                        // much larger than camera captures.
                        var mediaFile = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions { ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen, PhotoSize = PhotoSize.Full, RotateImage = true, SaveMetaData = false });

                        if (mediaFile != null)
                        {
                            base64 = Utils.ConvertToBase64(mediaFile.GetStream());
                        }
                    }

                    // Only a non-blank image is posted; the loading indicator spans the service
                    // call and is also hidden in the catch block if the call throws.
                    if (!string.IsNullOrWhiteSpace(base64))
                    {
                        UserDialogs.Instance.ShowLoading();

                        var response = await ServiceClient.PostAsync<UserProfileRequest, UserProfileResponse>(MethodOperations.Account, "Post", "{0}/Account/SaveUser", new UserProfileRequest { BusinessId = App.BusinessEntityConfiguration.Id, ProfileImage = base64, UserId = LocalSettings.User.Id }, LocalSettings.DeviceInfo.Token);

                        UserDialogs.Instance.HideLoading();

                        // A null response skips the success alert and leaves the current image in
                        // place.
                        if (response != null)
                        {
                            await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);

                            var picutreUrl = response.Users.FirstOrDefault(c => c.Id == LocalSettings.User.Id).PictureURL;

                            // Only a returned http(s) URL replaces the displayed image; any other
                            // value keeps the current one.
                            if (!string.IsNullOrWhiteSpace(picutreUrl) && picutreUrl.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                            {
                                ProfileImage = ImageSource.FromUri(new Uri(response.Users.FirstOrDefault(c => c.Id == LocalSettings.User.Id).PictureURL));
                            }
                        }
                    }

                    base64 = null;
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                // With internet access, the exception is reported to App Center Crashes and its
                // message shown; otherwise an offline message is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Runs only after the user confirms. SaveLogoutActivity is awaited before the stored
        /// credentials and LocalSettings.DeviceInfo are cleared.
        /// </summary>
        public async void Logout()
        {
            if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmLogout, AppResources.StringLogout, AppResources.StringOK, AppResources.StringCancel))
            {
                await SaveLogoutActivity();

                // Removes the securely stored device information and the locally stored "Login"
                // record, then disconnects the action hub and messaging.
                Utils.DeleteSecure<DeviceInformation>();
                await StorageClient.DeleteLocalGenericAsync("Login");

                await Utils.DisconnectFromActionHub();
                await Utils.DisconnectFromMessaging();

                LocalSettings.DeviceInfo = null;
                LocalSettings.User = null;
                LocalSettings.Messages?.Clear();

                // Resets these static flags so the customers and campaigns pages initialize again
                // for the next user.
                CustomersPageViewModel.Initialized = false;
                CampaignsPageViewModel.Initialized = false;

                // The leading slash makes this an absolute Prism navigation, which replaces the
                // navigation stack with the login page.
                await NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
            }
        }

        /// <summary>
        /// Saves a POSData record while the fixed-POS flag is on and at least one of TerminalId or
        /// SidecarId is non-blank; otherwise the record is deleted. For example, FixedPOSTerminal
        /// true with TerminalId "" and SidecarId "" deletes it. It is async void, so the setters
        /// that trigger it cannot await it or see its exceptions.
        /// </summary>
        private async void SetFixedPOS()
        {
            if (FixedPOSTerminal && (!string.IsNullOrWhiteSpace(TerminalId) || !string.IsNullOrWhiteSpace(SidecarId)))
            {
                await StorageClient.SaveLocalGenericAsync("POSData", new POSData { BranchId = App.Branch.BranchId, BusinessId = App.BusinessEntityConfiguration.Id, CompanyName = App.BusinessEntityConfiguration.CompanyName, CountryCode = App.Branch.CountryCode, SidecarId = SidecarId, SidecarPay = SidecarPayEnabled, TerminalId = TerminalId });
            }
            else
            {
                await StorageClient.DeleteLocalGenericAsync("POSData");
            }
        }

        /// <summary>
        /// Shares the referral code as plain text; a null code shares an empty string, and any
        /// failure shows an alert that includes the exception message.
        /// </summary>
        private async void ShareReferralCode()
        {
            try
            {
                CanNavigate = false;

                var resultMessageString = new StringBuilder();

                resultMessageString.Append(ReferralCode ?? "");

                await Share.RequestAsync(new ShareTextRequest { Title = AppResources.StringShareItem, Subject = AppResources.StringReferralCode, Text = resultMessageString.ToString() });
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync($"Unable to share the details. Please try again. {ex.Message}", AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        public string EmailId
        {
            get => _emailId;
            set => SetProperty(ref _emailId, value);
        }

        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        public string JobTitle
        {
            get => _jobTitle;
            set => SetProperty(ref _jobTitle, value);
        }

        public string Language
        {
            get => _language;
            set => SetProperty(ref _language, value);
        }

        public string AppVersion
        {
            get => _appVersion;
            set => SetProperty(ref _appVersion, value);
        }

        public string AppServiceUrl
        {
            get => _appServiceUrl;
            set => SetProperty(ref _appServiceUrl, value);
        }

        /// <summary>
        /// Writes the preference on every assignment, but SetProperty runs SetFixedPOS only when
        /// the value actually changes.
        /// </summary>
        public string SidecarId
        {
            get => _sidecarId;
            set
            {
                Preferences.Set("SidecarId", value);

                SetProperty(ref _sidecarId, value, SetFixedPOS);
            }
        }

        /// <summary>
        /// Same pattern as SidecarId: the preference is written first, and the POS record is
        /// refreshed only on an actual change.
        /// </summary>
        public string TerminalId
        {
            get => _terminalId;
            set
            {
                Preferences.Set("TerminalId", value);

                SetProperty(ref _terminalId, value, SetFixedPOS);
            }
        }

        /// <summary>
        /// Here the field is updated before the preference is written, and no POS callback runs.
        /// </summary>
        public bool LocalAuthEnabled
        {
            get => _localAuthEnabled;
            set
            {
                SetProperty(ref _localAuthEnabled, value);

                Preferences.Set("LocalAuthenticationEnabled", value);
            }
        }

        public bool NotificationsEnabled
        {
            get => _notificationsEnabled;
            set
            {
                SetProperty(ref _notificationsEnabled, value);

                Preferences.Set("NotificationsEnabled", value);
            }
        }

        /// <summary>
        /// The SidecarEnabled flag is not read by SetFixedPOS, but a change still re-saves or
        /// deletes the POS record.
        /// </summary>
        public bool SidecarEnabled
        {
            get => _sidecarEnabled;
            set
            {
                Preferences.Set("SidecarEnabled", value);

                SetProperty(ref _sidecarEnabled, value, SetFixedPOS);
            }
        }

        /// <summary>
        /// The SidecarPayEnabled value is copied into POSData.SidecarPay, so a change re-saves the
        /// record with the new value.
        /// </summary>
        public bool SidecarPayEnabled
        {
            get => _sidecarPayEnabled;
            set
            {
                Preferences.Set("SidecarPayEnabled", value);

                SetProperty(ref _sidecarPayEnabled, value, SetFixedPOS);
            }
        }

        /// <summary>
        /// This and the remaining toggles only persist their value; none of them affects the POS
        /// record.
        /// </summary>
        public bool HandheldScanner
        {
            get => _handheldScanner;
            set
            {
                Preferences.Set("HandheldScanner", value);

                SetProperty(ref _handheldScanner, value);
            }
        }

        /// <summary>
        /// Turning this off deletes the stored POSData on the resulting SetFixedPOS call; turning
        /// it on saves the record only if a terminal or sidecar ID is set.
        /// </summary>
        public bool FixedPOSTerminal
        {
            get => _fixedPOSTerminal;
            set
            {
                Preferences.Set("FixedPOSTerminal", value);

                SetProperty(ref _fixedPOSTerminal, value, SetFixedPOS);
            }
        }

        public bool TerminalSoftwareUpdate
        {
            get => _terminalSoftwareUpdate;
            set
            {
                Preferences.Set("TerminalSoftwareUpdate", value);

                SetProperty(ref _terminalSoftwareUpdate, value);
            }
        }

        public bool LoadProductsBeforeSearch
        {
            get => _loadProductsBeforeSearch;
            set
            {
                Preferences.Set("LoadProductsBeforeSearch", value);

                SetProperty(ref _loadProductsBeforeSearch, value);
            }
        }

        public bool CashDrawerInstalled
        {
            get => _cashDrawerInstalled;
            set
            {
                Preferences.Set("CashDrawerInstalled", value);

                SetProperty(ref _cashDrawerInstalled, value);
            }
        }

        /// <summary>
        /// Set in the constructor from the user's picture or a category default, and replaced after
        /// a successful upload in EditDP.
        /// </summary>
        private ImageSource _profileImage;

        public ImageSource ProfileImage
        {
            get => _profileImage;
            set => SetProperty(ref _profileImage, value);
        }

        /// <summary>
        /// Localized end-of-trial or end-of-subscription text built once in the constructor.
        /// </summary>
        private string _subcriptionOrTrialEndsOn;

        public string SubcriptionOrTrialEndsOn
        {
            get => _subcriptionOrTrialEndsOn;
            set => SetProperty(ref _subcriptionOrTrialEndsOn, value);
        }

        /// <summary>
        /// True when the subscription ends within seven days and the currency is INR; computed only
        /// in the constructor.
        /// </summary>
        private bool _showRenew;

        public bool ShowRenew
        {
            get => _showRenew;
            set => SetProperty(ref _showRenew, value);
        }

        /// <summary>
        /// A plain auto-property with no change notification; it is assigned once in the
        /// constructor.
        /// </summary>
        public bool IsSubscriptionApplicable { get; set; }

        /// <summary>
        /// Currency symbol of the branch country's culture, resolved in the constructor.
        /// </summary>
        private string _currencySymbol;

        public string CurrencySymbol
        {
            get => _currencySymbol;
            set => SetProperty(ref _currencySymbol, value);
        }

        /// <summary>
        /// Category-dependent label; garages get the spares wording.
        /// </summary>
        private string _productSetupDescription;

        public string ProductSetupDescription
        {
            get => _productSetupDescription;
            set => SetProperty(ref _productSetupDescription, value);
        }

        /// <summary>
        /// Category-dependent label; garages get the consumables wording.
        /// </summary>
        private string _materialSetupDescription;

        public string MaterialSetupDescription
        {
            get => _materialSetupDescription;
            set => SetProperty(ref _materialSetupDescription, value);
        }

        /// <summary>
        /// Copied from the business configuration in the constructor and used as the text for
        /// ShareReferralCode.
        /// </summary>
        private string _referralCode;

        public string ReferralCode
        {
            get => _referralCode;
            set => SetProperty(ref _referralCode, value);
        }

        /// <summary>
        /// Set in Initialize rather than the constructor, so it stays null until the page has been
        /// navigated to.
        /// </summary>
        private string _serviceSetupDescription;

        public string ServiceSetupDescription
        {
            get => _serviceSetupDescription;
            set => SetProperty(ref _serviceSetupDescription, value);
        }
    }
}
