/*
 * Runs a vehicle check-in job card screen: it gathers customer, vehicle and service details, keeps
 * a list of item lines with their totals, and saves the card to the server as a visit. Initialize
 * starts loading the technicians, and OnNavigatedTo waits for that load before filling the form,
 * either from a stored visit or from a customer pass with a chosen vehicle. Lines come in through
 * AddSelectedProduct from product lookup, a barcode or a custom product. Each quantity or price
 * change goes through RecalculatePrice into RecalculateTotal, which sums the filtered view.
 * SaveVisitDetails is the one call that sends the visit; save, job card, estimate and checkout all
 * use it, and a non-null response replaces the local visit with the server's copy.
 */
using Acr.UserDialogs;
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using SignaturePad.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Auth;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Mobile;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// CanNavigate, CurrencySymbol and the pattern fields used for validation come from the base
    /// class. CanNavigate also works as a busy lock: every command built in the constructor
    /// observes it, so all of them are disabled together while it is false and enabled again when
    /// it flips back.
    /// </summary>
    public class AutomobileCheckInPageViewModel : ViewModelBase
    {
        /// <summary>
        /// These flags decide what RaiseFilteredItemsChanged copies into FilteredItems, tested in
        /// the order products, services, materials. AllItems is not read by the filtering code; the
        /// unfiltered branch runs whenever the first three are false.
        /// </summary>
        bool _productsOnly;
        bool _servicesOnly;
        bool _materialsOnly;
        bool _allItems;

        public DelegateCommand CommandLookup { get; private set; }
        public DelegateCommand CommandServiceLookup { get; private set; }
        public DelegateCommand CommandProductLookup { get; private set; }
        public DelegateCommand CollapseCustomerSection { get; private set; }
        public DelegateCommand CollapseVehicleSection { get; private set; }
        public DelegateCommand CommandSaveVisit { get; private set; }
        public DelegateCommand CommandShowEstimate { get; private set; }
        public DelegateCommand CommandCheckout { get; private set; }
        public DelegateCommand CommandToggleCustomerInfo { get; private set; }
        public DelegateCommand CommandToggleVehicleInfo { get; private set; }
        public DelegateCommand CommandToggleServicesInfo { get; private set; }
        public DelegateCommand CommandShowJobCard { get; private set; }
        public DelegateCommand CommandFilterChanged { get; private set; }

        public DelegateCommand CommandTakePhoto { get; private set; }
        public DelegateCommand CommandShareEstimate { get; private set; }
        public DelegateCommand CommandShareVehicleImages { get; private set; }
        public DelegateCommand CommandAnonymousProduct { get; private set; }
        public DelegateCommand<object> CommandSaveAnonymousProduct { get; private set; }
        public DelegateCommand<string> CommandDeletePicture { get; private set; }
        public DelegateCommand<string> CommandEnlargePicture { get; private set; }
        public DelegateCommand CommandPictureOpenExternal { get; private set; }
        public DelegateCommand CommandHidePicture { get; private set; }
        public DelegateCommand<JobCardItemViewModel> CommandDeleteServiceItem { get; private set; }
        public DelegateCommand<JobCardItemViewModel> CommandIncreaseQuantity { get; private set; }
        public DelegateCommand<JobCardItemViewModel> CommandDecreaseQuantity { get; private set; }
        public DelegateCommand<VisualElement> CommandToggleElementVisibility { get; private set; }
        public DelegateCommand<CheckBox> CommandToggleCheckbox { get; private set; }

        public DelegateCommand CommandScan { get; private set; }
        public DelegateCommand CommandSaveSignature { get; private set; }
        public DelegateCommand CommandToggleSignPad { get; private set; }
        public DelegateCommand CommandHideSignPad { get; private set; }
        public DelegateCommand CommandViewInvoice { get; private set; }
        public DelegateCommand CommandCloseInvoice { get; private set; }
        public DelegateCommand<JobCardItemViewModel> CommandEditQuantity { get; private set; }
        public DelegateCommand<JobCardItemViewModel> CommandEditPrice { get; private set; }
        public DelegateCommand<string> CommandKeypad { get; private set; }
        public DelegateCommand CommandViewInsuranceEstimate { get; private set; }
        public DelegateCommand CommandShareRegularEstimate { get; private set; }
        public DelegateCommand CommandCloseEstimateOptions { get; private set; }

        /// <summary>
        /// The view supplies this delegate to read the signature pad. SaveCustomerSignature calls
        /// it with no null check, so the view has to set it before the save-signature command can
        /// run.
        /// </summary>
        public Func<Task<Stream>> GetSign { get; set; }

        private List<string> _fuelTypes = new List<string>();
        private List<UserProfile> _techniciansList = new List<UserProfile>();
        /// <summary>
        /// Holds the load started in Initialize so OnNavigatedTo can await the same task rather
        /// than start a second load. While it is still null, OnNavigatedTo skips the wait.
        /// </summary>
        private Task _techniciansTask;
        private ObservableCollection<UserProfile> _serviceAdvisors = new ObservableCollection<UserProfile>();
        private ObservableCollection<ViewModels.Base.TechnicianViewModel> _technicians = new ObservableCollection<ViewModels.Base.TechnicianViewModel>();

        bool _isDetailsFilled;
        bool _isJobCompleted;
        bool _showCustomProductEntry;
        bool _showEnlargedImage;
        bool _showShareVehicleImages;
        bool _isFourWheeler;
        /// <summary>
        /// Read once in Initialize and handed unchanged to the payment page at checkout.
        /// </summary>
        bool _fromSelectCheckout;

        bool _showSignPad;
        bool _displaySignature;
        bool _showPopup;
        bool _mask;
        /// <summary>
        /// Set in OnNavigatedTo only when the branch fetches service locations. FetchLocation reads
        /// it to choose between a toast with an empty record and a real location fix.
        /// </summary>
        bool _locationAccess;
        bool _isOdometerMandatory;
        bool _showKeypad;
        bool _showShortCut;

        bool _isWebviewVisible;

        /// <summary>
        /// Until a visit is loaded, this holds the constructor's default of tomorrow at the current
        /// minute.
        /// </summary>
        DateTime _promisedDateTime;

        /// <summary>
        /// These tell KeypadAction which edit the keypad OK applies to. EditQuantity and EditPrice
        /// each set exactly one of them to true.
        /// </summary>
        bool _priceEntry, _quantityEntry;
        bool _showShareEstimateOptions;
        bool _isVisitEdit;
        bool _canEditJobcard;

        string _searchText, _phoneNumber, _name, _customerTaxId, _customerAddress, _originalAddress, _email, _vehicleBrand, _vehicleModel, _vehicleColor;
        string _fuelType, _vehicleNumber, _kmDriven, _kmDrivenOut, _chassisNumber, _engineNumber, _remarks;
        string _scratchHtml, _ownerContactNo, _averageMileage, _TyreCondition, _jobCardDoneBy,_technicianName;
        string _jobInspectionBy;
        string _year, _selectedImage;

        int _fuelLevel, _layoutHeight;

        DateTime _nextServiceDate;
        int _nextServiceInDays;

        UserProfile _selectedServiceAdvisor;
        decimal _totalAmount;
        string _customerSignatureUrl;
        Stream _signatureStream;
        /// <summary>
        /// This id goes with photo and signature uploads and, for a card with no visit view model,
        /// is sent as VisitIdForJobCard. It comes from a loaded visit or is generated in
        /// PopulateDetails once a vehicle is chosen; otherwise it stays null.
        /// </summary>
        string _visitId;
        string _keypadValue;
        /// <summary>
        /// The visit as last known, set from navigation or replaced by each save response. Many
        /// branches test it for null to tell a new card from an existing visit, and the browser
        /// links read its ids.
        /// </summary>
        CustomerVisit _visit;
        /// <summary>
        /// Set only from a save response, then turned into the pass view model that Checkout hands
        /// to the payment page.
        /// </summary>
        CustomerPass _pass;
        /// <summary>
        /// The customer read from local storage on the pass path. ViewInvoice uses its id when no
        /// visit is loaded, and SaveVisitDetails uses it as one of the CustomerId fallbacks.
        /// </summary>
        Customer _customer;
        string _webContent;
        ViewModels.Base.CustomerViewModel _customerViewModel;
        /// <summary>
        /// When this is null, SaveVisitDetails sends VisitIdForJobCard instead of relying on
        /// VisitId. It is set from the Visit parameter, by ShowEstimate, or from a save response.
        /// </summary>
        ViewModels.Base.CustomerVisitViewModel _customerVisitViewModel;
        VisitType _visitType;

        /// <summary>
        /// These two records are sent with every save. A loaded visit fills them from its stored
        /// locations; the first save of a new card captures the start, and Checkout on an existing
        /// visit captures the end.
        /// </summary>
        JobcardLocationInformation _serviceStartLocation;
        JobcardLocationInformation _serviceEndLocation;

        JobCardItemViewModel _selectedServiceItem;
        VehicleDetails _vehicleDetails;
        /// <summary>
        /// Backs the custom product form. SaveAnonymousProduct swaps in a new instance after each
        /// save or cancel, which empties the form.
        /// </summary>
        ViewModels.Base.AnonymousProductViewModel _anonymousProduct = new ViewModels.Base.AnonymousProductViewModel();
        IEnumerable<IEnumerable<Point>> _scratchStrokes;

        /// <summary>
        /// Captured once when the view model is built and not changed afterwards.
        /// </summary>
        public DateTime CurrentTime { get; private set; } = DateTime.Now;

        public AutomobileCheckInPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            :base(navigationService, serviceClient, storageClient)
        {
            // With the other three flags at their default of false, this starts the screen on the
            // unfiltered item view.
            AllItems = true;
            // CommandLookup and CommandServiceLookup both run SearchService, and SearchService and
            // SearchProduct open the same lookup page.
            CommandLookup = new DelegateCommand(SearchService).ObservesCanExecute(() => CanNavigate);
            CommandServiceLookup = new DelegateCommand(SearchService).ObservesCanExecute(() => CanNavigate);
            CommandProductLookup = new DelegateCommand(SearchProduct).ObservesCanExecute(() => CanNavigate);
            CommandDeleteServiceItem = new DelegateCommand<JobCardItemViewModel>(RemoveServiceItem).ObservesCanExecute(() => CanNavigate);
            CommandIncreaseQuantity = new DelegateCommand<JobCardItemViewModel>(IncreaseQuantity).ObservesCanExecute(() => CanNavigate);
            CommandDecreaseQuantity = new DelegateCommand<JobCardItemViewModel>(DecreaseQuantity).ObservesCanExecute(() => CanNavigate);
            CommandSaveVisit = new DelegateCommand(SaveVisit).ObservesCanExecute(() => CanNavigate);
            CommandShowEstimate = new DelegateCommand(ShowEstimate).ObservesCanExecute(() => CanNavigate);
            CommandCheckout = new DelegateCommand(Checkout).ObservesCanExecute(() => CanNavigate);
            CommandShowJobCard = new DelegateCommand(ShowJobCard).ObservesCanExecute(() => CanNavigate);
            CommandFilterChanged = new DelegateCommand(RaiseFilteredItemsChanged).ObservesCanExecute(() => CanNavigate);
            CommandToggleElementVisibility = new DelegateCommand<VisualElement>(ToggleVisibility).ObservesCanExecute(() => CanNavigate);
            CommandToggleCheckbox = new DelegateCommand<CheckBox>(ToggleCheckbox).ObservesCanExecute(() => CanNavigate);
            CommandTakePhoto = new DelegateCommand(TakePhoto).ObservesCanExecute(() => CanNavigate);
            CommandDeletePicture = new DelegateCommand<string>(DeletePicture).ObservesCanExecute(() => CanNavigate);
            CommandSaveAnonymousProduct = new DelegateCommand<object>(SaveAnonymousProduct).ObservesCanExecute(() => CanNavigate);
            CommandAnonymousProduct = new DelegateCommand(AddAnonymousProduct).ObservesCanExecute(() => CanNavigate);
            CommandEnlargePicture = new DelegateCommand<string>(EnlargePicture).ObservesCanExecute(() => CanNavigate);
            CommandHidePicture = new DelegateCommand(HidePicture).ObservesCanExecute(() => CanNavigate);
            CommandShareEstimate = new DelegateCommand(ShareEstimate).ObservesCanExecute(() => CanNavigate);
            CommandPictureOpenExternal = new DelegateCommand(OpenPictureExternal).ObservesCanExecute(() => CanNavigate);
            CommandShareVehicleImages = new DelegateCommand(ShareVehicleImages).ObservesCanExecute(() => CanNavigate);
            CommandScan = new DelegateCommand(ScanBarcode).ObservesCanExecute(() => CanNavigate);
            CommandSaveSignature = new DelegateCommand(SaveCustomerSignature).ObservesCanExecute(() => CanNavigate);
            CommandToggleSignPad = new DelegateCommand(ToggleSignPad).ObservesCanExecute(() => CanNavigate);
            CommandEditQuantity = new DelegateCommand<JobCardItemViewModel>(EditQuantity).ObservesCanExecute(() => CanNavigate);
            CommandViewInvoice = new DelegateCommand(ViewInvoice).ObservesCanExecute(() => CanNavigate);
            CommandCloseInvoice = new DelegateCommand(CloseInvoice).ObservesCanExecute(() => CanNavigate);
            CommandKeypad = new DelegateCommand<string>(KeypadAction).ObservesCanExecute(() => CanNavigate);
            CommandEditPrice = new DelegateCommand<JobCardItemViewModel>(EditPrice).ObservesCanExecute(() => CanNavigate);
            CommandViewInsuranceEstimate = new DelegateCommand(ViewInsuranceEstimate).ObservesCanExecute(() => CanNavigate);
            CommandShareRegularEstimate = new DelegateCommand(ShareRegularEstimate).ObservesCanExecute(() => CanNavigate);
            CommandCloseEstimateOptions = new DelegateCommand(CloseEstimateOptions).ObservesCanExecute(() => CanNavigate);

            // The currency symbol comes from the culture named for the branch country.
            // GetCultureInfoByIetfLanguageTag throws for a tag it does not know, and that would
            // stop the view model from being built.
            CurrencySymbol = CultureInfo.GetCultureInfoByIetfLanguageTag(CountryHelper.GetCulture(App.Branch.CountryCode)).NumberFormat.CurrencySymbol;

            // Populate the predefined job types in the selected branch / product type.

            foreach (var jobtType in (App.Branch.JobTypes.Any() ? App.Branch.JobTypes : AutomobileHelper.GetJobTypes(!(App.Branch.VehicleType == VehicleTypes.TwoWheeler))))
            {
                // Branch-configured job types win when there are any. Otherwise the helper list is
                // used, with a flag that is true for every branch vehicle type except TwoWheeler,
                // including None; the inventory items and fuel types use the same test.
                _jobTypes.Add(new CheckSelectItemViewModel { Description = jobtType });
            }

            // Populate the predefined inventory items in the selected branch / product type.
            foreach (var inventoryItem in (App.Branch.InventoryItem.Any() ? App.Branch.InventoryItem : AutomobileHelper.GetInventoryItems(!(App.Branch.VehicleType == VehicleTypes.TwoWheeler))))
            {
                // Each inventory entry's key becomes the description and its value decides whether
                // a comment can be entered. The comment itself starts empty.
                _inventoryItems.Add(new InventoryCheckSelectitemViewModel
                {
                    Description = inventoryItem.Key,
                    AdditionalInfo = string.Empty,
                    IsCommentEnable = inventoryItem.Value
                });
            }

            // With no visit loaded, the promised time defaults to one day from now.
            var dateTime = DateTime.Now.AddDays(1);
            // auto dropback is creating a proble in android. replacing the default times with second = 0.
            _promisedDateTime = dateTime.AddSeconds(-dateTime.Second);
            // The card author defaults to the signed-in user's name, and CheckDetailsFilled
            // requires it to be non-blank.
            JobCardDoneBy = LocalSettings.User.UserName;
            FuelTypes = AutomobileHelper.GetFuelTypes(!(App.Branch.VehicleType == VehicleTypes.TwoWheeler));
            // The fuel type list must not be empty, because First() throws on an empty list.
            FuelType = FuelTypes.First();
            // A fresh card starts open for editing. PopulateDetails recomputes both flags when a
            // stored visit is loaded.
            IsJobCompleted = false;
            CanEditJobCard = true;
        }
        public override async void Initialize(INavigationParameters parameters)
        {
            // A missing parameter reads as false, so the screen counts as not opened from checkout
            // unless the flag was sent.
            _fromSelectCheckout = parameters.GetValue<bool>("SentFromSelectCheckout");
            // New job cards default to a next service 60 days out; a loaded visit overwrites both
            // values later.
            NextServiceInDays = 60;
            // With no visit loaded, setting the count to 60 already makes DateChanged pass its
            // first test (60 > 0) and store today plus 60, so this line sets the same date a
            // second time.
            NextServiceDate = DateTime.Now.AddDays(NextServiceInDays);

            // Read from the branch each time the page initialises. When it is true,
            // CheckDetailsFilled requires KmDriven to be a positive whole number.
            IsOdometerMandatory = App.Branch.IsOdometerReadingsMandatory;

            // Checking if the user is authorised to view phone number or not
            Mask = !App.Admin && LocalSettings.User != null && LocalSettings.User.MaskCustomerDetails;

            // Technicians and advisors load before base.Initialize; PopulateMultipleTechnicians
            // and the advisor choice read them, so OnNavigatedTo waits for the same load before
            // filling the details.
            _techniciansTask = LoadTechnicians();
            await _techniciansTask;
            
            // Because this async void method resumes here, base.Initialize runs only after the
            // technicians load has finished, or after the load's error alert.
            base.Initialize(parameters);
        }

        /// <summary>
        /// Fills ServiceAdvisors with the same UserProfile objects held in _techniciansList, so the
        /// advisor match in PopulateDetails and the technician rows built by
        /// PopulateMultipleTechnicians come from one list. Advisors are appended without clearing
        /// first.
        /// </summary>
        private async Task LoadTechnicians()
        {
            _techniciansList = await GetTechnicians();
            // GetTechnicians returns null only when the server response carries a null profile
            // list; in that case the advisor list stays empty.
            if(_techniciansList != null)
            {
                foreach(var item in _techniciansList)
                {
                    ServiceAdvisors.Add(item);
                }
                // No service advisor is preselected; a loaded visit picks one by TechnicianId
                // later.
                SelectedServiceAdvisor = null;
            }
        }

        private async Task<List<UserProfile>> GetTechnicians()
        {
            List<UserProfile> technicians = new List<UserProfile>();
            // A technician user sees only themselves and no server call is made.
            if (LocalSettings.User != null && LocalSettings.User.Role == UserRoles.Technician)
            {
                technicians.Add(LocalSettings.User);
                return technicians;
            }

            try
            {
                // The request filters by the Technician role and sends the device token with the
                // call. A failure is caught below and results in an empty list.
                GetUserResponse userResponse = await ServiceClient.PostAsync<GetUserRequest, GetUserResponse>
                    (MethodOperations.Select, "Post", "{0}/Account/GetUsers",
                    new GetUserRequest { Role = UserRoles.Technician }, LocalSettings.DeviceInfo.Token);

                // A null response or a failed call gives back an empty list rather than null.
                if (userResponse != null)
                {
                    technicians = userResponse.UserProfiles;
                }
            }
            catch (Exception exception)
            {
                // Errors are sent to crash reporting only while online; offline the user gets a
                // generic no-internet alert.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message, null);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            return technicians;
        }

        private async void OpenPictureExternal()
        {
            // SelectedImage is set only by EnlargePicture, for absolute URIs, and cleared by
            // HidePicture, so a blank value means no image is open and nothing is launched.
            if (!string.IsNullOrWhiteSpace(SelectedImage))
            {
                await Browser.OpenAsync(SelectedImage, BrowserLaunchMode.SystemPreferred);
            }
        }

        void ToggleSignPad()
        {
            // ShowPopup follows the pad state. Opening the pad shows the shared overlay, and
            // closing it clears the overlay for any other content that uses the same flag.
            ShowSignPad = !ShowSignPad;
            ShowPopup = ShowSignPad;
        }

        void EnlargePicture(string obj)
        {
            if (obj != null)
            {
                var validImage = obj;
                // Only absolute URIs can be enlarged, which keeps relative or broken paths out of
                // the image popup and the external browser.
                Uri.TryCreate(validImage, UriKind.Absolute, out var url);
                // TryCreate leaves url null when the text is not an absolute URI, and the null
                // check relies on that. For example "photos/1.jpg" is ignored, while a full https
                // address opens the popup.
                if (url != null)
                {
                    SelectedImage = validImage;
                    ShowEnlargedImage = ShowPopup = true;
                }
            }
        }

        void HidePicture()
        {
            // Both flags are cleared together, so the enlarged image and the shared popup close at
            // once.
            SelectedImage = string.Empty;
            ShowEnlargedImage = ShowPopup = false;
        }

        void AddAnonymousProduct()
        {
            // Each tap flips the custom product form between shown and hidden. Any text already
            // typed into the form is kept.
            ShowCustomProductEntry = !ShowCustomProductEntry;
        }

        void SaveAnonymousProduct(object isSaveObj)
        {
            // The argument arrives as text or a boxed bool from the view; anything that does not
            // parse as a bool is ignored.
            if (bool.TryParse(isSaveObj?.ToString(), out var isSave))
            {
                if (!isSave)
                {
                    ShowCustomProductEntry = false;
                    AnonymousProduct = new AnonymousProductViewModel();
                    return;
                }
                // The custom product gets a fresh GUID as its id, so AddSelectedProduct does not
                // find it already on the card, and each save adds a new line even when the name
                // repeats.
                var genericProductList = new List<Product>();
                genericProductList.Add(new Product
                {
                    Id = Guid.NewGuid().ToString(),
                    ShortDesc = AnonymousProduct.Name,
                    Description = AnonymousProduct.Name,
                    Price = decimal.TryParse(AnonymousProduct.Price,out var price)?price:0,
                    Cost = decimal.TryParse(AnonymousProduct.Cost, out var cost) ? cost : 0,
                    TaxPercent = decimal.TryParse(AnonymousProduct.TaxPercent, out var tax) ? tax : 0,
                    MeasuringUnit = Enum.TryParse(AnonymousProduct.MeasuringUnit, out MeasuringUnitTypes measuringUnit) ? measuringUnit : MeasuringUnitTypes.NoUnit,
                    Service = AnonymousProduct.IsService,
                    Labour = (AnonymousProduct.IsService && AnonymousProduct.IsLabour),
                    IsMaterial = AnonymousProduct.IsMaterial
                });
                // Quantity defaults to 1 when it is blank or not a number.
                var quantity = decimal.TryParse(AnonymousProduct.Quantity, out var qty) ? qty : 1;
                // The isAnonymous flag marks the line as a custom item, and FilteredItems gets it
                // at once whatever filter is set.
                AddSelectedProduct(genericProductList, quantity, true);
                // After a save the form is reset but ShowCustomProductEntry is left as it is, so
                // the form stays open for another entry; only the cancel branch above hides it.
                AnonymousProduct = new AnonymousProductViewModel();
            }
        }

        private async void DeletePicture(string imageUrl)
        {
            // CanNavigate is turned off during the confirm dialog so the page's other commands
            // cannot start meanwhile.
            CanNavigate = false;
            var confirm = await UserDialogs.Instance.ConfirmAsync(AppMessages.VehicleImageDeleteConfirmation, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);

            if (confirm && !string.IsNullOrWhiteSpace(imageUrl))
            {
                UserDialogs.Instance.ShowLoading();

                // Remove on the collection takes out the first entry equal to the URL. If the user
                // declines or the URL is blank, the list is left alone and only CanNavigate is
                // restored.
                Images.Remove(imageUrl);
                // Removed URLs are kept and sent with the next save as DeletedImages, so the
                // server can drop them; nothing is deleted until then.
                _deletedImages.Add(imageUrl);
                // The share button is hidden once no images are left, and shown again by the next
                // upload.
                ShowShareVehicleImages = Images.Any();
                UserDialogs.Instance.HideLoading();
            }
            CanNavigate = true;
        }

        private async void SaveCustomerSignature()
        {
            // GetSign is set by the view; a null stream means the pad is empty.
            _signatureStream = await GetSign();
            if (_signatureStream == null)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorPleaseSign, AppResources.StringError, AppResources.StringOK);
                return;
            }

            UserDialogs.Instance.ShowLoading();
            try
            {
                // The signature stream is sent as base64 text together with the current visit id.
                var imageData = Utils.ConvertToBase64(_signatureStream);

                var response = await ServiceClient.PostAsync<UploadPhotoRequest, UploadPhotoResponse>
                                (MethodOperations.Select, "Post", "{0}/Customer/UploadCustomerSignature",
                                new UploadPhotoRequest { VisitId = _visitId, ImageData = imageData }, LocalSettings.DeviceInfo.Token);

                // The spinner is hidden before the response is checked. A null response leaves the
                // pad open with no message, so the user can retry.
                UserDialogs.Instance.HideLoading();
                if (response != null)
                {
                    // The signature is shown only for an https URL, the same rule
                    // CheckDetailsFilled uses for CustomerSignatureUrl.
                    DisplaySignature = !string.IsNullOrWhiteSpace(response.ImageUrl) && response.ImageUrl.StartsWith("https");
                    CustomerSignatureUrl = response.ImageUrl;
                    // Reached only after an upload that returned a response. The pad was open for
                    // signing, so the toggle closes it and the popup with it.
                    ToggleSignPad();
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message, null);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                // HideLoading is called again in finally, so the spinner is cleared on every path;
                // extra calls when it is already hidden do nothing.
                UserDialogs.Instance.HideLoading();
            }
        }

        private async void TakePhoto()
        {
            MediaFile file = null;
            if (!CrossMedia.Current.IsCameraAvailable)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.CameraNotAvailable, AppResources.StringError, AppResources.StringOK);
                return;
            }
            else if (Images.Count >= 30)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.MaximumImageStore, null, null);
                return;
            }

            var permission = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();

            if (permission != PermissionStatus.Granted)
            {
                // When the status is not already granted, the user is asked once. The request's
                // result decides, and any status other than Granted stops here with an alert.
                permission = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
            }

            if (permission != PermissionStatus.Granted)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.CameraPermission, AppResources.StringError, AppResources.StringOK);
                return;
            }

            string imageData = string.Empty;
            // The rear camera, compression quality 25 and medium size keep uploads small. The file
            // name is built from the time of day only, and neither metadata nor an album copy is
            // saved.
            file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                Directory = "infopoint",
                Name = "ip-" + DateTime.Now.TimeOfDay.ToString() + ".jpg",
                AllowCropping = true,
                SaveMetaData = false,
                SaveToAlbum = false,
                DefaultCamera = CameraDevice.Rear,
                CompressionQuality = 25,
                PhotoSize = PhotoSize.Medium
            });

            try
            {
                // A null file or an empty path means the user cancelled the camera, and nothing is
                // uploaded.
                if (!string.IsNullOrWhiteSpace(file?.Path))
                {
                    // The picture is read as a stream and sent as base64 with the visit id, the
                    // same way as the signature upload.
                    imageData = file?.GetStream().ConvertToBase64() ?? string.Empty;
                    UserDialogs.Instance.ShowLoading();

                    try
                    {
                        var response = await ServiceClient.PostAsync<UploadPhotoRequest, UploadPhotoResponse>
                                    (MethodOperations.Select, "Post", "{0}/Customer/UploadVehiclePhoto", new UploadPhotoRequest { VisitId = _visitId, ImageData = imageData }, LocalSettings.DeviceInfo.Token);

                        if (response != null && !string.IsNullOrWhiteSpace(response.ImageUrl))
                        {
                            // Only a URL the server returns is added, so a failed or empty
                            // response leaves the image list unchanged.
                            Images.Add(response.ImageUrl);
                            ShowShareVehicleImages = Images.Any();
                        }
                    }
                    catch (Exception exception)
                    {
                        UserDialogs.Instance.HideLoading();
                        if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                            await UserDialogs.Instance.AlertAsync(exception.Message, null);
                        }
                        else
                        {
                            await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                        }
                    }
                    finally
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                }
            }
            finally
            {
                // The outer finally disposes the media file whether or not the upload works.
                file?.Dispose();
            }
        }

        void ToggleVisibility(VisualElement obj)
        {
            if (obj != null)
            {
                // Flips visibility on an element the view passes in. A null parameter does
                // nothing, and the same rule holds for the checkbox toggle below.
                obj.IsVisible = !obj.IsVisible;
            }
        }

        void ToggleCheckbox(CheckBox checkBox)
        {
            if (checkBox != null)
            {
                checkBox.IsChecked = !checkBox.IsChecked;
            }
        }

        async Task<bool> LocationWhenInUseAccess()
        {
            var currentPermission = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
            if (currentPermission == PermissionStatus.Granted)
            {
                // When access is already granted it returns true at once, so the prompt appears
                // only when access is missing.
                return true;
            }
            // The status is read again after the request instead of using the request's result,
            // and anything other than Granted counts as denied.
            await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();
            currentPermission = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
            if (currentPermission != PermissionStatus.Granted)
            {
                return false;
            }
            return true;
        }

        async Task<JobcardLocationInformation> FetchLocation(ServiceLocationTypes serviceLocationType)
        {
            // Each call builds a new record stamped with the capture time and the location type.
            // LocationCaptured turns true only after a geocode result with status ok.
            var locationInfo = new JobcardLocationInformation();
            locationInfo.ServiceLocationType = serviceLocationType;
            locationInfo.CapturedDT = DateTime.Now;
            locationInfo.LocationCaptured = false;
            // When the branch wants locations but access was refused, a blank record with
            // LocationCaptured false is still returned, so saving goes on without a location.
            if (App.Branch.FetchServiceLocations && !_locationAccess)
            {
                UserDialogs.Instance.Toast(AppMessages.ErrorLocationNotEnabled);
                return locationInfo;
            }
            else if (App.Branch.FetchServiceLocations)
            {
                var location = await Utils.GetCurrentLocation();
                // A coordinate of exactly 0 in either latitude or longitude counts as no fix.
                if (location.Latitude != 0 && location.Longitude != 0)
                {
                    string city = string.Empty;
                    string country = string.Empty;
                    string state = string.Empty;
                    string zipcode = string.Empty;
                    // The configured geocode URL is queried with the device fix. A null response
                    // or a status other than ok falls through to the record without a capture, so
                    // the device coordinates are dropped as well.
                    GeocodeResult response = await SydaRel.Infopoint.Base.GoogleMaps.GoogleMapsHelper.ReverseGeocode(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, location.Latitude, location.Longitude);
                    // Only the first geocode result is used, and only when the status is "ok" in
                    // any letter case.
                    if (response?.Status?.ToLower() == "ok")
                    {
                        // Each address part is looked up by its type tag and left empty when the
                        // result has no such part.
                        if (response.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("locality"))
                        {
                            var cityComponent = response.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("locality"));
                            if (cityComponent != null)
                                city = cityComponent.LongName ?? string.Empty;
                        }
                        if (response.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_1"))
                        {
                            var stateComponent = response.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_1"));
                            if (stateComponent != null)
                                state = stateComponent.LongName ?? string.Empty;
                        }
                        if (response.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("country"))
                        {
                            var countryComponent = response.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("country"));
                            if (countryComponent != null)
                                country = countryComponent.LongName ?? string.Empty;
                        }
                        if (response.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("postal_code"))
                        {
                            var zipComponent = response.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("postal_code"));
                            if (zipComponent != null)
                                zipcode = zipComponent.LongName ?? string.Empty;
                        }
                        locationInfo.LocationCaptured = true;
                        locationInfo.Address = response.Results[0].FormattedAddress;
                        locationInfo.City = city;
                        locationInfo.State = state;
                        locationInfo.Country = country;
                        locationInfo.Zipcode = zipcode;
                        // Latitude and longitude come from the geocode result's geometry, not from
                        // the device fix that was sent.
                        locationInfo.Latitude = response.Results[0].Geometry.Location.Lat;
                        locationInfo.Longitude = response.Results[0].Geometry.Location.Lng;
                        return locationInfo;
                    }
                }
            }
            // Reached when the branch does not fetch locations, when there is no fix, or when
            // geocoding fails. In each case LocationCaptured stays false and there are no
            // coordinates.
            return locationInfo;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                if (App.Branch.FetchServiceLocations)
                {
                    // Location permission is asked for when the page opens, so later saves do not
                    // stop to prompt.
                    _locationAccess = await LocationWhenInUseAccess();
                }
                // The spinner starts after the permission step, so it is not on screen while the
                // permission prompt is shown.
                UserDialogs.Instance.ShowLoading();
                if (_techniciansTask != null)
                {
                    // Awaiting the task Initialize stored lets the populate calls below see the
                    // loaded technicians. A task that has already finished returns at once.
                    await _techniciansTask;
                }

                var productList = parameters.GetValue<List<Product>>("ProductList");
                if (productList != null && productList.Count > 0)
                {
                    // A product list here means the page is coming back from product lookup, so
                    // the visit-edit flag is left as it is.
                    AddSelectedProduct(productList);
                }
                else
                {
                    // IsVisitEdit is read before any visit is populated, because PopulateDetails
                    // uses it to work out CanEditJobCard.
                    IsVisitEdit = parameters.GetValue<bool>("IsVisitEdit");
                }
                // A Visit and a Pass can both arrive. Both branches then run, and the pass branch,
                // which runs later, overwrites the fields they share.
                var visit = parameters.GetValue<CustomerVisitViewModel>("Visit");
                if (visit != null)
                {
                    _customerVisitViewModel = visit;
                    _visit = visit;
                    _vehicleDetails = visit.VehicleDetails;
                    PopulateDetails(visit);
                }

                var pass = parameters.GetValue<ViewModels.Base.CustomerViewModel>("Pass");
                if (pass != null)
                {
                    _customerViewModel = pass;
                    // The customer is read from local storage using the customer id as both key
                    // and partition.
                    Customer customer = await StorageClient.GetAsync<Customer>(pass.CustomerId, pass.CustomerId);
                    _customer = customer;
                    // The vehicle chosen for a pass arrives as SelectedVehicle and may be null. In
                    // that case only the customer fields are filled and no visit id is generated.
                    VehicleDetails vehicleDetails = parameters.GetValue<VehicleDetails>("SelectedVehicle");
                    this._vehicleDetails = vehicleDetails;

                    // A customer missing from local storage leaves the form unfilled, though the
                    // pass view model is still kept for saving.
                    if (customer != null)
                    {
                        PopulateDetails(customer, pass, vehicleDetails);
                    }
                }

                var booked = parameters.GetValue<bool>("Booked");
                // "Booked" makes the page pop itself and the page below it, passing the same
                // parameters back.
                if (booked)
                {
                    await NavigationService.GoBackAsync(parameters);
                    await NavigationService.GoBackAsync(parameters);
                    return;
                }

                // This handles the barcode page's return. SelectProductFromBarcode is async void,
                // so it is not awaited and this method goes on at once.
                var barcode = parameters.GetValue<string>("Barcode");

                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    SelectProductFromBarcode(barcode);
                }

                // Vehicle images can be shared only for a visit that already has stored images,
                // not for photos taken in this session.
                ShowShareVehicleImages = visit != null && visit.VehicleServiceDetails.ImageUrls.Any();

                // This runs last so the flag reflects every field set above, including items added
                // from a product list or a barcode.
                CheckDetailsFilled();
            }
            catch (Exception exception)
            {
                // Errors here are only reported; the page stays open with whatever was filled
                // before the failure.
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }

            // The base call runs after the finally block. The Booked path returns inside the try
            // and skips it.
            base.OnNavigatedTo(parameters);
        }

        private async void SelectProductFromBarcode(string productCode)
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();

            // Barcode lookup uses only the locally cached product list, matched on the exact
            // product code.
            var matchedProduct = LocalSettings.Products?.Find(b => b.Code == productCode);

            // Find is reached through ?., so a null product cache also ends up here and is
            // reported as not found.
            if (matchedProduct == null)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorProductNotFound, AppResources.StringError, AppResources.StringOK);
                CanNavigate = true;
                return;
            }

            // A code already on the job card is not added again, so scanning it again does not
            // raise the quantity.
            if (ServiceItems == null || ServiceItems?.Any(x => x.ProductCode == matchedProduct.Code) == false)
            {
                AddSelectedProduct(new List<Product> { matchedProduct });
            }

            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        private void PopulateDetails(Customer customer, CustomerPass customerPass, VehicleDetails vehicleDetail)
        {
            // Business customers get no details filled in here.
            if (customer.IsBusiness)
            {
                return;
            }

            if (vehicleDetail != null)
            {
                // The new visit id is made from the customer id with a default date, so it is only
                // set once a vehicle is chosen.
                _visitId = PlatformHelper.GetId<CustomerVisit>( _customerViewModel?.Id, default(DateTime));
                // A new card starts as a Jobcard visit that is not completed and has no signature
                // shown.
                _visitType = VisitType.Jobcard;
                IsJobCompleted = false;
                DisplaySignature = false;
                // Spaces are removed from the plate number and it is cut to 10 characters; for
                // example "KA 01 AB 1234" becomes "KA01AB1234".
                var number = vehicleDetail.Number?.Replace(" ", string.Empty) ?? string.Empty;
                if (number.Length > 10)
                {
                    number = number.Substring(0, 10);
                }
                VehicleNumber = number;
                // Every vehicle type except TwoWheeler, including None, counts as a four-wheeler
                // here.
                IsFourWheeler = !(vehicleDetail.VehicleType == VehicleTypes.TwoWheeler);
                VehicleBrand = vehicleDetail.Make;
                VehicleModel = vehicleDetail.Model;
                VehicleColor = vehicleDetail.Color;
                // A blank stored fuel type leaves FuelType blank, and IsDetailsFilled false, until
                // one is picked. The visit path falls back to the first fuel type instead.
                FuelType = vehicleDetail.FuelType;
                FuelLevel = vehicleDetail.FuelLevel;
                // An odometer reading of 0 is shown empty, so the field can be filled in.
                KmDriven = (vehicleDetail.KmDriven > 0) ? vehicleDetail.KmDriven.ToString() : string.Empty;
                KmDrivenOut = string.Empty;
                OwnerContactNo = vehicleDetail.OwnerContactNo;
                EngineNumber = vehicleDetail.EngineNumber ?? string.Empty;
                ChassisNumber = vehicleDetail.ChassisNumber ?? string.Empty;

                Year = vehicleDetail.Year.ToString();
            }

            // common to both situations
            OriginalAddress = customer.Address;
            Name = customer.FirstName;
            // The form holds masked phone and email when masking is on. SaveVisitDetails therefore
            // sends the pass or visit values in their place, never the masked text.
            PhoneNumber = Mask ? MaskHelper.MaskMobileNumber(customer.MobileNumber) : customer.MobileNumber;
            Email = Mask ? MaskHelper.MaskEmailId(customer.EmailId) : customer.EmailId;
            CustomerTaxId = customer.RegistrationId;
            CustomerAddress = customer.Address;
            // With no selection list passed, every technician row for a new card starts
            // unselected.
            PopulateMultipleTechnicians();

        }

        private void PopulateDetails(CustomerVisit customerVisit)
        {
            // The visit's own type is kept so a later save sends it back unchanged.
            _visitType = customerVisit.VisitType;
            // A rejected or closed visit counts as completed and is locked unless it was opened
            // for editing.
            IsJobCompleted = (customerVisit != null && (customerVisit.Status == VisitStatuses.Rejected.ToString() || customerVisit.Status == VisitStatuses.Closed.ToString()));

            // For example, a closed visit opened with IsVisitEdit true gives IsJobCompleted true
            // and CanEditJobCard true. Opened without the flag, CanEditJobCard is false.
            CanEditJobCard = !IsJobCompleted || IsVisitEdit;
            DisplaySignature = !string.IsNullOrWhiteSpace(customerVisit.VehicleServiceDetails.CustomerSignatureUrl) && customerVisit.VehicleServiceDetails.CustomerSignatureUrl.StartsWith("https");

            _visitId = customerVisit.Id;
            // Unlike the pass path, the plate number is taken as stored, with no spaces removed
            // and no cut to 10 characters.
            VehicleNumber = customerVisit.VehicleDetails.Number ?? string.Empty;
            IsFourWheeler = !(customerVisit.VehicleDetails.VehicleType == VehicleTypes.TwoWheeler);
            VehicleBrand = customerVisit.VehicleDetails.Make ?? string.Empty;
            VehicleModel = customerVisit.VehicleDetails.Model ?? string.Empty;
            VehicleColor = customerVisit.VehicleDetails.Color ?? string.Empty;
            FuelType = string.IsNullOrWhiteSpace(customerVisit.VehicleDetails.FuelType)? FuelTypes.First(): customerVisit.VehicleDetails.FuelType;
            FuelLevel = customerVisit.VehicleDetails.FuelLevel;
            Year = customerVisit.VehicleDetails.Year.ToString();
            // KmDriven shows even a 0 reading, while KmDrivenOut is left blank at 0.
            KmDriven = customerVisit.VehicleDetails.KmDriven.ToString();
            KmDrivenOut = (customerVisit.VehicleDetails.KmDrivenOut > 0) ? customerVisit.VehicleDetails.KmDrivenOut.ToString() : string.Empty;
            OwnerContactNo = customerVisit.VehicleDetails.OwnerContactNo ?? string.Empty;
            EngineNumber = customerVisit.VehicleDetails.EngineNumber ?? string.Empty;
            ChassisNumber = customerVisit.VehicleDetails.ChassisNumber ?? string.Empty;
            AverageMileage = customerVisit.VehicleDetails.AverageMileage ?? string.Empty;
            TyreCondition = customerVisit.VehicleDetails.TyreCondition ?? string.Empty;
            Remarks = customerVisit.VehicleServiceDetails.CustomerRequest ?? string.Empty;

            Name = customerVisit.CustomerName ?? string.Empty;
            // Receipt contact details win over the customer's own when they are present.
            var mobileNumber = string.IsNullOrWhiteSpace(customerVisit.ReceiptMobileNumber) ? customerVisit.CustomerMobileNumber : customerVisit.ReceiptMobileNumber;
            PhoneNumber = Mask ? MaskHelper.MaskMobileNumber(mobileNumber) : mobileNumber;
            var emailId = string.IsNullOrWhiteSpace(customerVisit.ReceiptEmailId) ? customerVisit.CustomerEmailId : customerVisit.ReceiptEmailId;
            Email = Mask ? MaskHelper.MaskEmailId(emailId) : emailId;
            CustomerTaxId = customerVisit.CustomerTaxId ?? string.Empty;
            OriginalAddress = customerVisit.ShippingToAddress.Address;
            CustomerAddress = customerVisit.ShippingToAddress.Address;
            // Setting the day count runs DateChanged. With _visit already set, equal counts leave
            // the date alone, and the next line then loads the stored date.
            NextServiceInDays = customerVisit.VehicleServiceDetails.NextServiceInDays;
            NextServiceDate = customerVisit.VehicleServiceDetails.NextServiceOn;
            CustomerSignatureUrl = customerVisit.VehicleServiceDetails.CustomerSignatureUrl;

            foreach (var item in customerVisit.ServiceItems)
            {
                var serviceItemViewModel = new JobCardItemViewModel();
                // Items with no ProductId are skipped, matching the filter used when saving.
                if (!string.IsNullOrWhiteSpace(item.ProductId))
                {
                    item.Copy(serviceItemViewModel);
                    ServiceItems.Add(serviceItemViewModel);
                }
            }
            // The initial total covers every stored item, with no filter applied, unlike
            // RecalculateTotal.
            TotalAmount = customerVisit.ServiceItems.Sum(s => s.TotalPriceIncludingTax);
            // Technicians named on the visit are marked selected by id; every other loaded
            // technician is listed unselected.
            PopulateMultipleTechnicians(customerVisit.VehicleServiceDetails.Technicians);
            foreach (var img in customerVisit.VehicleServiceDetails.ImageUrls)
            {
                Images.Add(img);
            }
            // Rebuilding the filtered view is what makes the loaded lines appear in FilteredItems.
            // Before this they were only in ServiceItems.
            RaiseFilteredItemsChanged();

            // ToLocalTime treats a value of Unspecified kind as UTC. The seconds are then cut, so
            // 10:30:45 becomes 10:30:00.
            var dateTime = customerVisit.VehicleServiceDetails.PromisedDateTime.ToLocalTime();
            // auto dropback is creating a proble in android. replacing the default times with second = 0.
            PromisedDateTime = dateTime.AddSeconds(-dateTime.Second);
            JobCardDoneBy = customerVisit.VehicleServiceDetails.JobCardDoneBy;
            JobInspectionBy = customerVisit.VehicleServiceDetails.JobInspectionBy;
            // The advisor is matched from the loaded list, which Initialize fills; if that list is
            // not loaded yet the selection stays null.
            SelectedServiceAdvisor = ServiceAdvisors?.FirstOrDefault(v => v.Id == customerVisit.VehicleServiceDetails.TechnicianId);
            TechnicianName = customerVisit.VehicleServiceDetails.TechnicianName;

            // Job types are ticked by exact description match, so a stored type that is not in
            // this list is not ticked and is left out of the next save.
            foreach (var job in JobTypes)
            {
                job.IsChecked = customerVisit.VehicleServiceDetails.JobTypes.Contains(job.Description);
            }

            foreach (var item in InventoryItems)
            {
                // An inventory item counts as checked by name, and its comment comes from the
                // first record with that name.
                item.IsChecked = customerVisit.VehicleServiceDetails.InventoryData.Any(x => x.Name == item.Description);
                item.AdditionalInfo = customerVisit.VehicleServiceDetails.InventoryData.Where(x => x.Name == item.Description).Select(x => x.AdditionalData).FirstOrDefault();
            }

            // Stored start and end locations are kept so a save sends them back. Checkout later
            // replaces the end location for an existing visit.
            _serviceStartLocation = customerVisit.ServiceLocations?.FirstOrDefault(s => s.ServiceLocationType == ServiceLocationTypes.ServiceStartLocation);
            _serviceEndLocation = customerVisit.ServiceLocations?.FirstOrDefault(s => s.ServiceLocationType == ServiceLocationTypes.ServiceEndLocation);

            // The check runs here and again at the end of OnNavigatedTo, once the pass and barcode
            // steps are done.
            CheckDetailsFilled();
        }

        private void PopulateMultipleTechnicians(List<Technicians> selectedTechnicians = null)
        {
            // Rows are appended for each loaded technician, named by first name. A row is selected
            // only when its id appears in the given list.
            if(_techniciansList != null)
            {
                foreach (var technician in _techniciansList)
                {
                    if (selectedTechnicians != null && selectedTechnicians.Any(t => t.Id == technician.Id))
                    {
                        Technicians.Add(new ViewModels.Base.TechnicianViewModel
                        {
                            TechnicianId = technician.Id,
                            TechnitianName = technician.FirstName,
                            Status = string.Empty,
                            IsSelected = true
                        });
                    }
                    else
                    {
                        Technicians.Add(new ViewModels.Base.TechnicianViewModel
                        {
                            TechnicianId = technician.Id,
                            TechnitianName = technician.FirstName,
                            Status = string.Empty,
                            IsSelected = false
                        });
                    }
                }
            }
        }

        async Task<bool> IsPromisedDateTimeValid()
        {
            // A promised time in the past is refused for new job cards but allowed while editing a
            // visit.
            if (PromisedDateTime < DateTime.Now && (!IsVisitEdit))
            {
                await UserDialogs.Instance
                                 .AlertAsync(AppMessages.AlertPromisedDate, AppResources.StringInfo, AppResources.StringOK);
                return false;
            }

            return true;
        }

        private async void SaveVisit()
        {
            // This guards against a second tap while a save is still running.
            if (!CanNavigate) return;
            CanNavigate = false;
            try
            {
                var isValid = await IsPromisedDateTimeValid();
                if (!isValid)
                {
                    CanNavigate = true;
                    return;
                }
                UserDialogs.Instance.ShowLoading();
                // A null response shows nothing and leaves the page open. The finally block clears
                // the spinner and releases the lock.
                var response = await SaveVisitDetails();

                if (response != null)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.JobcardSavedMessage, AppResources.StringInfo, AppResources.StringOK);
                    UserDialogs.Instance.HideLoading();
                    // The page above is told which visit changed so it can refresh.
                    await NavigationService.GoBackAsync(new NavigationParameters
                    {
                        { "VisitIds", new List<string> { response.CustomerVisit.Id } },
                        { "RefreshVisits", true },
                        { "FromJobcard", true }
                    });
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message, null);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                // CanNavigate is restored on every path, including after the page has gone back
                // and on the early return for an invalid promised time.
                CanNavigate = true;
            }
        }

        void DateChanged()
        {
            // When there is no visit, only the part before || is safe. If that part is false the
            // code goes on to read _visit.VehicleServiceDetails, which needs _visit to be set.
            if ((_visit == null && ((_nextServiceInDays > 0) || (NextServiceInDays != 60))) || (NextServiceInDays != _visit.VehicleServiceDetails.NextServiceInDays))
            {
                // The next service date is always counted from today; for example 60 days from 1
                // March is 30 April, whatever date was stored on the visit.
                _nextServiceDate = DateTime.Now.AddDays(_nextServiceInDays);
                // Only the field is written and the change raised directly, so the NextServiceDate
                // setter and its own DateChanged call do not run again.
                RaisePropertyChanged(nameof(NextServiceDate));
            }
        }
        void CloseInvoice()
        {
            CanNavigate = false;

            // Hides the popup and the web view and empties the HTML, so a later ViewInvoice starts
            // from fresh content.
            ShowPopup = false;
            IsWebviewVisible = false;
            WebContent = string.Empty;

            CanNavigate = true;
        }

        /// <summary>
        /// NextServiceOn is recomputed from today on every save, not taken from NextServiceDate.
        /// </summary>
        private VehicleServiceDetails GetServiceDetails() => new VehicleServiceDetails
        {
            PromisedDateTime = this.PromisedDateTime,
            JobCardDoneBy = this.JobCardDoneBy,
            TechnicianName = SelectedServiceAdvisor?.UserName,
            TechnicianId = SelectedServiceAdvisor?.Id,
            JobInspectionBy = this.JobInspectionBy,
            CustomerRequest = this.Remarks,
            NextServiceInDays = _nextServiceInDays,
            NextServiceOn = DateTime.Now.AddDays(_nextServiceInDays),
            JobTypes = JobTypes.Where(x => x.IsChecked).Select(x => x.Description).ToList(),
            InventoryData = InventoryItems.Where(x => x.IsChecked).Select(x => new InventoryItemData()
            {
                Name = x.Description,
                AdditionalData = x.AdditionalInfo,
            }).ToList(),
            Technicians = Technicians.Where(x => x.IsSelected).Select(x => new Technicians()
            {
                Id = x.TechnicianId,
                Name = x.TechnitianName,
                Status = string.Empty
            }).ToList(),
            ImageUrls = this.Images.ToList(),
            CustomerSignatureUrl = this.CustomerSignatureUrl
        };

        private async void ViewInvoice()
        {
            CanNavigate = false;
            // Only lines with a ProductId are sent, the same filter SaveVisitDetails uses. A card
            // with no such lines gets an alert and no request.
            var serviceItems = ServiceItems?
                                .Select(x => (ServiceItem)x)
                                .Where(x => x != null && !string.IsNullOrEmpty(x.ProductId)).ToList();
            if (serviceItems == null || !serviceItems.Any())
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.AlertAddItems, AppResources.StringAlerts, AppResources.StringOK);
                CanNavigate = true;
                return;
            }

            try
            {
                // Without a loaded visit, _customer must be set or this line throws.
                var provisionalInvoice = await Helpers.ProvisionalInvoiceHelper.GenerateProvisionalInvoice(ServiceClient,serviceItems, _visit == null? _customer.Id : _visit.CustomerId, VisitType.Service, _vehicleDetails, GetServiceDetails());

                // The invoice is always asked for as a Service visit, whatever _visitType holds. A
                // blank result leaves the popup closed without a message.
                WebContent = provisionalInvoice;

                if (!string.IsNullOrWhiteSpace(WebContent))
                {
                    ShowPopup = true;
                    IsWebviewVisible = true;
                }
            }
            catch (Exception exception)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                await UserDialogs.Instance.AlertAsync(exception.Message, null);
            }
            finally
            {
                // CanNavigate is set back whether the invoice opened or failed.
                CanNavigate = true;
            }
        }

        async Task<InitiateVisitResponse> SaveVisitDetails()
        {
            if (_visit == null)
            {
                // The start location is captured only on the first save of a new visit.
                _serviceStartLocation = await FetchLocation(ServiceLocationTypes.ServiceStartLocation);
            }
            
            // Year and odometer text that is blank or not a number is saved as 0.
            int.TryParse(Year, out int year);
            // int.TryParse with the default integer style takes no group separators, so an
            // odometer entry of "12,500" is saved as 0.
            int.TryParse(KmDriven, out int kmDriven);
            int.TryParse(KmDrivenOut, out int kmDrivenOut);

            // BookingRef reuses the visit view model's reference or gets a fresh GUID, so the
            // reference stays stable once a save has set that view model. CustomerId tries the
            // visit, then the pass, then the stored customer, and last the business id joined to
            // the branch id.
            var request = new InitiateVisitRequest
            {
                BookingRef = _customerVisitViewModel?.BookingRef ?? Guid.NewGuid().ToString(),
                VisitId = _customerVisitViewModel?.Id,
                BusinessId = App.BusinessEntityConfiguration.Id,
                CustomerId = _visit == null? (_customerViewModel == null? (_customer?.Id ?? App.BusinessEntityConfiguration.BusinessId + App.Branch.BranchId):_customerViewModel.CustomerId): _visit.CustomerId,
                Comments = Remarks,
                PaymentMethod = PaymentMethodTypes.Provisional,
                DeletedImages = _deletedImages,
                ServiceItems = ServiceItems?
                                .Select(x => (ServiceItem)x)
                                .Where(x => x != null && !string.IsNullOrEmpty(x.ProductId)).ToList(),
                VisitStatus = _visit == null ? string.Empty : _visit.Status,
                VisitType = this._visitType,
                UpdateVisit = IsVisitEdit,
                AdditionalData = new AdditionalVisitData
                {
                    CustomerEmailId = Mask ? (_visit == null ? _customerViewModel.EmailId : _visit.CustomerEmailId) : Email,
                    CustomerMobileNumber = Mask ? (_visit == null ? _customerViewModel.MobileNumber : _visit.CustomerMobileNumber) : PhoneNumber,
                    CustomerTaxId = CustomerTaxId,
                    CustomerAddress = CustomerAddress,
                    VehicleDetails = new VehicleDetails
                    {
                        Number = VehicleNumber,
                        VehicleType = (App.Branch.VehicleType == VehicleTypes.None) ? VehicleTypes.FourWheeler : App.Branch.VehicleType,
                        Make = VehicleBrand ?? string.Empty,
                        Model = VehicleModel ?? string.Empty,
                        Color = VehicleColor ?? string.Empty,
                        Year = year,
                        OwnerContactNo = OwnerContactNo ?? string.Empty,
                        EngineNumber = EngineNumber ?? string.Empty,
                        ChassisNumber = ChassisNumber ?? string.Empty,
                        FuelLevel = FuelLevel,
                        FuelType = FuelType ?? string.Empty,
                        KmDriven = kmDriven,
                        KmDrivenOut = kmDrivenOut,
                        AverageMileage = AverageMileage ?? string.Empty,
                        TyreCondition = TyreCondition ?? string.Empty,
                        VehicleInsuranceDetails = _vehicleDetails?.VehicleInsuranceDetails
                    },
                    ServiceDetails = GetServiceDetails(),
                    ServiceStartLocation = _serviceStartLocation,
                    ServiceEndLocation = _serviceEndLocation,
                    JobCardDoneBy = JobCardDoneBy
                },
                VisitIdForJobCard = (_customerVisitViewModel == null)? _visitId : string.Empty
            };

            // The whole card goes to the server in one request. UpdateVisit carries IsVisitEdit,
            // VisitStatus repeats the loaded status or is empty for a new visit, and the vehicle
            // type comes from the branch, with None sent as FourWheeler, rather than from the
            // loaded vehicle.
            var response = await ServiceClient.PostAsync<InitiateVisitRequest, InitiateVisitResponse>
                            (MethodOperations.Select, "Post", "{0}/Customer/InitiateVisit",
                            request, LocalSettings.DeviceInfo.Token);

            if (response != null)
            {
                // After a save the visit and pass from the server replace the local copies, so
                // later saves update that visit instead of making a new one.
                _visit = response.CustomerVisit;
                _customerViewModel = new CustomerViewModel(response.CustomerPass);
                _customerVisitViewModel = new CustomerVisitViewModel(response.CustomerVisit);

                // _pass is set only here, so Checkout always passes a pass built from the latest
                // save response.
                _pass = response.CustomerPass;
            }

            // A null response is returned as it is. OpenJobcard, ViewInsuranceEstimate and
            // Checkout carry on without checking it and read _visit straight after.
            return response;
        }

        private async void ScanBarcode()
        {
            if (Xamarin.Essentials.DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                // On a desktop device the scan command does nothing.
                return;
            }

            // With a handheld scanner turned on, scanning in the app does nothing; the scanner
            // supplies the input instead.
            if (!Preferences.Get("HandheldScanner", false))
            {
                var permission = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                if (permission != PermissionStatus.Granted)
                {
                    permission = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                }

                if (permission != PermissionStatus.Granted)
                {
                    // A refused permission ends silently here, while TakePhoto shows an alert in
                    // the same case.
                    return;
                }

                // When the page is returned to, OnNavigatedTo reads any Barcode parameter and
                // looks it up.
                await NavigationService.NavigateAsync("BarcodePage");
            }
        }

        private async void ShowJobCard()
        {
            // The check is == false, so a null item list skips this alert and goes on.
            if (ServiceItems?.Any() == false)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcardProceedings, AppResources.StringInfo, AppResources.StringOK);
                return;
            }
            await OpenJobcard(false);
        }

        async Task OpenJobcard(bool estimate)
        {
            try
            {
                // The visit is saved first so the web job card shows the current data, and this
                // also gives a new visit its id.
                await SaveVisitDetails();

                // m=1 asks for a masked printout when customer details are masked.
                var safePrinting = Mask ? 1 : 0;
                var culture = CountryHelper.GetCulture(App.Branch.CountryCode);
                // _visit is read after the save, so its ids come from the latest response. The
                // estimate flag is true from ShareRegularEstimate and false from ShowJobCard, and
                // the culture follows the branch country.
                await Browser.OpenAsync(new Uri($"{Utils.GetServiceUrl()}/home/JobCard?culture={culture}&bid={App.BusinessEntityConfiguration.Id}&cid={_visit.CustomerId}&vid={_visit.Id}&estimate={estimate}&m={safePrinting}"), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception exception)
            {
                // Any failure, including a failed save or a null _visit, ends here with the
                // exception text in the alert.
                await UserDialogs.Instance.AlertAsync("Unable to Open Browser. Please try again. " + exception.Message, AppResources.StringError, AppResources.StringOK);
            }
            // The estimate options are closed after either outcome. The early return for an empty
            // card in the calling commands leaves them open.
            CloseEstimateOptions();
        }

        void CloseEstimateOptions()
        {
            // This also clears ShowPopup, so any other content using the shared overlay flag
            // closes with the options.
            ShowPopup = ShowShareEstimateOptions = false;
        }

        async void ViewInsuranceEstimate()
        {
            if (ServiceItems?.Any() == false)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcardProceedings, AppResources.StringInfo, AppResources.StringOK);
                return;
            }

            try
            {
                // An insurance estimate needs a policy number and an expiry date that has not
                // passed.
                if (string.IsNullOrWhiteSpace(_vehicleDetails.VehicleInsuranceDetails.PolicyNumber) ||
                    _vehicleDetails.VehicleInsuranceDetails.ExpiryDate < DateTime.Now)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorInsuranceDetails, AppResources.StringInfo, AppResources.StringOK);
                    return;
                }

                // The visit is saved only after the insurance check passes, so a refused estimate
                // writes nothing to the server.
                await SaveVisitDetails();

                var safePrinting = Mask ? 1 : 0;
                var culture = CountryHelper.GetCulture(App.Branch.CountryCode);
                // Unlike the job card link, no estimate flag is sent; the page path picks the
                // insurance estimate.
                await Browser.OpenAsync(new Uri($"{Utils.GetServiceUrl()}/home/InsuranceEstimate?culture={culture}&bid={App.BusinessEntityConfiguration.Id}&cid={_visit.CustomerId}&vid={_visit.Id}&m={safePrinting}"), BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception exception)
            {
                await UserDialogs.Instance.AlertAsync("Unable to Open Browser. Please try again. " + exception.Message, AppResources.StringError, AppResources.StringOK);
            }

            CloseEstimateOptions();
        }

        private async void ShowEstimate()
        {
            try
            {
                // An empty card returns without any message, unlike the job card and share
                // commands, which alert.
                if (ServiceItems == null || ServiceItems.Count == 0)
                {
                    return;
                }

                if (_customerVisitViewModel == null)
                {
                    // When there is no visit view model, the loaded visit, or a blank one, is
                    // wrapped, and its ServiceItems are replaced with the current lines.
                    var customerVisit = _visit == null ? new CustomerVisit() : _visit;
                    customerVisit.ServiceItems = ServiceItems?.Select(x => (ServiceItem)x).ToList();
                    _customerVisitViewModel = new CustomerVisitViewModel(customerVisit);
                }

                // The estimate always shows the current items, even for a visit that was already
                // loaded.
                _customerVisitViewModel.ServiceItems = ServiceItems?.Select(x => (ServiceItem)x).ToList();

                if (ServiceItems != null && ServiceItems.Any())
                {
                    // Spend and Tax are rounded to 2 places; for example lines of 100 at 18% and
                    // 50 at 5% give a Spend of 150.00 and a Tax of 20.50.
                    _customerVisitViewModel.Spend = Math.Round(ServiceItems.Sum(x => x.TotalPrice), 2);
                    _customerVisitViewModel.Tax = Math.Round(ServiceItems.Sum(x => x.TotalPrice * (x.TaxPercent / 100)), 2);
                }

                // The estimate page gets the same Visit key this page reads, so it receives a
                // visit view model with the current totals.
                await NavigationService.NavigateAsync("VisitDetailsPage", new NavigationParameters
                {
                    { "Visit", _customerVisitViewModel }
                });
            }
            catch (Exception)
            {
            }
        }

        private void ShareEstimate()
        {
            // This only opens the option popup. CloseEstimateOptions hides it again, and
            // OpenJobcard and ViewInsuranceEstimate call that when they reach the end.
            ShowPopup = true;
            ShowShareEstimateOptions = true;
        }

        private async void ShareRegularEstimate()
        {
            if (ServiceItems?.Any() == false)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcardProceedings, AppResources.StringInfo, AppResources.StringOK);
                return;
            }

            // Reuses the job card flow in estimate mode, so the visit is saved before the browser
            // opens.
            await OpenJobcard(true);
        }

        private async void ShareVehicleImages()
        {
            try
            {
                CanNavigate = false;
                UserDialogs.Instance.ShowLoading();

                // The check reads the visit's stored image list rather than Images, so photos
                // added in this session do not enable sharing by themselves.
                if (_visit != null && _visit.VehicleServiceDetails.ImageUrls.Any())
                {

                    // A blank customer name falls back to a generic greeting.
                    var userName = !string.IsNullOrWhiteSpace(_visit.CustomerName) ? _visit.CustomerName : AppResources.StringCustomer;
                    var message = new System.Text.StringBuilder();
                    message.Append(AppResources.StringDear + " " + userName + ",");
                    message.AppendLine("");
                    message.AppendLine("");
                    message.AppendLine(string.Format(AppResources.StringShareImages, App.BusinessEntityConfiguration.CompanyName));
                    message.AppendLine("");
                    // The link uses a fixed culture tag rather than the branch culture used by the
                    // job card links.
                    message.AppendLine(Utils.GetServiceUrl() + "/home/VehicleImages?culture=en-IN&bid=" + App.BusinessEntityConfiguration.Id + "&cid=" + _visit.CustomerId + "&vid=" + _visit.Id);

                    await Xamarin.Essentials.Share.RequestAsync(new ShareTextRequest
                    {
                        Title = AppResources.StringShareItem,
                        Subject = AppResources.StringJobCard,
                        Text = message.ToString()
                    });
                }
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync("Unable to share the details. Please try again. " + exception.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                // The spinner stays up while the share sheet is awaited and is cleared here on
                // every path, together with the lock.
                UserDialogs.Instance.HideLoading();

                CanNavigate = true;
            }
        }

        private async void Checkout()
        {
            try
            {
                // Checkout takes no CanNavigate lock and runs the promised-time check before the
                // empty-items check.
                var isValid = await IsPromisedDateTimeValid();
                if (!isValid)
                {
                    CanNavigate = true;
                    return;
                }
                if (ServiceItems?.Any() == false)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcardProceedings, AppResources.StringInfo, AppResources.StringOK);
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                if (_visit != null)
                {
                    // The end location is captured only for an existing visit, before the final
                    // save.
                    _serviceEndLocation = await FetchLocation(ServiceLocationTypes.ServiceEndLocation);
                }

                // The save result is not checked, so the payment page opens with whatever _visit
                // and _pass hold afterwards.
                await SaveVisitDetails();

                // Payment receives a pass view model from the save response, all current lines
                // without the ProductId filter, the visit, and the edit and checkout flags.
                await NavigationService.NavigateAsync("PaymentPage", new NavigationParameters
                {
                    { "Pass", new CustomerViewModel(_pass) },
                    { "ServiceItems", ServiceItems?.Select(x => (ServiceItem)x).ToList() },
                    { "Visit", _visit },
                    { "IsVisitEdit", _isVisitEdit },
                    { "SentFromSelectCheckout", _fromSelectCheckout }
                });
            }
            catch (Exception exception)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(exception);
                    await UserDialogs.Instance.AlertAsync(exception.Message, null);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        private void AddSelectedProduct(List<Product> productList, decimal quantity = 1, bool isAnonymous = false)
        {
            foreach (var product in productList)
            {
                // Products are keyed by ProductId, so adding the same product twice leaves the
                // existing line and its quantity as they were.
                if (!ServiceItems.Any(x => x.ProductId == product.Id))
                {
                    // Quantity goes through the unit-based adjustment, but tax and line total use
                    // the raw quantity. For example, price 200, quantity 2 and 18% give a total of
                    // 400.00 and tax of 72. Sequence is the count plus one when the line is added,
                    // and lines are not renumbered when others are removed.
                    var serviceItem = new JobCardItemViewModel
                    {
                        Cost = product.Cost,
                        Description = product.ShortDesc,
                        ProductHSN = product.HSN,
                        ProductClass = product.Class,
                        ProductCode = product.Code,
                        ProductDepartment = product.Department,
                        ProductFineline = product.Fineline,
                        ProductId = product.Id,
                        Quantity = Utils.UpdateQuantityBasedOnUnit(product.MeasuringUnit, quantity),
                        RetailPrice = product.RetailPrice,
                        MeasuringUnit = product.MeasuringUnit,
                        Service = product.Service,
                        Labour = product.Labour,
                        Material = product.IsMaterial,
                        ServiceTime = product.ServiceTime,
                        Sequence = ServiceItems.Count + 1,
                        TaxPercent = product.TaxPercent,
                        TaxAmount = product.Price * quantity * (product.TaxPercent / 100),
                        TotalPrice = Math.Round(product.Price * quantity, 2),
                        Price = product.Price,
                        IsAnonymous = isAnonymous
                    };
                    ServiceItems.Add(serviceItem);

                    // Each of the three branches adds the item to FilteredItems, so a new item is
                    // shown whatever filter is active until RaiseFilteredItemsChanged rebuilds the
                    // list.
                    if (!product.Service && ProductsOnly)
                    {
                        FilteredItems.Add(serviceItem);
                    }
                    else if (product.Service && product.IsMaterial == MaterialsOnly)
                    {
                        FilteredItems.Add(serviceItem);
                    }
                    else
                    {
                        FilteredItems.Add(serviceItem);
                    }
                }
                // The total is recalculated inside the loop, once per product, so it is current
                // even when the list has several entries.
                RecalculateTotal();
            }
            CheckDetailsFilled();
        }

        private async void SearchService()
        {
            // Product lookup opens the same page as SearchProduct. OnNavigatedTo adds any
            // ProductList parameter it receives when the page is returned to.
            await NavigationService.NavigateAsync("ProductLookupPage");
        }

        private async void SearchProduct()
        {
            await NavigationService.NavigateAsync("ProductLookupPage");
        }

        void RemoveServiceItem(JobCardItemViewModel serviceItem)
        {
            // The view is rebuilt before the total is worked out, so the total covers only the
            // filtered lines that remain.
            ServiceItems.Remove(serviceItem);
            RaiseFilteredItemsChanged();
            RecalculateTotal();
        }

        void IncreaseQuantity(JobCardItemViewModel serviceItem)
        {
            // There is no upper limit; each tap adds one to TotalQuantity and reprices the line.
            serviceItem.TotalQuantity++;
            RecalculatePrice(serviceItem);
        }

        void DecreaseQuantity(JobCardItemViewModel serviceItem)
        {
            // Decrease stops at 1, so a line cannot reach zero or go negative from this button; a
            // line is removed only through delete.
            if (serviceItem.TotalQuantity > 1)
            {
                serviceItem.TotalQuantity--;
            }
            // The line is repriced even when the quantity stayed at 1.
            RecalculatePrice(serviceItem);
        }

        void RecalculatePrice(JobCardItemViewModel serviceItem)
        {
            // Line total is unit price times Quantity, rounded to 2 places; for example 3 ×
            // 149.995 gives 449.99 after rounding from 449.985. The +/- buttons change
            // TotalQuantity and the value used here is Quantity, so whatever ties the two together
            // lives in JobCardItemViewModel.
            serviceItem.TotalPrice = Math.Round(serviceItem.Price * serviceItem.Quantity, 2);
            // RecalculatedTotalPrice is kept equal to the rounded line total.
            serviceItem.RecalculatedTotalPrice = serviceItem.TotalPrice;
            // Tax is worked out from the rounded line total and rounded again; for example 449.99
            // at 18% gives 81.00 from 80.9982.
            serviceItem.TaxAmount = Math.Round(serviceItem.TotalPrice * (serviceItem.TaxPercent / 100), 2);
            // The line's tax-inclusive figures are refreshed before the grand total reads
            // TotalPriceIncludingTax, so the sum uses the new values.
            serviceItem.RefreshPriceAndTotalPriceInclusiveOfTax();
            // The grand total is recomputed on every line change so the displayed amount follows
            // each edit.
            RecalculateTotal();
        }

        void RecalculateTotal()
        {
            // The total adds up only the rows now in FilteredItems, so with a filter on it shows
            // the sum of the visible category, not the whole job card. An empty filtered list
            // gives 0.
            TotalAmount = FilteredItems.Any() ? FilteredItems.Sum(s => s.TotalPriceIncludingTax) : 0;
        }

        void RaiseFilteredItemsChanged()
        {
            var items = new List<JobCardItemViewModel>();
            if (ProductsOnly)
            {
                // The product filter excludes materials, and so does the service filter, so each
                // item lands in exactly one of the product, service and material views.
                items = ServiceItems?.Where(x => !x.Service && !x.Material).OrderBy(x => x.Sequence).ToList();
            }
            else if (ServicesOnly)
            {
                items = ServiceItems?.Where(x => x.Service && !x.Material).OrderBy(x => x.Sequence).ToList();
            }
            else if (MaterialsOnly)
            {
                items = ServiceItems?.Where(x => x.Material).OrderBy(x => x.Sequence).ToList();
            }
            else
            {
                // With no filter flag set, every item is shown in ServiceItems order rather than
                // by Sequence.
                items = ServiceItems?.ToList();
            }

            // The list is cleared and refilled in place instead of replaced, so bindings to the
            // FilteredItems instance stay attached.
            FilteredItems.Clear();
            // The flag checks run in order, so if more than one filter flag is true the first one
            // wins.
            foreach (var item in items)
            {
                FilteredItems.Add(item);
            }
            // The check runs again because the items-or-remarks rule depends on ServiceItems,
            // which the callers may have just changed.
            CheckDetailsFilled();
        }

        void EditQuantity(JobCardItemViewModel serviceItem)
        {
            CanNavigate = false;
            _selectedServiceItem = serviceItem;
            // The keypad starts from the current TotalQuantity. ShowKeypad is toggled, so a second
            // edit tap closes the keypad while the selected item stays set.
            KeypadValue = serviceItem.TotalQuantity.ToString();
            _quantityEntry = true;
            _priceEntry = false;
            ShowKeypad = !ShowKeypad;
            ShowShortCut = false;
            CanNavigate = true;
        }

        void EditPrice(JobCardItemViewModel serviceItem)
        {
            CanNavigate = false;
            _selectedServiceItem = serviceItem;
            KeypadValue = serviceItem.Price.ToString();
            ShowKeypad = !ShowKeypad;
            _quantityEntry = false;
            _priceEntry = true;
            // The shortcut row is shown only for price entry; quantity entry hides it.
            ShowShortCut = true;
            CanNavigate = true;
        }

        void ChangeQuantity(decimal quantity)
        {
            // A keypad quantity of zero or less, including text that does not parse and becomes 0,
            // is ignored and the old quantity stays.
            if (_selectedServiceItem != null && quantity > 0)
            {
                _selectedServiceItem.TotalQuantity = quantity;
                RecalculatePrice(_selectedServiceItem);
            }
            // The selected item is cleared even when the value was rejected, so the next keypad OK
            // does nothing until another item is opened for editing.
            _selectedServiceItem = null;
        }

        void ChangePrice(decimal price)
        {
            if (_selectedServiceItem != null)
            {
                // Price is written through ItemPrice while RecalculatePrice reads Price; a price
                // of 0, including one parsed from bad input, is accepted.
                _selectedServiceItem.ItemPrice = price;
                RecalculatePrice(_selectedServiceItem);
            }
            _selectedServiceItem = null;
        }

        void KeypadAction(string action)
        {
            // "OK" and "Clear" are command words; any other action string is appended to the
            // current value as a typed character.
            if (action.Equals("OK"))
            {
                if (!string.IsNullOrWhiteSpace(KeypadValue))
                {
                    // Both flags are tested on their own, but EditQuantity and EditPrice set only
                    // one, so a single change runs. For example, "2.5" in quantity mode sets
                    // TotalQuantity to 2.5.
                    if (_quantityEntry)
                    {
                        // decimal.TryParse uses the current culture, so the decimal separator
                        // typed on the keypad has to match the device culture or the value becomes
                        // 0.
                        var quantity = decimal.TryParse(KeypadValue, out var qty) ? qty : 0;
                        ChangeQuantity(quantity);
                    }
                    if (_priceEntry)
                    {
                        var price = decimal.TryParse(KeypadValue, out var value) ? value : 0;
                        ChangePrice(price);
                    }
                }
                ShowKeypad = false;
                // After OK the keypad goes back to "0" so the next edit does not start from the
                // old value.
                KeypadValue = "0";
                return;
            }

            if (action.Equals("Clear"))
            {
                KeypadValue = "";
                return;
            }

            try
            {
                // A lone "." is replaced by the next key, so "." followed by "5" gives "5", not
                // ".5".
                var newValue = KeypadValue == "." ? action : KeypadValue + action;
                // A candidate that does not parse as a number resets the entry to "0" instead of
                // keeping the last valid text.
                if (!double.TryParse(newValue, out var number))
                {
                    // For example, "1.2" followed by "." gives "1.2.", which fails to parse where
                    // "." is the decimal separator, so the entry resets to "0".
                    KeypadValue = "0";
                }
                else
                {
                    KeypadValue = newValue;
                }
            }
            catch
            {
                KeypadValue = "0";
            }
        }

        void CheckDetailsFilled()
        {
            // With masking on, the phone and email hold masked text that would not pass the
            // patterns, so their checks are skipped.
            var isPhoneValid = Mask || (!string.IsNullOrWhiteSpace(PhoneNumber) && Regex.IsMatch(PhoneNumber, _phoneNumberRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)));
            // Email and tax id are optional: an empty value counts as valid and only a non-empty
            // one is matched against its pattern.
            var isEmailValid = Mask || string.IsNullOrWhiteSpace(Email) || Regex.IsMatch(Email, _emailRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));
            var isTaxIdValid = string.IsNullOrWhiteSpace(CustomerTaxId) || Regex.IsMatch(CustomerTaxId, _gstRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));

            // Each regex runs with a 250 ms timeout, so a pattern that takes too long throws
            // RegexMatchTimeoutException instead of stalling the UI.
            IsDetailsFilled = isPhoneValid
                && isEmailValid
                && isTaxIdValid
                && !string.IsNullOrWhiteSpace(Name)
                && !string.IsNullOrWhiteSpace(VehicleNumber)
                && !string.IsNullOrWhiteSpace(VehicleBrand)
                && !string.IsNullOrWhiteSpace(VehicleModel)
                && !string.IsNullOrWhiteSpace(FuelType)
                && (ServiceItems?.Any() == true || !string.IsNullOrWhiteSpace(Remarks))
                && !string.IsNullOrWhiteSpace(JobCardDoneBy)
                && (string.IsNullOrWhiteSpace(EngineNumber) || Regex.IsMatch(EngineNumber, _alphaNumericRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                && (string.IsNullOrWhiteSpace(ChassisNumber) || Regex.IsMatch(ChassisNumber, _alphaNumericRegex, RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250)))
                && (!IsOdometerMandatory || (int.TryParse(KmDriven, out var km) && km > 0))
                && (string.IsNullOrWhiteSpace(CustomerSignatureUrl) || CustomerSignatureUrl.StartsWith("https"));
        }

        #region Properties

        public string SearchText
        {
            get => _searchText;
            // Every change of the search text also reruns CheckDetailsFilled, though that check
            // does not read it.
            set => SetProperty(ref _searchText, value, CheckDetailsFilled);
        }

        public string PhoneNumber
        {
            get => _phoneNumber;
            set => SetProperty(ref _phoneNumber, value, CheckDetailsFilled);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value, CheckDetailsFilled);
        }

        public string CustomerTaxId
        {
            get => _customerTaxId;
            set
            {
                SetProperty(ref _customerTaxId, value, CheckDetailsFilled);
                // ValidateGST depends on the tax id, so its change is raised after every set, even
                // when SetProperty found the value unchanged; Email does the same for
                // ValidateEmail.
                RaisePropertyChanged(nameof(ValidateGST));
            }
        }

        public string CustomerAddress
        {
            get => _customerAddress;
            set => SetProperty(ref _customerAddress, value, CheckDetailsFilled);
        }

        public string OriginalAddress
        {
            get => _originalAddress;
            // Holds the address as loaded. CustomerAddress is the editable copy that gets saved,
            // and nothing in this class compares the two.
            set => SetProperty(ref _originalAddress, value);
        }

        public string Email
        {
            get => _email;
            set
            {
                SetProperty(ref _email, value, CheckDetailsFilled);
                RaisePropertyChanged(nameof(ValidateEmail));
            }
        }

        public string VehicleBrand
        {
            get => _vehicleBrand;
            set => SetProperty(ref _vehicleBrand, value, CheckDetailsFilled);
        }

        public string VehicleModel
        {
            get => _vehicleModel;
            set => SetProperty(ref _vehicleModel, value, CheckDetailsFilled);
        }

        public string VehicleColor
        {
            get => _vehicleColor;
            set => SetProperty(ref _vehicleColor, value);
        }

        public bool IsFourWheeler
        {
            get => _isFourWheeler;
            set => SetProperty(ref _isFourWheeler, value);
        }

        public int NextServiceInDays
        {
            get => _nextServiceInDays;
            // Changing the day count runs DateChanged, which recomputes NextServiceDate from
            // today.
            set => SetProperty(ref _nextServiceInDays, value, DateChanged);
        }

        public DateTime NextServiceDate
        {
            get => _nextServiceDate;
            // Setting the date also runs DateChanged, and that can overwrite the date with today
            // plus the day count, so a date picked directly may not stick.
            set => SetProperty(ref _nextServiceDate, value, DateChanged);
        }

        public string FuelType
        {
            get => _fuelType;
            set => SetProperty(ref _fuelType, value, CheckDetailsFilled);
        }

        public string VehicleNumber
        {
            get => _vehicleNumber;
            set => SetProperty(ref _vehicleNumber, value, CheckDetailsFilled);
        }

        public string KmDriven
        {
            get => _kmDriven;
            set => SetProperty(ref _kmDriven, value, CheckDetailsFilled);
        }
        public string ChassisNumber
        {
            get => _chassisNumber;
            set => SetProperty(ref _chassisNumber, value, CheckDetailsFilled);
        }
        public string EngineNumber
        {
            get => _engineNumber;
            set => SetProperty(ref _engineNumber, value, CheckDetailsFilled);
        }
        public string Remarks
        {
            get => _remarks;
            set => SetProperty(ref _remarks, value, CheckDetailsFilled);
        }

        public int LayoutHeight
        {
            get => _layoutHeight;
            set => SetProperty(ref _layoutHeight, value);
        }

        public bool ProductsOnly
        {
            get => _productsOnly;
            // Changing a filter flag does not rebuild the list by itself; CommandFilterChanged
            // runs RaiseFilteredItemsChanged for that.
            set => SetProperty(ref _productsOnly, value);
        }

        public bool ServicesOnly
        {
            get => _servicesOnly;
            set => SetProperty(ref _servicesOnly, value);
        }

        public bool MaterialsOnly
        {
            get => _materialsOnly;
            set => SetProperty(ref _materialsOnly, value);
        }

        public bool AllItems
        {
            get => _allItems;
            set => SetProperty(ref _allItems, value);
        }

        /// <summary>
        /// A view over ServiceItems that holds the same line objects, so edits to a line show in
        /// both. RecalculateTotal sums only this list.
        /// </summary>
        ObservableCollection<JobCardItemViewModel> _filteredItems = new ObservableCollection<JobCardItemViewModel>();
        public ObservableCollection<JobCardItemViewModel> FilteredItems
        {
            get => _filteredItems;
            set => SetProperty(ref _filteredItems, value);
        }

        /// <summary>
        /// The full set of lines on the card. Saving, the invoice and checkout read this list
        /// rather than the filtered one, and replacing it does not rebuild FilteredItems.
        /// </summary>
        ObservableCollection<JobCardItemViewModel> _serviceItems = new ObservableCollection<JobCardItemViewModel>();
        public ObservableCollection<JobCardItemViewModel> ServiceItems
        {
            get => _serviceItems;
            set => SetProperty(ref _serviceItems, value, CheckDetailsFilled);
        }

        ObservableCollection<CheckSelectItemViewModel> _jobTypes = new ObservableCollection<CheckSelectItemViewModel>();
        /// <summary>
        /// The list is built in the constructor, and PopulateDetails ticks entries from a loaded
        /// visit. Only the ticked descriptions are saved.
        /// </summary>
        public ObservableCollection<CheckSelectItemViewModel> JobTypes
        {
            get => _jobTypes;
            set => SetProperty(ref _jobTypes, value, CheckDetailsFilled);
        }

        ObservableCollection<InventoryCheckSelectitemViewModel> _inventoryItems = new ObservableCollection<InventoryCheckSelectitemViewModel>();
        public ObservableCollection<InventoryCheckSelectitemViewModel> InventoryItems
        {
            get => _inventoryItems;
            set => SetProperty(ref _inventoryItems, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Both the form and SaveVisitDetails read this getter, so a level set to 47 is saved as
        /// 50.
        /// </summary>
        public int FuelLevel
        {
            // Fuel level is read back rounded to the nearest 10, for example 47 gives 50 and 44
            // gives 40, while the stored value stays as set. Math.Round uses banker's rounding, so
            // 45 gives 40 and 55 gives 60.
            get { return ((int)(System.Math.Round(_fuelLevel / 10.0) * 10)); }
            set => SetProperty(ref _fuelLevel, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Stored as text. SaveVisitDetails sends 0 for blank or bad text, and a stored year of 0
        /// shows as "0".
        /// </summary>
        public string Year
        {
            get => _year;
            set => SetProperty(ref _year, value, CheckDetailsFilled);
        }

        public string ScratchHtml
        {
            get => _scratchHtml;
            set => SetProperty(ref _scratchHtml, value, CheckDetailsFilled);
        }

        public string OwnerContactNo
        {
            get => _ownerContactNo;
            set => SetProperty(ref _ownerContactNo, value, CheckDetailsFilled);
        }

        /// <summary>
        /// The constructor takes First() of this list, and a visit with no fuel type does the same,
        /// so the list needs at least one entry.
        /// </summary>
        public List<string> FuelTypes
        {
            get => _fuelTypes;
            set => SetProperty(ref _fuelTypes, value, CheckDetailsFilled);
        }

        public string AverageMileage
        {
            get => _averageMileage;
            set => SetProperty(ref _averageMileage, value, CheckDetailsFilled);
        }

        public string TyreCondition
        {
            get => _TyreCondition;
            set => SetProperty(ref _TyreCondition, value, CheckDetailsFilled);
        }

        /// <summary>
        /// IsPromisedDateTimeValid compares this with the current time before save and checkout.
        /// </summary>
        public DateTime PromisedDateTime
        {
            get => _promisedDateTime;
            set => SetProperty(ref _promisedDateTime, value, CheckDetailsFilled);
        }

        public string JobCardDoneBy
        {
            get => _jobCardDoneBy;
            set => SetProperty(ref _jobCardDoneBy, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Shown from a loaded visit only. The technician name that gets saved comes from
        /// SelectedServiceAdvisor, not from this property.
        /// </summary>
        public string TechnicianName
        {
            get => _technicianName;
            set => SetProperty(ref _technicianName, value, CheckDetailsFilled);
        }

        public string JobInspectionBy
        {
            get => _jobInspectionBy;
            set => SetProperty(ref _jobInspectionBy, value, CheckDetailsFilled);
        }

        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            // IsDetailsFilled triggers CheckDetailsFilled when it changes, and CheckDetailsFilled
            // sets it again; this ends because SetProperty only calls back when the value actually
            // changes.
            set => SetProperty(ref _isDetailsFilled, value, CheckDetailsFilled);
        }

        public bool IsJobCompleted
        {
            get => _isJobCompleted;
            set => SetProperty(ref _isJobCompleted, value, CheckDetailsFilled);
        }

        public bool ShowShareVehicleImages
        {
            get => _showShareVehicleImages;
            set => SetProperty(ref _showShareVehicleImages, value);
        }

        public bool ShowShareEstimateOptions
        {
            get => _showShareEstimateOptions;
            set => SetProperty(ref _showShareEstimateOptions, value);
        }

        /// <summary>
        /// Vehicle photo URLs: loaded ones plus new uploads, minus deletions. Every entry still
        /// here is saved as ImageUrls.
        /// </summary>
        private ObservableCollection<string> _images = new ObservableCollection<string>();
        public ObservableCollection<string> Images
        {
            get => _images;
            set => SetProperty(ref _images, value);
        }

        /// <summary>
        /// Grows for the life of the view model and is sent with every save.
        /// </summary>
        private List<string> _deletedImages = new List<string>();

        public IEnumerable<IEnumerable<Point>> ScratchStrokes
        {
            get => _scratchStrokes;
            set => SetProperty(ref _scratchStrokes, value);
        }

        /// <summary>
        /// These return the same pattern fields CheckDetailsFilled uses, so the view can validate
        /// with identical patterns.
        /// </summary>
        public string PhoneNumberRegex
        {
            get => _phoneNumberRegex;
        }

        public string EmailRegex
        {
            get => _emailRegex;
        }

        public string EmailValidationError
        {
            get => AppMessages.ErrorPleaseEnterValidEmail;
        }

        public string GSTRegex
        {
            get => _gstRegex;
        }

        public string GSTValidationError
        {
            get => AppResources.StringInvalidGSTIN;
        }

        public bool ValidateEmail
        {
            // True once an email is typed. CheckDetailsFilled treats an empty email as valid, so
            // the format rule only matters for non-empty input; ValidateGST works the same way for
            // the tax id.
            get => (!string.IsNullOrEmpty(Email));
        }

        public bool ValidateGST
        {
            get => (!string.IsNullOrEmpty(CustomerTaxId));
        }
        public bool ShowCustomProductEntry
        {
            get => _showCustomProductEntry;
            set
            {
                SetProperty(ref _showCustomProductEntry, value);
            }
        }

        public ViewModels.Base.AnonymousProductViewModel AnonymousProduct
        {
            get => _anonymousProduct;
            set => SetProperty(ref _anonymousProduct, value);
        }
        public bool ShowEnlargedImage
        {
            get => _showEnlargedImage;
            set
            {
                SetProperty(ref _showEnlargedImage, value);
            }
        }

        public string SelectedImage
        {
            get => _selectedImage;
            set => SetProperty(ref _selectedImage, value);
        }

        public ObservableCollection<UserProfile> ServiceAdvisors
        {
            get => _serviceAdvisors;
            set => SetProperty(ref _serviceAdvisors, value);
        }

        /// <summary>
        /// Its UserName and Id are what GetServiceDetails sends as the technician; a null selection
        /// sends neither.
        /// </summary>
        public UserProfile SelectedServiceAdvisor
        {
            get => _selectedServiceAdvisor;
            set => SetProperty(ref _selectedServiceAdvisor, value);
        }
        /// <summary>
        /// Not part of CheckDetailsFilled. A blank or bad value is saved as 0.
        /// </summary>
        public string KmDrivenOut
        {
            get => _kmDrivenOut;
            set => SetProperty(ref _kmDrivenOut, value);
        }
        /// <summary>
        /// Set from the full stored list when a visit loads, and from the filtered list after later
        /// edits.
        /// </summary>
        public decimal TotalAmount
        {
            get => _totalAmount;
            set => SetProperty(ref _totalAmount, value);
        }
        /// <summary>
        /// Set from a loaded visit or a signature upload. CheckDetailsFilled accepts it only when
        /// blank or starting with https.
        /// </summary>
        public string CustomerSignatureUrl
        {
            get => _customerSignatureUrl;
            set => SetProperty(ref _customerSignatureUrl, value, CheckDetailsFilled);
        }

        public bool ShowSignPad
        {
            get => _showSignPad;
            set => SetProperty(ref _showSignPad, value);
        }

        public bool DisplaySignature
        {
            get => _displaySignature;
            set => SetProperty(ref _displaySignature, value);
        }
        /// <summary>
        /// A shared overlay flag used by the sign pad, the enlarged image, the invoice view and the
        /// estimate options. Closing any one of them clears it for all.
        /// </summary>
        public bool ShowPopup
        {
            get => _showPopup;
            set => SetProperty(ref _showPopup, value);
        }

        public bool Mask
        {
            // Set once in Initialize. It masks phone and email when the form is filled, skips
            // their pattern checks, switches which contact values are saved, and sets m=1 on
            // printed links.
            get => _mask;
            set => SetProperty(ref _mask, value);
        }

        public bool IsOdometerMandatory
        {
            get => _isOdometerMandatory;
            set => SetProperty(ref _isOdometerMandatory, value);
        }

        public string KeypadValue
        {
            get => _keypadValue;
            set => SetProperty(ref _keypadValue, value);
        }

        public bool ShowKeypad
        {
            get => _showKeypad;
            set => SetProperty(ref _showKeypad, value);
        }
        public bool ShowShortCut
        {
            get => _showShortCut;
            set => SetProperty(ref _showShortCut, value);
        }
        public string WebContent
        {
            get => _webContent;
            set => SetProperty(ref _webContent, value);
        }
        public bool IsWebviewVisible
        {
            get => _isWebviewVisible;
            set => SetProperty(ref _isWebviewVisible, value);
        }
        /// <summary>
        /// Rows are appended by PopulateMultipleTechnicians; only the selected rows are saved.
        /// </summary>
        public ObservableCollection<ViewModels.Base.TechnicianViewModel> Technicians
        {
            get => _technicians;
            set => SetProperty(ref _technicians, value);
        }

        public bool IsVisitEdit
        {
            // Taken from navigation unless the page is returning from product lookup. It allows
            // past promised times, unlocks closed visits in PopulateDetails, and is sent as
            // UpdateVisit.
            get => _isVisitEdit;
            set => SetProperty(ref _isVisitEdit, value);
        }
        public bool CanEditJobCard
        {
            // PopulateDetails sets this to false for a completed visit that is not being edited;
            // the constructor starts it at true.
            get => _canEditJobcard;
            set => SetProperty(ref _canEditJobcard, value);
        }
        #endregion Properties
    }
}
