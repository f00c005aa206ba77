/*
 * Common base for Prism page view models. It holds the navigation, service and storage clients,
 * keeps the bindable title and its colours, and offers shared helpers for phone checks, login and
 * logout records, camera and storage permissions, and loading products, AMC plans and customer
 * searches. The constructor subscribes to the connectivity and server-unavailable events. Those
 * events, Initialize and OnNavigatedTo all run UpdateNavBar, which marks the title as offline or
 * restores it, and reconnects messaging when the app comes back online. SaveLoginActivity swallows
 * its errors, and GetAMCPlans and GetCustomerSearchResponse turn theirs into alerts.
 * SaveLogoutActivity and LoadProducts let exceptions reach the caller.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Acr.UserDialogs;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Plugin.Media;
using Microsoft.AppCenter.Crashes;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Input;

namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    public class ViewModelBase : BindableBase, INavigationAware, IInitialize, IDestructible
    {
        #region Regex
        protected const string _emailRegex =
            @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))"
            + @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$";

        /// <summary>
        /// Has no ^ or $ anchors, so it matches when the pattern appears anywhere in the input.
        /// </summary>
        protected const string _gstRegex = @"\d{2}[a-zA-Z]{5}\d{4}[a-zA-Z]{1}\d{1}[zZ]{1}[\da-zA-Z]{1}";
        /// <summary>
        /// Allows an optional one- or two-digit country code and a space, then ten digits grouped
        /// 3-3-4 with optional separators. For example "+91 555-123-4567", "(555) 123 4567" and
        /// "5551234567" all match.
        /// </summary>
        protected const string _phoneNumberRegex = @"^(\+\d{1,2}\s)?\(?\d{3}\)?[\s.-]?\d{3}[\s.-]?\d{4}$";
        public const string _alphaNumericRegex = @"^[A-Za-z0-9]+$";
        #endregion

        private string _titleBackgroundColor;

        public string TitleBackgroundColor
        {
            get => _titleBackgroundColor;
            set => SetProperty(ref _titleBackgroundColor, value);
        }

        private string _phoneNumberValidationRegex;
        private string _phoneNumberValidationErrorMessage;
        private string _titleTextColor;

        public string TitleTextColor
        {
            get => _titleTextColor;
            set => SetProperty(ref _titleTextColor, value);
        }
        public INavigationService NavigationService { get; private set; }

        public IServiceClient ServiceClient { get; private set; }

        public IStorageClient StorageClient { get; private set; }

        /// <summary>
        /// A new Command is built each time this property is read. It does not observe CanNavigate,
        /// so it stays enabled.
        /// </summary>
        public ICommand CommandGoBack => new Command(GoBack);
        public DelegateCommand CommandGoHome { get; private set; }
        /// <summary>
        /// Starts as true so the home command is enabled. GoBack clears it while navigation runs.
        /// </summary>
        private bool _canNavigate = true;

        private string _title;
        /// <summary>
        /// Records that the last UpdateNavBar call found the app offline, so the reconnect work
        /// runs once, on the change back to online.
        /// </summary>
        private bool _offline;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        private bool _isTaxOnProductLevel;

        public bool IsTaxOnProductLevel
        {
            get => _isTaxOnProductLevel;
            set => SetProperty(ref _isTaxOnProductLevel, value);
        }

        public string CurrencySymbol { get; protected set; }

        public bool CanNavigate
        {
            get => _canNavigate;
            set => SetProperty(ref _canNavigate, value);
        }

        private bool _hasNavigationBar;
        public bool HasNavigationBar
        {
            get => _hasNavigationBar;
            set => SetProperty(ref _hasNavigationBar, value);
        }

        public string PhoneNumberValidationRegex
        {
            get => _phoneNumberValidationRegex;
            set => SetProperty(ref _phoneNumberValidationRegex, value);
        }

        public string PhoneNumberValidationErrorMessage
        {
            get => _phoneNumberValidationErrorMessage;
            set => SetProperty(ref _phoneNumberValidationErrorMessage, value);
        }
        public ViewModelBase(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
        {
            NavigationService = navigationService;
            ServiceClient = serviceClient;
            StorageClient = storageClient;
            PhoneNumberValidationRegex = _phoneNumberRegex;

            // Unsubscribing before subscribing keeps at most one handler from this instance;
            // Destroy removes both handlers.
            StorageClient.OnServerUnAvailable -= StorageClient_OnServerUnAvailable;
            StorageClient.OnServerUnAvailable += StorageClient_OnServerUnAvailable;

            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            // Title is still null at this point, so this leaves the offline word alone when
            // offline and an empty string when online.
            UpdateNavBar();

            // Read once here. A later change to the country code does not update this flag,
            // whereas IsMobileNumberValid reads the code on every call.
            IsTaxOnProductLevel = LocalSettings.CountryCode == "+91" ||
                                  LocalSettings.CountryCode == "+971";

            CurrencySymbol = System.Globalization.CultureInfo.CurrentUICulture.NumberFormat.CurrencySymbol;

            // Only UWP shows the navigation bar driven by the view model.
            HasNavigationBar = Device.RuntimePlatform == Device.UWP;

            // ObservesCanExecute checks again whenever CanNavigate raises a change, so Home is
            // disabled while GoBack runs.
            CommandGoHome = new DelegateCommand(GoToOverviewPage)
                .ObservesCanExecute(() => CanNavigate);

            PhoneNumberValidationErrorMessage = Resx.AppResources.StringPhoneNumberNotValid;
        }
        /// <summary>
        /// Popups are cleared first. The absolute path, starting with "/", then resets the
        /// navigation stack to the overview page, after which any loading dialog is hidden.
        /// </summary>
        private async void GoToOverviewPage()
        {
            await NavigationService.ClearPopupStackAsync(null, true);

            await NavigationService.NavigateAsync("/MainNavPage/OverviewPageTablet");

            UserDialogs.Instance.HideLoading();
        }
        /// <summary>
        /// Leaves every client null and subscribes to no events. Destroy accepts the null
        /// StorageClient.
        /// </summary>
        public ViewModelBase()
        {
        }
        /// <summary>
        /// Clearing CanNavigate disables CommandGoHome until GoBackAsync returns.
        /// </summary>
        private async void GoBack()
        {
            CanNavigate = false;
            await NavigationService.GoBackAsync();
            CanNavigate = true;
        }
        private void StorageClient_OnServerUnAvailable(object sender, EventArgs e)
        {
            UpdateNavBar();
        }
        /// <summary>
        /// The check applies only to +91 and +971. Other country codes, and any empty or whitespace
        /// number, count as valid, so a required-field check must be done elsewhere. For example,
        /// "12345" under +91 returns false and, if showAlert is set, shows the mobile-number error.
        /// </summary>
        public async Task<bool> IsMobileNumberValid(string mobilenumber, bool showAlert = false)
        {
            if (LocalSettings.CountryCode == "+91" ||
                LocalSettings.CountryCode == "+971")
            {
                // With the 250 ms timeout, a slow match throws RegexMatchTimeoutException instead
                // of running on. This method does not catch it.
                var isValidMobileNumber = !string.IsNullOrWhiteSpace(mobilenumber) && Regex.IsMatch(mobilenumber, _phoneNumberRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
                if (!string.IsNullOrWhiteSpace(mobilenumber) && !isValidMobileNumber)
                {
                    if (showAlert)
                    {
                        await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorMobileNumber);
                    }

                    return false;
                }

                return true;
            }

            return true;
        }
		
		/// <summary>
		/// Records the login with device details and stores the returned session id for
		/// SaveLogoutActivity. Any exception is swallowed, and the earlier session id stays in
		/// place.
		/// </summary>
		public async Task SaveLoginActivity(bool otp, bool pin = false, bool autoLogin = false)
        {
            try
            {
                var request = new LoginActivityRequest()
                {
                    LoginTime = DateTime.Now,
                    DeviceName = DeviceInfo.Name,
                    DevicePlatform = DeviceInfo.Platform.ToString(),
                    DeviceVersion = DeviceInfo.VersionString,
                    Manufacturer = DeviceInfo.Manufacturer,
                    Model = DeviceInfo.Model,
                    AutoLogin = autoLogin,
                    Otp = otp,
                    Pin = pin
                };

                var result = await ServiceClient.PostAsync<LoginActivityRequest, LoginActivityResponse>(MethodOperations.Create, string.Empty, "{0}/Account/CreateLoginActivity", request, LocalSettings.DeviceInfo.Token);
                // A null result leaves LoginSessionId unchanged.
                if (result != null)
                {
                    LocalSettings.LoginSessionId = result.LoginSessionId;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Does nothing when there is no session id. It does not clear the id afterwards, and
        /// exceptions from PostAsync reach the caller.
        /// </summary>
        public async Task SaveLogoutActivity()
        {
            if (!string.IsNullOrWhiteSpace(LocalSettings.LoginSessionId))
            {
                var request = new LoginActivityRequest()
                {
                    LoginSessionId = LocalSettings.LoginSessionId,
                    LogoutTime = DateTime.Now,
                };

                _ = await ServiceClient.PostAsync<LoginActivityRequest, LoginActivityResponse>(MethodOperations.Create, string.Empty, "{0}/Account/UpdateLoginActivity", request, LocalSettings.DeviceInfo.Token);
            }
        }
        /// <summary>
        /// Checks the hardware first, then asks for permission only if it is not already granted.
        /// Any status other than Granted after the request, such as Denied, shows an alert and
        /// returns false.
        /// </summary>
        public async Task<bool> CheckCameraDetails()
        {
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppMessages.CameraNotAvailable, Resx.AppResources.StringError, Resx.AppResources.StringOK);
                return false;
            }

            var cameraPermission = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            if (cameraPermission != PermissionStatus.Granted)
            {
                cameraPermission = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            if (cameraPermission != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppMessages.CameraPermission, Resx.AppResources.StringError, Resx.AppResources.StringOK);
                return false;
            }

            return true;
        }
        /// <summary>
        /// Follows the same steps as CheckCameraDetails, using photo-picking support and the
        /// storage permission.
        /// </summary>
        public async Task<bool> CheckStorageDetails()
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppMessages.StorageNotAvailable, Resx.AppResources.StringError, Resx.AppResources.StringOK);
                return false;
            }

            var storagePermission = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
            if (storagePermission != PermissionStatus.Granted)
            {
                storagePermission = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
            }

            if (storagePermission != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppMessages.StoragePermission, Resx.AppResources.StringError, Resx.AppResources.StringOK);
                return false;
            }

            return true;
        }

        public async Task LoadProducts(bool isMaterial)
        {
            // The loading dialog is hidden at the end of the method. No exception handler wraps
            // the fetch.
            UserDialogs.Instance.ShowLoading();

            IEnumerable<Product> products = new List<Product>();
            // Businesses in the USA use a query keyed by business id and the lowercase material
            // flag ("true" or "false"). Other businesses use a query keyed only by business id and
            // ignore isMaterial.
            if (Infopoint.Base.BranchLocationExtensions.IsBusinessCountryUSA(App.Branch))
            {
                products = await StorageClient.GetListAsync<Product>("AllProductsAndMaterials", new List<string>() { App.BusinessEntityConfiguration.BusinessId, isMaterial.ToString().ToLower() }, false, false);
            }
            else
            {
                products = await StorageClient.GetListAsync<Product>("AllProductsAndMaterialsForBusiness", new List<string>() { App.BusinessEntityConfiguration.BusinessId }, true, false);
            }

            // The cache is replaced only when the result holds at least one product of the current
            // business, so an empty result keeps the old cache. When it is replaced, the whole
            // list is stored, including items of other businesses.
            if (products.Where(p => p.BusinessId == App.BusinessEntityConfiguration.BusinessId).Any())
            {
                LocalSettings.Products = products.ToList();
            }

            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Stores the plans only when the service returns a list. On failure, it hides the loading
        /// dialog and shows either the error or the offline message.
        /// </summary>
        public async Task GetAMCPlans()
        {
            try
            {
                var result = await ServiceClient.PostAsync<string, List<AMCPlan>>(MethodOperations.Create, "Post", "{0}/AMC/GetList", App.BusinessEntityConfiguration.BusinessId, LocalSettings.DeviceInfo.Token);
                if (result != null)
                {
                    LocalSettings.AMCPlans = result;
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();

                // The network check separates a service error, which is tracked in App Center and
                // shown, from a lost connection, which gets the offline alert.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
                }
            }
        }

        /// <summary>
        /// Returns null when the call fails or returns nothing, so callers must handle null. The
        /// search text is trimmed, and a null search text is sent as null.
        /// </summary>
        public async Task<CustomerSearchResponse> GetCustomerSearchResponse(string searchText)
        {
            CustomerSearchResponse customerSearchResponse = null;

            try
            {
                UserDialogs.Instance.ShowLoading();

                var response = await ServiceClient.PostAsync<CustomerSearchRequest, CustomerSearchResponse>(MethodOperations.Create, "Post", "{0}/Customer/Search",
                   new CustomerSearchRequest()
                   {
                       BusinessId = App.BusinessEntityConfiguration.BusinessId,
                       SearchText = searchText?.Trim(),
                       IsAutomobileBusiness = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile
            }, LocalSettings.DeviceInfo.Token);

                // Hidden here on success and in the catch block on failure, so the dialog does not
                // stay open in either case.
                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    customerSearchResponse = response;
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
                }
            }

            return customerSearchResponse;
        }
        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            UpdateNavBar();
        }

        /// <summary>
        /// The app counts as offline when there is no internet access or the storage client reports
        /// the server unavailable. The colours and title change on either path.
        /// </summary>
        private async void UpdateNavBar()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet ||
                StorageClient.IsServerUnAvailable())
            {
                _offline = true;
                TitleBackgroundColor = "#FFDA125F";
                TitleTextColor = System.Drawing.Color.White.Name;
                // Removing the suffix first keeps it from piling up over repeated calls. If the
                // offline word is "Offline", "Orders (Offline)" becomes "Orders" and then "Orders
                // (Offline)" again.
                Title = Title?.Replace(" (" + Resx.AppResources.StringOffline + ")", "") ?? string.Empty;
                if (!string.IsNullOrWhiteSpace(Title) && Title != Resx.AppResources.StringOffline)
                {
                    Title = Title + " (" + Resx.AppResources.StringOffline + ")";
                }
                else
                {
                    // An empty title, or one that is already just the offline word, becomes the
                    // offline word alone.
                    Title = Resx.AppResources.StringOffline;
                }
            }
            else
            {
                TitleBackgroundColor = "#7420bc";
                // Reconnect work runs only on the first online update after an offline one, and
                // only when a user is signed in.
                if (_offline)
                {
                    _offline = false;

                    if (LocalSettings.User != null)
                    {
                        if (!LocalSettings.IsMessagingConnected)
                        {
                            await Helpers.Utils.EstablishMessagingConnection();
                        }
                        if (!LocalSettings.IsActionHubConnected)
                        {
                            await Helpers.Utils.EstablishActionHubConnection();
                        }
                        // The task is discarded and not awaited, so its result and any exception
                        // are not observed here.
                        _ = ServiceClient.PostAsync<MessagingRequest, bool>(MethodOperations.Task, string.Empty, "{0}/Messaging/MessagingData", new MessagingRequest(){ GroupId = string.Empty, SeenAt = default, UserId = LocalSettings.User.Id }, LocalSettings.DeviceInfo.Token);
                    }
                }

                TitleTextColor = System.Drawing.Color.White.Name;
                // Removes the suffix and then any bare offline word, so a title that was only the
                // offline word becomes empty.
                Title = Title?.Replace(" (" + Resx.AppResources.StringOffline + ")", "").Replace(Resx.AppResources.StringOffline, "") ?? string.Empty;
            }
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        /// <summary>
        /// Updates the title state each time a page is reached, because connectivity may have
        /// changed while it was away. It also hides any loading dialog left open from before the
        /// navigation.
        /// </summary>
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            UpdateNavBar();
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Overrides should call this base method so both handlers are removed.
        /// Connectivity.ConnectivityChanged is a static event, so a handler left attached keeps
        /// this view model alive.
        /// </summary>
        public virtual void Destroy()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            if (StorageClient != null)
            {
                StorageClient.OnServerUnAvailable -= StorageClient_OnServerUnAvailable;
            }
        }

        /// <summary>
        /// Runs the same title update as OnNavigatedTo when Prism initializes the view model with
        /// its parameters.
        /// </summary>
        public virtual void Initialize(INavigationParameters parameters)
        {
            UpdateNavBar();
        }
    }
}
