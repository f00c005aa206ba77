/*
 * Runs the business setup screen, both for registering a new business and for editing the one in
 * App.BusinessEntityConfiguration. Initialize fills the fields from navigation parameters or from
 * the stored entity, then applies country rules through SetCountry. After that, changes to the
 * country, the category flags, the registration id and the required text fields re-run
 * CheckDetailsFilled. That method recomputes IsDetailsFilled and may ask the ValidateRegistration
 * service to check the id. Save checks the phone and the URLs, then takes one of three paths:
 * register the business with a default branch and user (INR/AED), hand other countries on to
 * BranchSetupPage, or post edits to SaveBusiness. Save, Delete and SelectLogo turn off their
 * command flag while they run and turn it back on in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class BusinessSetupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Exact length a registration id must have when it is not regex-checked; SetCountry sets
        /// it to 9 for +1 and 15 otherwise.
        /// </summary>
        private int _regIdLength;
        private bool _isDetailsFilled;
        private bool _salon;
        private bool _grocery;
        private bool _food;
        /// <summary>
        /// When true, the length-only rule in CheckDetailsFilled is skipped and the id must match
        /// ValidationRegex instead.
        /// </summary>
        private bool _validateRegId;
        /// <summary>
        /// True once the current registration id counts as accepted, either loaded from an existing
        /// business or confirmed by the server; every change to RegistrationId resets it.
        /// </summary>
        private bool _validated;
        /// <summary>
        /// Re-entry guard for the server validation in CheckDetailsFilled, so that property setters
        /// firing during the await do not start a second request.
        /// </summary>
        private bool _validating;
        /// <summary>
        /// Sent as the GSTIN flag of the validation request; SetCountry sets it to false for +1 and
        /// +971 and to true for every other code.
        /// </summary>
        private bool _gst;
        private bool _newRegistration;
        /// <summary>
        /// Stays false until Initialize has finished, so that CountryChanged ignores the
        /// SelectedCountry assignment made during setup and SetCountry runs only once there.
        /// </summary>
        private bool _init;
        private bool _other;
        private bool _automobile;
        private bool _globalAdmin;
        private bool _isMandatory;
        private bool _isEditable;
        private bool _isIndiaSelected;
        private bool _termsAndConditionsAgreed;
        private bool _isAddressRequired;
        private bool _twoWheeler;
        private bool _fourWheeler;
        private bool _canRequestDeletion;
        private bool _activateSubscription;
        private bool _canGetReferenceCode;
        private bool _showGSTIN;
        private bool _showStateCode;
        private string _companyName;
        private string _registrationId;
        private string _logoUrl;
        private string _stringRegistration;
        private string _registrationCode;
        private string _validationRegex;
        private string _feeValue;
        private string _feeConstant;
        private string _validationError;
        /// <summary>
        /// Currency code chosen by SetCountry ("USD", "INR" or "AED"); Save uses it to choose the
        /// registration path and the country codes of the default branch.
        /// </summary>
        private string _currency;
        private string _emailId;
        private string _stringSave;
        private string _firstName;
        private string _lastName;
        private string _selectedCountry;
        private string _website;
        private string _selectedPaymentMethod;
        private string _accountantName;
        private string _accountantEmailId;
        private string _accountantMobileNumber;
        private string _stateCode;
        private string _youtubeUrl;
        private string _instaUrl;
        private string _facebookUrl;
        private string _twitterUrl;
        private string _originalAddress;
        private string _companyAddress;
        private string _contactPhone;
        private string _justDialUrl;
        private string _googleReviewUrl;
        private string _additionalPhoneNumber;
        private string _distributorCode;
        private string _referenceCode;
        private FeeTypes _selectedFeeType;
        private ImageSource _logo;
        /// <summary>
        /// Looks up message texts by key when the validation response carries a MessageId.
        /// </summary>
        private ResourceManager _resmgr;
        private BusinessCategories _selectedCategory;
        private VehicleTypes _selectedVehicleType;
        /// <summary>
        /// Login method passed in from the previous page; it decides whether the login id is built
        /// from the email or from the phone number.
        /// </summary>
        private LoginTypes _logInWith;
        private List<string> _countries;
        /// <summary>
        /// Plain auto-property with no change notification, observed by CommandSelectLogo.
        /// </summary>
        public bool CanSelectLogo { get; set; } = true;

        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }
        public DelegateCommand CommandSelectLogo { get; set; }
        public DelegateCommand CommandShowTandC { get; set; }
        public DelegateCommand CommandRequestDeletion { get; set; }
        /// <summary>
        /// Creates the commands. Save, delete, terms and deletion-request share CanNavigate, so
        /// they are disabled together while any handler has cleared it.
        /// </summary>
        public BusinessSetupPageViewModel(INavigationService navigationService, IStorageClient storageClient, IServiceClient serviceClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(Delete).ObservesCanExecute(() => CanNavigate);
            CommandSelectLogo = new DelegateCommand(SelectLogo).ObservesCanExecute(() => CanSelectLogo);
            CommandShowTandC = new DelegateCommand(LoadTermsandConditions).ObservesCanExecute(() => CanNavigate);
            CommandRequestDeletion = new DelegateCommand(RequestBusinessDeletion).ObservesCanExecute(() => CanNavigate);
            
            // The deletion request is offered to business owners and to app-wide admins; a null
            // user leaves it false unless App.Admin is set.
            CanRequestDeletion = LocalSettings.User?.Role == UserRoles.Owner || App.Admin; 
            // Picks a starting category flag. Each flag setter runs CheckDetailsFilled, and
            // SetCountry adjusts the flags again once the country is known.
            if (SelectedCountry == "India" || SelectedCountry == "UAE")
            {
                Automobile = true;
            }
            else
            {
                Food = true;
            }
        }

        /// <summary>
        /// Each step uses values set by an earlier one. The country must be resolved before
        /// SetCountry, SetCountry must run before the stored RegistrationId is restored, and _init
        /// is raised last so that CountryChanged cannot rerun SetCountry mid-setup.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            NewRegistration = parameters.GetValue<bool>("NewRegistration");
            // Owners, and anyone registering a new business, get the global-admin view.
            GlobalAdmin = NewRegistration || LocalSettings.User?.Role == UserRoles.Owner;
            Countries = new List<string> { "India", "USA", "UAE" };
            var cur = RegionInfo.CurrentRegion;
            // Assigning the name triggers CountryChanged, but it does nothing yet because _init is
            // still false; SetCountry is called explicitly below instead.
            SelectedCountry = CountryHelper.GetName(LocalSettings.CountryCode);
            _emailId = parameters.GetValue<string>("EmailId");
            _firstName = parameters.GetValue<string>("FirstName");
            _lastName = parameters.GetValue<string>("LastName");
            _logInWith = parameters.GetValue<LoginTypes>("LogInWith");
            // The phone is prefilled only when a new registration arrives from a mobile-number
            // login; otherwise it starts empty.
            ContactPhone = NewRegistration && _logInWith == LoginTypes.Mobile ? parameters.GetValue<string>("MobileNumber") : string.Empty;
            // The base name must match the AppMessages resource embedded in the assembly that
            // holds TranslateExtension, or GetString in CheckDetailsFilled finds no text.
            _resmgr = new ResourceManager("SydaRel.Infopoint.Mobile.Resx.AppMessages", typeof(TranslateExtension).GetTypeInfo().Assembly);
            // Applies the rules for LocalSettings.CountryCode. It also clears RegistrationId and
            // _validated, so the stored values must be restored after this call.
            SetCountry();
            if (!NewRegistration)
            {
                CompanyName = App.BusinessEntityConfiguration.CompanyName;
                Website = App.BusinessEntityConfiguration.Website;
                // Setting RegistrationId fires RegistrationChanged, which clears _validated; the
                // next line sets it back to true, so a stored id is treated as already accepted.
                RegistrationId = App.BusinessEntityConfiguration.RegistrationId;
                _validated = true;
                LogoUrl = App.BusinessEntityConfiguration.LogoUrl;
                if (!string.IsNullOrWhiteSpace(LogoUrl))
                {
                    // A preview is built only for URLs that start with "http"; any other non-empty
                    // LogoUrl, such as stored base64 text, leaves Logo null.
                    Logo = LogoUrl?.StartsWith("http") ?? false ? ImageSource.FromUri(new Uri(LogoUrl)) : null;
                }

                SelectedCategory = App.BusinessEntityConfiguration.Category;
                // Exactly one flag ends up true when the stored category is one of these five
                // values. Each assignment re-runs CheckDetailsFilled, which may switch ShowGSTIN
                // for Salon.
                Food = App.BusinessEntityConfiguration.Category == BusinessCategories.Food;
                Salon = App.BusinessEntityConfiguration.Category == BusinessCategories.Salon;
                Grocery = App.BusinessEntityConfiguration.Category == BusinessCategories.Grocery;
                Automobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;
                Other = App.BusinessEntityConfiguration.Category == BusinessCategories.Other;
                StringSave = AppResources.StringSave;
                AccountantEmailId = App.BusinessEntityConfiguration.AccountantEmailId;
                AccountantName = App.BusinessEntityConfiguration.AccountantName;
                AccountantMobileNumber = App.BusinessEntityConfiguration.AccountantMobileNumber;
                StateCode = App.BusinessEntityConfiguration.StateCode;
                FacebookUrl = App.BusinessEntityConfiguration.FacebookUrl;
                InstaUrl = App.BusinessEntityConfiguration.InstaUrl;
                TwitterUrl = App.BusinessEntityConfiguration.TwitterUrl;
                YoutubeUrl = App.BusinessEntityConfiguration.YoutubeUrl;
                JustDialUrl = App.BusinessEntityConfiguration.JustDialUrl;
                GoogleReviewUrl = App.BusinessEntityConfiguration.GoogleReviewUrl;
                DistributorCode = App.BusinessEntityConfiguration.DistributorCode;
            }
            else
            {
                // For a new registration the button reads "Next", and the category follows the
                // country: India or UAE start as Automobile, every other country as Food.
                StringSave = AppResources.StringNext;
                SelectedCategory = SelectedCountry == "India" || SelectedCountry == "UAE" ? BusinessCategories.Automobile : BusinessCategories.Food;
                FourWheeler = true; // Default
            }

            // From here on country changes are applied. The explicit check computes
            // IsDetailsFilled from the fully loaded state.
            _init = true;
            CheckDetailsFilled();
            base.Initialize(parameters);
        }

        /// <summary>
        /// Turns CanSelectLogo off while the picker is open. A cancelled pick returns null and
        /// leaves the logo unchanged. A picked photo is stored as base64 text in LogoUrl and
        /// previewed straight from its file path.
        /// </summary>
        private async void SelectLogo()
        {
            try
            {
                CanSelectLogo = false;
                var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                    PhotoSize = PhotoSize.Full,
                    RotateImage = true,
                    SaveMetaData = false,
                });

                if (photo != null)
                {
                    // LogoUrl now holds base64 image data, not a URL; Save sends it as is.
                    LogoUrl = Utils.ConvertToBase64(photo.GetStream());
                    Logo = ImageSource.FromFile(photo.Path);
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanSelectLogo = true;
            }

            // Runs on success, on cancel and after an error alike, because it comes after the try
            // block.
            CheckDetailsFilled();
        }

        /// <summary>
        /// Forces https on port 443 and returns an empty string for null or blank input. A
        /// host-only entry such as "shop.example" is parsed by UriBuilder and comes back as an
        /// https address for that host.
        /// </summary>
        private string FormatUrlString(string url)
        {
            var formattedUrl = string.Empty;
            if (!string.IsNullOrWhiteSpace(url))
            {
                var uriBuilder = new UriBuilder(url) { Scheme = Uri.UriSchemeHttps, Port = 443 };
                formattedUrl = uriBuilder.ToString();
            }
            return formattedUrl;
        }

        /// <summary>
        /// Accepts blank input. Otherwise it asks only that a dot exists and that the text between
        /// the first and second dot is not blank. "shop.example" passes; "shop" and "shop." fail,
        /// because Split('.') gives ["shop", ""]. On failure it shows the field-specific error
        /// message.
        /// </summary>
        private async Task<bool> ValidateUrl(string url, string errorTitle)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                if (!url.Contains(".") || string.IsNullOrWhiteSpace(url.Split('.')[1]))
                {
                    await UserDialogs.Instance.AlertAsync(string.Format(AppMessages.ErrorUrl, errorTitle));
                    return false;
                }
            }
            return true;
        }

        private async void Save()
        {
            try
            {
                // Disables the shared commands until finally, so a second tap cannot start a
                // parallel save.
                CanNavigate = false;
                // The phone is only checked when one was entered; a blank phone passes.
                if (!string.IsNullOrWhiteSpace(ContactPhone) && !await IsMobileNumberValid(ContactPhone))
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorIncorrectMobileNumber);
                    return;
                }
                // The checks short-circuit, so only the first bad URL is reported and the rest are
                // not examined.
                if (!await ValidateUrl(Website, AppResources.StringWebsite) ||
                !await ValidateUrl(FacebookUrl, AppResources.StringFacebookUrl) ||
                !await ValidateUrl(InstaUrl, AppResources.StringInstaUrl) ||
                    !await ValidateUrl(TwitterUrl, AppResources.StringTwitterUrl) ||
                   !await ValidateUrl(YoutubeUrl, AppResources.StringYoutubeUrl) ||
                   !await ValidateUrl(JustDialUrl, AppResources.StringJustDialUrl) ||
                   !await ValidateUrl(GoogleReviewUrl, AppResources.StringGoogleReviewUrl))
                    {
                        return;
                    }
                // Stops silently when the form is incomplete. Edits also need a confirmation; new
                // registrations skip it because && binds tighter than ||.
                if (!IsDetailsFilled || !NewRegistration && !await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    return;
                }
                UserDialogs.Instance.ShowLoading();
                if (NewRegistration)
                {
                    // Builds the new entity and makes it the app-wide configuration before any
                    // server call; the later paths read it from App.BusinessEntityConfiguration.
                    App.BusinessEntityConfiguration = new BusinessEntity
                    {
                        AccountantEmailId = this.AccountantEmailId,
                        AccountantMobileNumber = this.AccountantMobileNumber,
                        AccountantName = this.AccountantName,
                        AuthMode = AuthModes.AccessToken,
                        Category = this.SelectedCategory,
                        CompanyName = this.CompanyName,
                        Currency = _currency,
                        LogoUrl = this.LogoUrl,
                        Loyalty = false,
                        RegistrationId = this.RegistrationId.Trim().ToUpper(),
                        Vertical = BusinessVerticals.None,
                        Website = FormatUrlString(Website),
                        StateCode = this.StateCode,
                        FacebookUrl = FormatUrlString(FacebookUrl),
                        InstaUrl = FormatUrlString(InstaUrl),
                        TwitterUrl = FormatUrlString(TwitterUrl),
                        YoutubeUrl = FormatUrlString(YoutubeUrl),
                        JustDialUrl = FormatUrlString(JustDialUrl),
                        GoogleReviewUrl = FormatUrlString(GoogleReviewUrl),
                        DistributorCode = SelectedCountry == "India" || SelectedCountry == "UAE" ? DistributorCode : string.Empty,
                        EnterpriseId = "XUVI",
                        EnterpriseCode = "XUVI"
                    };

                    // When no app configuration is loaded yet, the trimmed, upper-cased id is
                    // posted to ValidateRegistration with GSTIN false, under its own loading
                    // indicator.
                    if (App.AppConfiguration == null)
                    {
                        UserDialogs.Instance.ShowLoading();
                        await ServiceClient.PostAsync<ValidateRegistrationRequest, ValidateRegistrationResponse>(MethodOperations.DownloadBulkData, string.Empty,
                                                                  "{0}/Business/ValidateRegistration",
                                                                  new ValidateRegistrationRequest
                                                                  {
                                                                      GSTIN = false,
                                                                      RegistrationId = this.RegistrationId.Trim().ToUpper(),
                                                                  },
                                                                  LocalSettings.DeviceInfo.Token);
                        UserDialogs.Instance.HideLoading();
                    }
                    // INR and AED businesses are registered here in one step with a default
                    // branch; any other currency goes on to BranchSetupPage.
                    if (_currency == "INR" || _currency == "AED")
                    {
                        // Gives "+91" for INR and "+971" for AED. The same code goes on the
                        // branch, the user and LocalSettings after success.
                        var countryCode = _currency == "INR" ? "+91" : "+971";
                        // Create default branch for India and UAE.
                        var defaultBranch = new BranchLocation
                        {
                            ServiceStartTime = Utils.GetStartDate().AddHours(8),
                            ServiceEndTime = Utils.GetStartDate().AddHours(1),
                            Address = CompanyAddress,
                            ContactEmailId = _emailId,
                            ContactPhoneNumber = ContactPhone,
                            AdditionalPhoneNumber = AdditionalPhoneNumber,
                            RegistrationId = RegistrationId?.Trim().ToUpper() ?? string.Empty,
                            BranchId = 1.ToString("000"),
                            BranchName = CompanyName,
                            ContactName = CompanyName,
                            ReserveProducts = false,
                            CountryCode = countryCode,
                            Country = _currency == "INR" ? "IN" : "AE",
                            VehicleType = IsIndiaSelected && Automobile ? SelectedVehicleType : VehicleTypes.None,
                        };

                        // An address is optional. When one is given it must geocode, or the save
                        // stops with an error and registers nothing.
                        if (!string.IsNullOrWhiteSpace(CompanyAddress))
                        {
                            var geocodeResult = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, CompanyAddress);
                            // The status is compared case-insensitively with "ok"; only the first
                            // result's coordinates are stored on the branch.
                            if (geocodeResult?.Status?.ToLower() == "ok")
                            {
                                defaultBranch.Latitude = geocodeResult.Results[0].Geometry.Location.Lat;
                                defaultBranch.Longitude = geocodeResult.Results[0].Geometry.Location.Lng;
                            }
                            else
                            {
                                UserDialogs.Instance.HideLoading();
                                await UserDialogs.Instance.AlertAsync(AppMessages.InvalidAddress, AppResources.StringError, AppResources.StringOK);
                                return;
                            }
                        }
                        // The login id comes from the lower-cased, trimmed email for email logins
                        // and from the trimmed contact phone otherwise.
                        var phone = _logInWith == LoginTypes.Email ? _emailId?.ToLower().Trim() : ContactPhone?.Trim();
                        // The first user is tied to the default branch ("001"), with the company
                        // name as first and user name.
                        var user = new UserProfile
                        {
                            EmailId = _emailId,
                            FirstName = CompanyName,
                            UserName = CompanyName,
                            LastName = _lastName,
                            MobileNumber = ContactPhone,
                            AdditionalPhoneNumber = AdditionalPhoneNumber,
                            Id = LoginHelper.BuildLoginId(phone),
                            LogInWith = _logInWith,
                            BranchId = defaultBranch.BranchId,
                            Active = true,
                            POSId = "100",
                            CountryCode = countryCode,
                            DeviceName = DeviceInfo.Name,
                            DevicePlatform = DeviceInfo.Platform.ToString(),
                            DeviceVersion = DeviceInfo.VersionString,
                            EnterpriseId = "XUVI",
                            EnterpriseCode = App.BusinessEntityConfiguration.EnterpriseCode
                        };

                        // The branch is added to the entity before the request, so
                        // RegisterBusiness receives the business together with its branch.
                        App.BusinessEntityConfiguration.BranchLocations.Add(defaultBranch);
                        App.Branch = defaultBranch;

                        // The device token from LocalSettings goes with the request; on success it
                        // is replaced by the token in the response.
                        var response = await ServiceClient.PostAsync<RegisterBusinessRequest, LoginResponse>(MethodOperations.DownloadBulkData, "Post",
                                                                        "{0}/Business/RegisterBusiness",
                                                                        new RegisterBusinessRequest
                                                                        {
                                                                            Business = App.BusinessEntityConfiguration,
                                                                            DeviceName = DeviceInfo.Name,
                                                                            DevicePlatform = DeviceInfo.Platform.ToString(),
                                                                            DeviceVersion = DeviceInfo.VersionString,
                                                                            Manufacturer = DeviceInfo.Manufacturer,
                                                                            Model = DeviceInfo.Model,
                                                                            Secret = AppSettingsManager.Settings["Secret"],
                                                                            User = user,
                                                                            ReferenceCode = ReferenceCode,
                                                                        },
                                                                        LocalSettings.DeviceInfo.Token);
                        // A null response only hides the loading indicator; the form stays filled
                        // and the user can try again.
                        if (response != null)
                        {
                            UserDialogs.Instance.HideLoading();
                            // A server error message is shown and nothing is stored locally.
                            if (!string.IsNullOrWhiteSpace(response.ErrorMessage))
                            {
                                await UserDialogs.Instance.AlertAsync(response.ErrorMessage, AppResources.StringError, AppResources.StringOK);
                                return;
                            }

                            // Update user profile and device info.
                            LocalSettings.User = response.User;
                            // Replaces the device credentials with the keys and token the server
                            // returned, and persists them through SaveSecureAsync.
                            LocalSettings.DeviceInfo = new DeviceInformation { PublicKey = response.PublicKey, PublicKeyType = response.PublicKeyType, Token = response.Token };
                            await Utils.SaveSecureAsync(LocalSettings.DeviceInfo);
                            App.AppConfiguration = response.AppConfiguration;
                            // The server's entity replaces the one built locally, and the active
                            // branch is looked up again by the user's BranchId.
                            App.BusinessEntityConfiguration = response.BusinessEntityConfig;
                            App.Branch = App.BusinessEntityConfiguration.GetBranch(response.User.BranchId);
                            LocalSettings.CountryCode = countryCode;
                            LocalSettings.MakeAndModels = response.MakeAndModels;
                            // Saves the whole login response under the key "Login".
                            await StorageClient.SaveLocalGenericAsync("Login", response);
                            // Each hub connection is opened only when it is not already up.
                            if (!LocalSettings.IsMessagingConnected)
                            {
                                await Utils.EstablishMessagingConnection();
                            }

                            if (!LocalSettings.IsActionHubConnected)
                            {
                                await Utils.EstablishActionHubConnection();
                            }

                            // Resets the cached branch statistics for the new business.
                            LocalSettings.Stats = new BranchStats();
                            // Phones and tablets use absolute URIs, which replace the Prism
                            // navigation stack so the setup pages cannot be reached with Back;
                            // desktop navigates relative to the current page.
                            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                            {
                                await NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                            }
                            else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                            {
                                await NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                            }
                            else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                            {
                                await NavigationService.NavigateAsync("MainNavPage/OverviewPageTablet");
                            }
                            return;
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                        }
                    }
                    else
                    {
                        // Collect Country specific data.
                        UserDialogs.Instance.HideLoading();
                        // Passes the registration details on; the entity built above stays in
                        // App.BusinessEntityConfiguration.
                        await NavigationService.NavigateAsync("BranchSetupPage", new NavigationParameters
                        {
                            { "NewRegistration", true },
                            { "EmailId", _emailId },
                            { "FirstName", _firstName },
                            { "LastName", _lastName }
                        });
                        return;
                    }
                }
                else
                {
                    UserDialogs.Instance.ShowLoading();
                    // IsIndiaSelected is true for every country SetCountry handles in its default
                    // branch, so only +1 businesses keep their stored id here.
                    if (IsIndiaSelected)
                    {
                        App.BusinessEntityConfiguration.RegistrationId = RegistrationId;
                    }
                    App.BusinessEntityConfiguration.AccountantEmailId = AccountantEmailId;
                    App.BusinessEntityConfiguration.AccountantMobileNumber = AccountantMobileNumber;
                    App.BusinessEntityConfiguration.AccountantName = AccountantName;
                    App.BusinessEntityConfiguration.CompanyName = CompanyName;
                    App.BusinessEntityConfiguration.LogoUrl = LogoUrl;
                    App.BusinessEntityConfiguration.Website = FormatUrlString(Website);
                    App.BusinessEntityConfiguration.StateCode = StateCode;
                    App.BusinessEntityConfiguration.FacebookUrl = FormatUrlString(FacebookUrl);
                    App.BusinessEntityConfiguration.InstaUrl = FormatUrlString(InstaUrl);
                    App.BusinessEntityConfiguration.TwitterUrl = FormatUrlString(TwitterUrl);
                    App.BusinessEntityConfiguration.YoutubeUrl = FormatUrlString(YoutubeUrl);
                    App.BusinessEntityConfiguration.JustDialUrl = FormatUrlString(JustDialUrl);
                    App.BusinessEntityConfiguration.GoogleReviewUrl = FormatUrlString(GoogleReviewUrl);
                    App.BusinessEntityConfiguration.DistributorCode = DistributorCode;
                    // The edited entity is posted with the current token. A non-null reply
                    // replaces the local configuration and confirms the save; a null reply is only
                    // followed by hiding the loading indicator.
                    var businessEntity = await ServiceClient.PostAsync<BusinessEntity, BusinessEntity>(MethodOperations.DownloadBulkData, "Post", "{0}/Business/SaveBusiness", App.BusinessEntityConfiguration, LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    if (businessEntity != null)
                    {
                        App.BusinessEntityConfiguration = businessEntity;
                        await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure in Save lands here. Errors are reported to App Center only while
                // the device has internet; otherwise an offline message is shown instead.
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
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
        /// Only app admins who confirm can delete. The business id is posted to DeleteBusiness; on
        /// true the business is removed from the local list and the user is sent to
        /// SelectBusinessPage. A false result shows nothing.
        /// </summary>
        private async void Delete()
        {
            try
            {
                CanNavigate = false;
                if (App.Admin && await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteBusiness, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    UserDialogs.Instance.ShowLoading();
                    var businessDeleted = await ServiceClient.PostAsync<string, bool>(MethodOperations.DownloadBulkData, "Post", "{0}/Business/DeleteBusiness", App.BusinessEntityConfiguration.Id, LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    if (businessDeleted)
                    {
                        // Removes every local entry with the same Id, duplicates included.
                        LocalSettings.BusinessEntities.RemoveAll(c => c.Id == App.BusinessEntityConfiguration.Id);
                        await NavigationService.NavigateAsync("SelectBusinessPage");
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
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
        /// Called from many setters, and again through the setters it assigns. It computes
        /// IsDetailsFilled, which gates Save. For a new registration whose id passes the local
        /// checks but is not yet confirmed, it also asks the server once and takes the company
        /// name, website and logo from the reply.
        /// </summary>
        private async void CheckDetailsFilled()
        {
            // Salon businesses hide both tax fields; for the rest the state code is shown only for
            // +91.
            if (Salon)
            {
                ShowGSTIN = false;
                ShowStateCode = false;
            }
            else
            {
                ShowGSTIN = true;
                ShowStateCode = LocalSettings.CountryCode == "+91";
            }

            // For +91, +971 or Salon a blank id is allowed. For +1 a blank id is never optional,
            // because credsFilled then needs a 9-character id.
            var registrationOptional = (LocalSettings.CountryCode == "+91" || LocalSettings.CountryCode == "+971" || Salon) && string.IsNullOrWhiteSpace(RegistrationId);
            // An id passes in one of two ways. For +1 and +971, ValidateRegId is false and only
            // the length counts: 9 characters for +1, 15 for +971. For +91, ValidateRegId is true,
            // so the id must match ValidationRegex.
            var credsFilled = registrationOptional ||
            ((!ValidateRegId && !string.IsNullOrWhiteSpace(RegistrationId) && RegistrationId.Length == RegIdLength) ||
            (!string.IsNullOrWhiteSpace(RegistrationId) && !string.IsNullOrWhiteSpace(ValidationRegex) && Regex.IsMatch(RegistrationId, ValidationRegex)));
            // Distribution code is currently not mandatory
            IsDetailsFilled = !string.IsNullOrWhiteSpace(CompanyName) &&
            (SelectedCountry == "India" || SelectedCountry == "UAE" || !string.IsNullOrWhiteSpace(AccountantMobileNumber) && !string.IsNullOrWhiteSpace(AccountantEmailId) && !string.IsNullOrWhiteSpace(AccountantName)) && (_validated || registrationOptional)
            && credsFilled
            && (TermsAndConditionsAgreed || !IsIndiaSelected)
            && (string.IsNullOrWhiteSpace(DistributorCode) || Regex.IsMatch(DistributorCode, _alphaNumericRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)));

            // The server is asked only for a new registration with a non-blank, locally valid id
            // that is not yet accepted and not already being checked.
            if (credsFilled && !_validated && !_validating && NewRegistration && !string.IsNullOrWhiteSpace(RegistrationId))
            {
                try
                {
                    // Set before the first await, so the re-entrant calls caused by the setters
                    // below skip this block.
                    _validating = true;
                    UserDialogs.Instance.ShowLoading();
                    var response = await ServiceClient.PostAsync<ValidateRegistrationRequest, ValidateRegistrationResponse>(MethodOperations.DownloadBulkData, string.Empty,
                                                                  "{0}/Business/ValidateRegistration",
                                                                  new ValidateRegistrationRequest
                                                                  {
                                                                      GSTIN = _gst,
                                                                      RegistrationId = this.RegistrationId.Trim().ToUpper(),
                                                                  },
                                                                  LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    if (response != null)
                    {
                        // _validated is set before CompanyName, so the CheckDetailsFilled that the
                        // CompanyName setter may trigger sees the server's verdict. That call can
                        // overwrite the IsDetailsFilled value assigned on the next line.
                        _validated = response.Valid;
                        IsDetailsFilled = IsDetailsFilled && response.Valid;
                        CompanyName = response.CompanyName;
                        Website = response.Website;
                        // The logo preview is rebuilt only for http URLs; a missing LogoUrl is
                        // stored as an empty string.
                        Logo = response.LogoUrl?.StartsWith("http") ?? false ? ImageSource.FromUri(new Uri(response.LogoUrl)) : null;
                        LogoUrl = response.LogoUrl ?? string.Empty;
                        _validated = response.Valid;
                        // A MessageId is turned into text through the AppMessages resources for
                        // the default thread culture; otherwise a plain Message is shown as is.
                        if (!string.IsNullOrWhiteSpace(response.MessageId))
                        {
                            await UserDialogs.Instance.AlertAsync(_resmgr.GetString(response.MessageId, CultureInfo.DefaultThreadCurrentCulture),
                                                                   AppResources.StringError, AppResources.StringOK);
                        }
                        else if (!string.IsNullOrWhiteSpace(response.Message))
                        {
                            await UserDialogs.Instance.AlertAsync(response.Message, AppResources.StringError, AppResources.StringOK);
                        }
                    }
                    else
                    {
                        // No response, or an exception, blocks Save until the id changes and
                        // validation runs again.
                        IsDetailsFilled = false;
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorServerUnavailable, AppResources.StringError, AppResources.StringOK);
                    }
                }
                catch (Exception ex)
                {
                    IsDetailsFilled = false;
                    UserDialogs.Instance.HideLoading();
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Crashes.TrackError(ex);
                        await UserDialogs.Instance.AlertAsync(ex.Message);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                    }
                }
                finally
                {
                    _validating = false;
                }
            }
        }

        /// <summary>
        /// Ignored during Initialize (_init false) and for blank names; otherwise the country name
        /// becomes a dialling code in LocalSettings and the country rules are applied again.
        /// </summary>
        private void CountryChanged()
        {
            if (!string.IsNullOrWhiteSpace(SelectedCountry) && _init)
            {
                LocalSettings.CountryCode = CountryHelper.GetCountryCode(SelectedCountry);
                SetCountry();
            }
        }

        /// <summary>
        /// Keys every country rule on LocalSettings.CountryCode: "+1" gets US rules, and any other
        /// code falls to the default branch. It always clears the registration id and _validated
        /// afterwards, so the id must be entered and checked again after any country change.
        /// </summary>
        private void SetCountry()
        {
            switch (LocalSettings.CountryCode)
            {
                case "+1":
                    _gst = false;
                    _currency = "USD";
                    // US tax ids are checked by length only (9) and are required; the field is
                    // editable only for new registrations.
                    RegIdLength = 9;
                    ValidateRegId = false;
                    ValidationRegex = string.Empty;
                    ValidationError = string.Empty;
                    StringRegistration = AppResources.StringCompanyTaxId;
                    IsMandatory = true;
                    IsEditable = NewRegistration;
                    IsIndiaSelected = false;
                    CanGetReferenceCode = false;
                    // Automobile is not offered for the US, so it becomes Food; each flag setter
                    // re-runs CheckDetailsFilled.
                    if (Automobile)
                    {
                        Automobile = false;
                        Food = true;
                    }
                    break;
                case "+91":
                case "+971":
                default:
                    // +971 gets AED, no GST flag, no regex and a "Tax Id" label. +91, and any
                    // unknown code, gets INR, the GST flag, GSTIN regex checking and the GSTIN
                    // label.
                    _gst = LocalSettings.CountryCode == "+971" ? false : true;
                    _currency = LocalSettings.CountryCode == "+971" ? "AED" : "INR";
                    RegIdLength = 15;
                    ValidateRegId = LocalSettings.CountryCode == "+971" ? false : true; // Do not validate GSTIN for UAE
                    ValidationRegex = LocalSettings.CountryCode == "+971" ? string.Empty : _gstRegex; // Do not validate GSTIN for UAE since validation logic is not available.
                    ValidationError = LocalSettings.CountryCode == "+971" ? string.Empty : AppResources.StringInvalidGSTIN;
                    StringRegistration = LocalSettings.CountryCode == "+971" ? AppResources.StringTaxId : AppResources.StringCompanyGSTIN;
                    IsMandatory = false;
                    IsEditable = true;
                    IsIndiaSelected = true;
                    // A reference code can be asked for only during a new registration in these
                    // countries.
                    CanGetReferenceCode = IsIndiaSelected && NewRegistration;
                    // Food and Grocery are switched to Automobile here; Salon and Other stay as
                    // they are.
                    if (Food || Grocery)
                    {
                        Automobile = true;
                        Food = Grocery = false;
                    }
                    break;
            }
            // The address is required only for new registrations in countries set up by the
            // default branch.
            IsAddressRequired = _newRegistration && IsIndiaSelected;
            // Clearing the id fires RegistrationChanged only when the id was not already empty;
            // the explicit reset on the next line covers both cases.
            RegistrationId = string.Empty;
            _validated = false;
            if (Salon)
            {
                ShowGSTIN = false;
                ShowStateCode = false;
            }
            else
            {
                ShowGSTIN = true;
                ShowStateCode = LocalSettings.CountryCode == "+91";
            }
        }

        /// <summary>
        /// Any edit to the id drops the accepted state first, so CheckDetailsFilled can request a
        /// new server check for the new value.
        /// </summary>
        private void RegistrationChanged()
        {
            _validated = false;
            CheckDetailsFilled();
        }

        /// <summary>
        /// Passes the dialling code, not the country name, under the "SelectedCountry" key.
        /// </summary>
        private async void LoadTermsandConditions()
        {
            await NavigationService.NavigateAsync("ShowWebsitePage", new NavigationParameters
            {
                { "SelectedCountry", LocalSettings.CountryCode },
                { "DetailType", "TandC" },
                { "ShowCloseButton", true },
            });
        }

        /// <summary>
        /// Opens the deletion confirmation page; this handler itself changes nothing.
        /// </summary>
        public async void RequestBusinessDeletion()
        {            
            await NavigationService.NavigateAsync("BusinessDeleteConfirmationPage");
        }

        #region [ Public Members ]
        /// <summary>
        /// Properties whose setters pass a callback to SetProperty run it only when the value
        /// actually changes, which is what keeps CheckDetailsFilled and the validation call from
        /// repeating on identical input.
        /// </summary>
        public int RegIdLength { get => _regIdLength; set => SetProperty(ref _regIdLength, value); }

        public bool NewRegistration { get => _newRegistration; set => SetProperty(ref _newRegistration, value); }
        public bool IsDetailsFilled { get => _isDetailsFilled; set => SetProperty(ref _isDetailsFilled, value); }

        public bool ValidateRegId { get => _validateRegId; set => SetProperty(ref _validateRegId, value); }

        /// <summary>
        /// Each category flag re-runs CheckDetailsFilled, because Salon changes which tax fields
        /// are shown and whether a blank id is allowed.
        /// </summary>
        public bool Food { get => _food; set => SetProperty(ref _food, value, CheckDetailsFilled); }

        public bool Grocery { get => _grocery; set => SetProperty(ref _grocery, value, CheckDetailsFilled); }
        public bool Automobile { get => _automobile; set => SetProperty(ref _automobile, value, CheckDetailsFilled); }

        public bool Salon { get => _salon; set => SetProperty(ref _salon, value, CheckDetailsFilled); }

        public bool Other { get => _other; set => SetProperty(ref _other, value, CheckDetailsFilled); }

        public bool GlobalAdmin { get => _globalAdmin; set => SetProperty(ref _globalAdmin, value); }

        public bool CanRequestDeletion { get => _canRequestDeletion; set => SetProperty(ref _canRequestDeletion, value); }

        public string CompanyName { get => _companyName; set => SetProperty(ref _companyName, value, CheckDetailsFilled); }

        /// <summary>
        /// Routes through RegistrationChanged, so every new id value loses the accepted state
        /// before it is checked again.
        /// </summary>
        public string RegistrationId { get => _registrationId; set => SetProperty(ref _registrationId, value, RegistrationChanged); }

        public string RegistrationCode { get => _registrationCode; set => SetProperty(ref _registrationCode, value, CheckDetailsFilled); }

        public string StringRegistration { get => _stringRegistration; set => SetProperty(ref _stringRegistration, value); }

        public string ValidationRegex { get => _validationRegex; set => SetProperty(ref _validationRegex, value); }

        public string ValidationError { get => _validationError; set => SetProperty(ref _validationError, value); }

        public string StringSave { get => _stringSave; set => SetProperty(ref _stringSave, value); }
        /// <summary>
        /// Holds either a URL from the server or base64 image data from SelectLogo; it does not
        /// re-run CheckDetailsFilled.
        /// </summary>
        public string LogoUrl { get => _logoUrl; set => SetProperty(ref _logoUrl, value); }

        /// <summary>
        /// The URL fields only store raw text; Save checks them with ValidateUrl and writes them
        /// through FormatUrlString.
        /// </summary>
        public string Website { get => _website; set => SetProperty(ref _website, value); }

        public string FeeValue { get => _feeValue; set => SetProperty(ref _feeValue, value); }

        public string FeeConstant { get => _feeConstant; set => SetProperty(ref _feeConstant, value); }

        /// <summary>
        /// Routes through CountryChanged, which updates LocalSettings.CountryCode and applies the
        /// rules for that country once Initialize has finished.
        /// </summary>
        public string SelectedCountry { get => _selectedCountry; set => SetProperty(ref _selectedCountry, value, CountryChanged); }

        public string AccountantName { get => _accountantName; set => SetProperty(ref _accountantName, value, CheckDetailsFilled); }

        public string AccountantEmailId { get => _accountantEmailId; set => SetProperty(ref _accountantEmailId, value, CheckDetailsFilled); }

        public string AccountantMobileNumber { get => _accountantMobileNumber; set => SetProperty(ref _accountantMobileNumber, value, CheckDetailsFilled); }

        public BusinessCategories SelectedCategory { get => _selectedCategory; set => SetProperty(ref _selectedCategory, value); }

        public FeeTypes SelectedFeeType { get => _selectedFeeType; set => SetProperty(ref _selectedFeeType, value); }

        public ImageSource Logo { get => _logo; set => SetProperty(ref _logo, value); }

        public List<string> Countries { get => _countries; set => SetProperty(ref _countries, value); }

        public string StateCode { get => _stateCode; set => SetProperty(ref _stateCode, value); }

        public string FacebookUrl { get => _facebookUrl; set => SetProperty(ref _facebookUrl, value); }

        public string InstaUrl { get => _instaUrl; set => SetProperty(ref _instaUrl, value); }

        public string TwitterUrl { get => _twitterUrl; set => SetProperty(ref _twitterUrl, value); }

        public string YoutubeUrl { get => _youtubeUrl; set => SetProperty(ref _youtubeUrl, value); }

        public string OriginalAddress { get => _originalAddress; set => SetProperty(ref _originalAddress, value); }

        public string CompanyAddress { get => _companyAddress; set => SetProperty(ref _companyAddress, value); }

        public bool IsMandatory { get => _isMandatory; set => SetProperty(ref _isMandatory, value); }

        public bool IsEditable { get => _isEditable; set => SetProperty(ref _isEditable, value); }

        public bool IsIndiaSelected { get => _isIndiaSelected; set => SetProperty(ref _isIndiaSelected, value); }

        /// <summary>
        /// Re-runs the check because agreeing to the terms is required whenever IsIndiaSelected is
        /// true.
        /// </summary>
        public bool TermsAndConditionsAgreed { get => _termsAndConditionsAgreed; set => SetProperty(ref _termsAndConditionsAgreed, value, CheckDetailsFilled); }

        public bool IsAddressRequired { get => _isAddressRequired; set => SetProperty(ref _isAddressRequired, value); }

        /// <summary>
        /// Changing the phone does not affect IsDetailsFilled; it is checked only when Save runs.
        /// </summary>
        public string ContactPhone { get => _contactPhone; set => SetProperty(ref _contactPhone, value); }

        public string JustDialUrl { get => _justDialUrl; set => SetProperty(ref _justDialUrl, value); }

        public string GoogleReviewUrl { get => _googleReviewUrl; set => SetProperty(ref _googleReviewUrl, value); }
        public string AdditionalPhoneNumber { get => _additionalPhoneNumber; set => SetProperty(ref _additionalPhoneNumber, value); }
        public bool TwoWheeler { get => _twoWheeler; set => SetProperty(ref _twoWheeler, value); }
        public bool FourWheeler { get => _fourWheeler; set => SetProperty(ref _fourWheeler, value); }
        /// <summary>
        /// Copied to the default branch only when IsIndiaSelected and Automobile are both true;
        /// otherwise the branch gets VehicleTypes.None.
        /// </summary>
        public VehicleTypes SelectedVehicleType { get => _selectedVehicleType; set => SetProperty(ref _selectedVehicleType, value); }

        /// <summary>
        /// Re-runs the check because a non-blank code must match the alphanumeric pattern. It is
        /// sent only for India and UAE registrations and cleared for others.
        /// </summary>
        public string DistributorCode { get => _distributorCode; set => SetProperty(ref _distributorCode, value, CheckDetailsFilled); }
        public string ReferenceCode { get => _referenceCode; set => SetProperty(ref _referenceCode, value); }
        public bool CanGetReferenceCode { get => _canGetReferenceCode; set => SetProperty(ref _canGetReferenceCode, value); }
        public bool ShowGSTIN { get => _showGSTIN; set => SetProperty(ref _showGSTIN, value); }
        public bool ShowStateCode { get => _showStateCode; set => SetProperty(ref _showStateCode, value); }
        #endregion
    }
}
