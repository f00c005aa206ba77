/*
 * Edits one user profile, or builds a new one, and sends it to the service either as a user save
 * or as the first user of a business registration. Initialize fills the bound properties from the
 * "User" navigation parameter, or sets defaults when it is absent, and prepares one shift entry
 * per weekday. While the page is open, ShiftSlots holds the slots of SelectedDay only and is
 * written back into ShiftConfiguration when the day changes and again in Save. Most field setters
 * rerun CheckDetailsFilled, and every command is enabled only while CanNavigate is true.
 */
using Prism.Navigation;
using Prism.Commands;
using SydaRel.Infopoint.Base;
using System.ComponentModel;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using SydaRel.Infopoint.Base.Service;
using Plugin.Media.Abstractions;
using System.Globalization;
using SydaRel.Infopoint.Base.Struct;
using System.Collections.ObjectModel;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Microsoft.AppCenter.Analytics;
using Plugin.Media;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using Plugin.Fingerprint;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class UserSetupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Result of CheckDetailsFilled; it is only recomputed when a property whose setter passes
        /// CheckDetailsFilled to SetProperty changes.
        /// </summary>
        private bool _isDetailsFilled;
        public bool IsDetailsFilled
        {
            get { return _isDetailsFilled; }
            set { SetProperty(ref _isDetailsFilled, value); }
        }
        private bool _canDelete;
        public bool CanDelete
        {
            get { return _canDelete; }
            set { SetProperty(ref _canDelete, value); }
        }
        private bool _newRegistration;
        public bool NewRegistration
        {
            get { return _newRegistration; }
            set { SetProperty(ref _newRegistration, value); }
        }
        private bool _active;
        public bool Active
        {
            get { return _active; }
            set { SetProperty(ref _active, value, CheckDetailsFilled); }
        }
        private bool _posResetPin;
        public bool POSResetPin
        {
            get { return _posResetPin; }
            set { SetProperty(ref _posResetPin, value, CheckDetailsFilled); }
        }
        private bool _globalAdmin;
        public bool GlobalAdmin
        {
            get { return _globalAdmin; }
            set { SetProperty(ref _globalAdmin, value, CheckDetailsFilled); }
        }
        private bool _branchAdmin;
        public bool BranchAdmin
        {
            get { return _branchAdmin; }
            set { SetProperty(ref _branchAdmin, value, CheckDetailsFilled); }
        }
        private bool _operator;
        public bool Operator
        {
            get { return _operator; }
            set { SetProperty(ref _operator, value, CheckDetailsFilled); }
        }
        private bool _isRoleChangable;
        public bool IsRoleChangable
        {
            get { return _isRoleChangable; }
            set { SetProperty(ref _isRoleChangable, value); }
        }
        private bool _serviceStaff;
        public bool ServiceStaff
        {
            get { return _serviceStaff; }
            set { SetProperty(ref _serviceStaff, value, CheckDetailsFilled); }
        }
        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value, CheckDetailsFilled); }
        }
        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }
        private string _emailId;
        public string EmailId
        {
            get { return _emailId; }
            set { SetProperty(ref _emailId, value, CheckDetailsFilled); }
        }
        private string _jobTitle;
        public string JobTitle
        {
            get { return _jobTitle; }
            set { SetProperty(ref _jobTitle, value, CheckDetailsFilled); }
        }
        private string _mobileNumber;
        public string MobileNumber
        {
            get { return _mobileNumber; }
            set { SetProperty(ref _mobileNumber, value, CheckDetailsFilled); }
        }
        private string _pictureUrl;
        public string PictureUrl
        {
            get { return _pictureUrl; }
            set { SetProperty(ref _pictureUrl, value, CheckDetailsFilled); }
        }
        private string _language;
        public string Language
        {
            get { return _language; }
            set { SetProperty(ref _language, value, CheckDetailsFilled); }
        }
        private string _posId;
        public string POSId
        {
            get { return _posId; }
            set { SetProperty(ref _posId, value, CheckDetailsFilled); }
        }
        private string _posPin;
        public string POSPin
        {
            get { return _posPin; }
            set { SetProperty(ref _posPin, value, CheckDetailsFilled); }
        }
        /// <summary>
        /// Changing the role runs OnChangeRole, which resets the read-only flag and the three
        /// product permissions for that role.
        /// </summary>
        private UserRoles _selectedRole;
        public UserRoles SelectedRole
        {
            get { return _selectedRole; }
            set { SetProperty(ref _selectedRole, value, OnChangeRole); }
        }
        private ObservableCollection<SelectBranchViewModel> _branches = new ObservableCollection<SelectBranchViewModel>();
        public ObservableCollection<SelectBranchViewModel> Branches
        {
            get { return _branches; }
            set { SetProperty(ref _branches, value); }
        }
        private ShiftConfiguration _shiftConfiguration = new ShiftConfiguration();
        public ShiftConfiguration ShiftConfiguration
        {
            get { return _shiftConfiguration; }
            set { SetProperty(ref _shiftConfiguration, value); }
        }
        private List<string> _days = new List<string>();

        public List<string> Days
        {
            get { return _days; }
            set { SetProperty(ref _days, value); }
        }
        private string _selectedDay;
        public string SelectedDay
        {
            get { return _selectedDay; }
            set
            {
                // SelectedDay still holds the old day here, so the slots being edited are copied
                // into the old day's shift before the new day is stored. The copy happens even
                // when the value is unchanged, while UpdateSlots runs only when SetProperty sees a
                // different day.
                var selectedShift = ShiftConfiguration.Shifts.FirstOrDefault(x => x.Day == SelectedDay);
                if (selectedShift != null)
                    selectedShift.Timings = ShiftSlots.ToList();
                SetProperty(ref _selectedDay, value, UpdateSlots);
            }
        }
        private ObservableCollection<ShiftSlot> _shiftSlots = new ObservableCollection<ShiftSlot>();
        public ObservableCollection<ShiftSlot> ShiftSlots
        {
            get { return _shiftSlots; }
            set { SetProperty(ref _shiftSlots, value); }
        }
        /// <summary>
        /// The profile being edited; it is null for a new user until Save builds it, and Save sets
        /// it back to null when a new user or a registration is refused.
        /// </summary>
        private UserProfile _user;
        public  bool IsAutomobile
        {
            get { return _isAutomobile; }
            set { SetProperty(ref _isAutomobile, value); }
        }
        private bool _isAutomobile;
        public bool Technician
        {
            get { return _technician; }
            set { SetProperty(ref _technician, value); }
        }
        private bool _technician;
        public bool UseEmailId
        {
            get { return _useEmailId; }
            set { SetProperty(ref _useEmailId, value); }
        }
        private bool _useEmailId;
        public bool UseMobileNo
        {
            get { return _useMobileNo; }
            set { SetProperty(ref _useMobileNo, value); }
        }
        private bool _useMobileNo;
        public bool CanChangeIdType
        {
            get { return _canChangeIdType; }
            set { SetProperty(ref _canChangeIdType, value); }
        }
        private bool _canChangeIdType;
        public bool MobileNumberEnabled
        {
            get { return _mobileNumberEnabled; }
            set { SetProperty(ref _mobileNumberEnabled, value); }
        }
        private bool _mobileNumberEnabled;
        public bool EmailIdEnabled
        {
            get { return _emailIdEnabled; }
            set { SetProperty(ref _emailIdEnabled, value); }
        }
        private bool _emailIdEnabled;
        /// <summary>
        /// Email is required for the form to count as complete only while this is true; see
        /// OnChangeSignInMethod.
        /// </summary>
        public bool EmailMandatory
        {
            get { return _emailMandatory; }
            set { SetProperty(ref _emailMandatory, value, CheckDetailsFilled); }
        }
        private bool _emailMandatory;
        public string SignInMethodDescription
        {
            get { return _signInMethodDescription; }
            set { SetProperty(ref _signInMethodDescription, value); }
        }
        private string _signInMethodDescription;
        /// <summary>
        /// All commands are built in the constructor with ObservesCanExecute on CanNavigate, so
        /// setting CanNavigate to false disables all of them at once.
        /// </summary>
        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }
        public DelegateCommand<SelectBranchViewModel> CommandSelectBranch { get; set; }
        public DelegateCommand CommandAddSlot { get; set; }
        public DelegateCommand<object> CommandRemoveSlot { get; set; }
        public DelegateCommand CommandUpdateSlots { get; set; }
        public DelegateCommand CommandOnChangeSignInMethod { get; set; }

        public bool MaskCustomerDetails
        {
            get { return _maskCustomerDetails; }
            set { SetProperty(ref _maskCustomerDetails, value); }
        }
        private bool _maskCustomerDetails;
        public bool CanAddProduct
        {
            get { return _canAddProduct; }
            set { SetProperty(ref _canAddProduct, value); }
        }
        private bool _canAddProduct;
        public bool CanEditProduct
        {
            get { return _canEditProduct; }
            set { SetProperty(ref _canEditProduct, value); }
        }
        private bool _canEditProduct;
        public bool CanDeleteProduct
        {
            get { return _canDeleteProduct; }
            set { SetProperty(ref _canDeleteProduct, value); }
        }
        private bool _canDeleteProduct;
        public bool IsUserSettingsReadOnly
        {
            get { return _isUserSettingsReadOnly; }
            set { SetProperty(ref _isUserSettingsReadOnly, value); }
        }
        private bool _isUserSettingsReadOnly;


        public UserSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Save and Delete set CanNavigate to false while they run, which also blocks a second
            // tap of the same command until their finally block sets it back.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(Delete).ObservesCanExecute(() => CanNavigate);
            CommandSelectBranch = new DelegateCommand<SelectBranchViewModel>(SelectBranch).ObservesCanExecute(() => CanNavigate);
            CommandAddSlot = new DelegateCommand(AddSlot).ObservesCanExecute(() => CanNavigate);
            CommandRemoveSlot = new DelegateCommand<object>(RemoveSlot).ObservesCanExecute(() => CanNavigate);
            CommandUpdateSlots = new DelegateCommand(UpdateSlots).ObservesCanExecute(() => CanNavigate);
            CommandOnChangeSignInMethod = new DelegateCommand(OnChangeSignInMethod).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The view model may be initialized with branches left from an earlier use, so the
            // list is cleared before it is refilled below.
            Branches.Clear();
            NewRegistration = parameters.GetValue<bool>("NewRegistration");
            IsRoleChangable = true;
            _user = parameters.GetValue<UserProfile>("User");
            IsAutomobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;
            // Only a new user may choose between email and mobile number as login ID; Save also
            // uses this flag to send NewUser and to warn that the choice is final.
            CanChangeIdType = _user == null;
            SignInMethodDescription = _user == null ? AppResources.StringChooseSignInMethod : AppResources.StringSelectedMethod;
            // The order of this list is the order in which InititateShiftConfig creates the
            // weekday shifts.
            Days = new List<string>() { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday"};
            if (_user != null)
            {
                // Only for an existing business admin does the caller decide whether the role may
                // change; every other existing user keeps the default of true set above.
                if (_user.Role == UserRoles.BusinessAdmin)
                    IsRoleChangable = parameters.GetValue<bool>("IsRoleChangable");
                CanDelete = true;
                FirstName = _user.FirstName;
                LastName = _user.LastName;
                EmailId = _user.EmailId;
                UseEmailId = _user.LogInWith == LoginTypes.Email;
                UseMobileNo = _user.LogInWith == LoginTypes.Mobile;
                // The field that serves as the login ID is locked, so an email user can edit only
                // the mobile number and the other way round.
                EmailIdEnabled = !UseEmailId;
                MobileNumberEnabled = !UseMobileNo;
                JobTitle = _user.JobTitle;
                MobileNumber = _user.MobileNumber;
                PictureUrl = _user.PictureURL;
                Language = _user.Language;
                // SelectedRole runs OnChangeRole, which overwrites the product permissions; they
                // are loaded from the stored profile further down so the stored values win over
                // these role defaults.
                SelectedRole = _user.Role;
                GlobalAdmin = _user.Role == UserRoles.BusinessAdmin;
                BranchAdmin = _user.Role == UserRoles.BranchAdmin;
                Operator = _user.Role == UserRoles.Operator;
                Technician = _user.Role == UserRoles.Technician;
                Active = _user.Active;
                POSId = _user.POSId;
                POSPin = _user.POSPin;
                POSResetPin = _user.POSResetPin;
                ServiceStaff = _user.ServiceStaff;
                ShiftConfiguration = _user.ShiftConfiguration ?? new ShiftConfiguration();
                MaskCustomerDetails = _user.MaskCustomerDetails;
                if (!ShiftConfiguration.Shifts.Any())
                    InititateShiftConfig();
                else
                {
                    // Opens on the first day that has any slots, falling back to the first stored
                    // day. Example: Sunday with no slots and Tuesday with one slot selects
                    // Tuesday.
                    var selectedShift = ShiftConfiguration.Shifts.FirstOrDefault(x => x.Timings.Any()) ?? ShiftConfiguration.Shifts.First();
                    SelectedDay = selectedShift.Day;
                }
                foreach (var branch in App.BusinessEntityConfiguration.BranchLocations)
                    Branches.Add(new SelectBranchViewModel(App.BusinessEntityConfiguration.Id, branch, branch.BranchId == _user.BranchId));

                CanAddProduct = _user.CanAddProduct;
                CanEditProduct = _user.CanEditProduct;
                CanDeleteProduct = _user.CanDeleteProduct;
            }
            else
            {
                UseEmailId = true;
                // UseEmailId was set true on the previous line, so this always yields true here;
                // OnChangeSignInMethod recomputes it when the sign-in method changes.
                EmailMandatory = App.Branch.IsBusinessCountryUSA() || UseEmailId;
                EmailIdEnabled = MobileNumberEnabled = true;
                // A user added during a new registration keeps the business admin role set below
                // and cannot change it.
                IsRoleChangable = !NewRegistration;
                Active = true;
                Language = "English";
                SelectedRole = UserRoles.BusinessAdmin;
                GlobalAdmin = true;
                MobileNumber = string.Empty;
                EmailId = parameters.GetValue<string>("EmailId") ?? string.Empty;
                FirstName = parameters.GetValue<string>("FirstName") ?? string.Empty;
                LastName = parameters.GetValue<string>("LastName") ?? string.Empty;
                POSId = parameters.GetValue<string>("POSId");
                // A blank or missing POSId is replaced by "100".
                if (string.IsNullOrWhiteSpace(POSId))
                    POSId = "100";
                ServiceStaff = true;
                foreach (var branch in App.BusinessEntityConfiguration.BranchLocations)
                    Branches.Add(new SelectBranchViewModel(App.BusinessEntityConfiguration.Id, branch, App.BusinessEntityConfiguration.BranchLocations.Count == 1 || branch.BranchId == App.Branch.BranchId));
                ShiftConfiguration = new ShiftConfiguration();
                InititateShiftConfig();
                // Called directly so the read-only flag and product permissions match the default
                // business admin role.
                OnChangeRole();
            }
            // Runs after all properties are set.
            base.Initialize(parameters);
        }
        private void InititateShiftConfig()
        {
            // Adds one empty shift for each weekday, so SelectedDay always names a day found in
            // ShiftConfiguration.Shifts, which Save relies on.
            foreach (var day in Days)
            {
                ShiftConfiguration.Shifts.Add(new ShiftData()
                {
                    Day = day,
                    Timings = new List<ShiftSlot>()
                });
            }
            SelectedDay = "Monday";
        }
        private void SelectBranch(SelectBranchViewModel selectBranchViewModel)
        {
            // Marks only the tapped branch as selected, giving single selection; commands are
            // disabled while the flags change.
            CanNavigate = false;
            foreach (var branch in Branches)
                branch.Selected = branch.BranchId == selectBranchViewModel.BranchId;
            CanNavigate = true;
        }
        private void OnChangeSignInMethod()
        {
            // Email becomes optional only for mobile sign-in outside the USA. Example: mobile
            // sign-in in a non-USA business gives false, and CheckDetailsFilled no longer checks
            // EmailId.
            EmailMandatory = UseEmailId || App.Branch.IsBusinessCountryUSA();
        }
        private async void Save()
        {
            try
            {
                CanNavigate = false;
                // Copies the slots being edited into the selected day's shift, since they are
                // otherwise written back only when the day changes.
                ShiftConfiguration.Shifts.Find(x => x.Day == SelectedDay).Timings = ShiftSlots.ToList();
                string encodedImage = string.Empty;

                // A profile picture is offered only for a new registration on a real device, and
                // only after the user agrees.
                if (!LocalSettings.IsSimulator && NewRegistration)
                {
                    if (await UserDialogs.Instance.ConfirmAsync(AppResources.StringTakeProfilePicture, AppResources.StringInfo, AppResources.StringOK, AppResources.StringCancel))
                    {
                        var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                        var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync<StoragePermission>();
                        // Permissions are requested only when either one is not yet granted; both
                        // must end up granted before the camera opens.
                        if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                        {
                            cameraStatus = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                            storageStatus = await CrossPermissions.Current.RequestPermissionAsync<StoragePermission>();
                        }
                        if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                        {
                            // Takes a small front-camera photo at compression quality 25 without
                            // saving it to the album, which keeps the base64 payload small.
                            var imageData = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                Directory = "infopoint",
                                Name = "dp.jpg",
                                AllowCropping = true,
                                SaveToAlbum = false,
                                DefaultCamera = CameraDevice.Front,
                                SaveMetaData = false,
                                CompressionQuality = 25,
                                PhotoSize = PhotoSize.Small
                            });
                            using (imageData)
                            {
                                // A cancelled capture gives no file path, leaving encodedImage
                                // empty, and the save goes on without a picture.
                                if(!string.IsNullOrWhiteSpace(imageData?.Path))
                                    encodedImage = (imageData != null ? imageData.GetStream().ConvertToBase64() : null) ?? string.Empty;
                            }
                        }
                        else
                        {
                            // A denied permission shows an alert and opens the app settings, but
                            // the save still continues without a picture.
                            await UserDialogs.Instance.AlertAsync(AppMessages.ErrorCameraUnavailable, AppResources.StringPermissionDenied, AppResources.StringOK);
                            CrossPermissions.Current.OpenAppSettings();
                        }
                    }
                }
                // For a new user the chosen login method is final, so this notice comes before the
                // save confirmation.
                if (CanChangeIdType)
                    await UserDialogs.Instance.AlertAsync(AppMessages.LoginMethodCannotBeChanged, AppResources.StringInfo, AppResources.StringOK);
                // Declining the confirmation returns at once; the finally block still turns
                // CanNavigate back on.
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }
                // A signed-in user who is not a business admin may not give anyone the business
                // admin role, unless App.Admin is set.
                if (!App.Admin && LocalSettings.User != null && LocalSettings.User.Role != UserRoles.BusinessAdmin && SelectedRole == UserRoles.BusinessAdmin)
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorGlobalAdminUser, AppResources.StringError, AppResources.StringOK);
                    return;
                }
                UserDialogs.Instance.ShowLoading();
                // A new user gets its profile only now, so its login ID is built from the final
                // field values.
                if (_user == null)
                {
                    // The login ID comes from the lower-cased, trimmed email or from the trimmed
                    // mobile number, matching the sign-in method.
                    var id = UseEmailId ? EmailId?.ToLower().Trim() : MobileNumber?.Trim();
                    _user = new UserProfile()
                    {
                        BranchId = App.Branch.BranchId,
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        CompanyName = App.BusinessEntityConfiguration.CompanyName,
                        CountryCode = App.Branch.CountryCode,
                        Id = LoginHelper.BuildLoginId(id),
                    };
                }
                // The title-casing below uses the default thread culture when one is set,
                // otherwise the current culture.
                TextInfo textInfo = (CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture).TextInfo;

                _user.ShiftConfiguration = ShiftConfiguration;
                _user.Active = Active;
                // Names are trimmed, lowered, then title-cased. Example: "  dELTA team " becomes
                // "Delta Team". FirstName has no null check, while CheckDetailsFilled requires it
                // to be filled.
                _user.FirstName = textInfo.ToTitleCase(FirstName.Trim().ToLower());
                _user.JobTitle = JobTitle;
                _user.Language = Language;
                // An empty last name is stored as an empty string, so UserName below ends in a
                // space. Example: first name "Delta" gives "Delta ".
                _user.LastName = !string.IsNullOrWhiteSpace(LastName) ? textInfo.ToTitleCase(LastName.Trim().ToLower()) : string.Empty;
                _user.EmailId = EmailId?.ToLower().Trim(); ;
                _user.MobileNumber = MobileNumber?.Trim();
                _user.LogInWith = UseEmailId ? LoginTypes.Email : LoginTypes.Mobile;
                _user.PictureURL = PictureUrl;
                _user.Role = SelectedRole;
                _user.UserName = _user.FirstName + " " + _user.LastName;
                // The selected branch wins; if none is selected the user is placed in the current
                // branch.
                _user.BranchId = Branches.FirstOrDefault(c => c.Selected)?.BranchId ?? App.Branch.BranchId;
                _user.POSId = POSId ?? string.Empty;
                _user.POSPin = POSPin ?? string.Empty;
                _user.POSResetPin = POSResetPin;
                _user.ServiceStaff = ServiceStaff;
                _user.MaskCustomerDetails = MaskCustomerDetails;
                _user.CanAddProduct = CanAddProduct;
                _user.CanEditProduct = CanEditProduct;
                _user.CanDeleteProduct = CanDeleteProduct;
                _user.EnterpriseId = "XUVI";
                _user.EnterpriseCode = App.BusinessEntityConfiguration?.EnterpriseCode;
                // An existing business saves the user through SaveUser; a new registration instead
                // registers the business with this user as its first profile.
                if (!NewRegistration)
                {
                    var response = await ServiceClient.PostAsync<UserProfileRequest, UserProfileResponse>(MethodOperations.AddEdit, "Post", "{0}/Account/SaveUser", new UserProfileRequest()
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        ProfileImage = encodedImage,
                        User = _user,
                        UserId = _user.Id,
                        NewUser = CanChangeIdType
                    }, LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    if (response != null)
                    {
                        if (response.Success)
                        {
                            // When the saved list holds the signed-in user, that user's local copy
                            // is refreshed, so editing one's own profile takes effect at once.
                            var updatedUser = response.Users?.Find(x => x.Id == LocalSettings.User.Id);
                            if (updatedUser != null)
                                LocalSettings.User = updatedUser;
                            await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);
                            // The previous page receives the refreshed user list through the
                            // "Users" parameter.
                            await NavigationService.GoBackAsync(new NavigationParameters() { { "Users", response.Users.ToList() } });
                        }
                        else
                        {
                            // A failed save of a new user drops the profile so the next attempt
                            // builds a new login ID from the corrected fields.
                            if (CanChangeIdType)
                                _user = null;
                            // The duplicate message names the field used as login ID, Email or
                            // Mobile Number.
                            var msg = string.Format(AppMessages.DuplicateUser, UseEmailId ? AppResources.StringEmail : AppResources.StringMobileNumber);
                            await UserDialogs.Instance.AlertAsync(msg, AppResources.StringError, AppResources.StringOK);
                        }
                    }
                    else if (CanChangeIdType)
                    {
                        // A refused new user is built again, with the login ID from the corrected
                        // fields.
                        _user = null;
                    }
                }
                else
                {
                    // Device details come from Xamarin.Essentials DeviceInfo, not from
                    // LocalSettings.DeviceInfo, which holds the token and keys.
                    var loginResponse = await ServiceClient.PostAsync<RegisterBusinessRequest, LoginResponse>(MethodOperations.AddEdit, "Post", "{0}/Business/RegisterBusiness", new RegisterBusinessRequest()
                    {
                        Business = App.BusinessEntityConfiguration,
                        DeviceName = DeviceInfo.Name,
                        DevicePlatform = DeviceInfo.Platform.ToString(),
                        DeviceVersion = DeviceInfo.VersionString,
                        Manufacturer = DeviceInfo.Manufacturer,
                        Model = DeviceInfo.Model,
                        ProfileImage = encodedImage,
                        Secret = AppSettingsManager.Settings["Secret"],
                        User = _user
                    }, LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    if (loginResponse != null)
                    {
                        // The response replaces the signed-in user and the device keys and token,
                        // and these are stored securely before the app configuration is taken
                        // over.
                        LocalSettings.User = loginResponse.User;
                        LocalSettings.DeviceInfo = new DeviceInformation()
                        {
                            PublicKey = loginResponse.PublicKey,
                            PublicKeyType = loginResponse.PublicKeyType,
                            Token = loginResponse.Token
                        };
                        await LocalSettings.DeviceInfo.SaveSecureAsync();
                        App.AppConfiguration = loginResponse.AppConfiguration;
                        App.BusinessEntityConfiguration = loginResponse.BusinessEntityConfig;
                        // The branch is looked up in the business configuration just returned, so
                        // it must follow the assignment above.
                        App.Branch = App.BusinessEntityConfiguration.GetBranch(loginResponse.User.BranchId);
                        // The whole login response is stored locally under "Login".
                        await StorageClient.SaveLocalGenericAsync("Login", loginResponse);
                        // Hub connections are opened only if they are not already open.
                        if (!LocalSettings.IsMessagingConnected)
                            await Utils.EstablishMessagingConnection();
                        if (!LocalSettings.IsActionHubConnected)
                            await Utils.EstablishActionHubConnection();
                        LocalSettings.Stats = new BranchStats();
                        // The start page depends on the device type; any other idiom stays on this
                        // page.
                        if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                            await NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                        else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                             await NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                        else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                            await NavigationService.NavigateAsync("MainNavPage/OverviewPageTablet");
                    }
                    else
                    {
                        // A refused registration drops the profile, so the next attempt builds it
                        // again with the login ID from the corrected fields.
                        _user = null;
                    }
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                // With internet access the exception is reported to App Center and its message
                // shown; otherwise an offline message is shown.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message);
                }
                else
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }
        private async void Delete()
        {
            try
            {
                CanNavigate = false;
                // Declining returns through the finally block, which turns CanNavigate back on.
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteUser, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                    return;
                UserDialogs.Instance.ShowLoading();
                // The whole profile is posted; CanDelete, and so this command, is set only in the
                // existing-user path of Initialize, where _user is loaded.
                var response = await ServiceClient.PostAsync<UserProfile, DeleteUserResponse>(MethodOperations.AddEdit, "Post", "{0}/Account/DeleteUser", _user, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                if (response != null)
                {
                    // The service can refuse to delete a user; otherwise the page goes back with
                    // the remaining profiles as "Users".
                    if (!response.CanDelete)
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorGlobalAdmin, AppResources.StringInfo, AppResources.StringOK);
                    else
                        await NavigationService.GoBackAsync(new NavigationParameters() { { "Users", response.UserProfiles.ToList() } });
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message);
                }
                else
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }
        private void AddSlot()
        {
            // The new index is one above the largest index in use, not the count. Example: slots
            // with indexes 0 and 2 give the new slot index 3.
            var nextIndex = 0;
            if (ShiftSlots.Any())
                nextIndex = ShiftSlots.Max(x => x.Index) + 1;
            // A new slot starts and ends at the current time of day, for the user to adjust.
            ShiftSlots.Add(new ShiftSlot()
            {
                Start = DateTime.Now.TimeOfDay,
                End = DateTime.Now.TimeOfDay,
                Index = nextIndex
            });
        }
        private void RemoveSlot(object obj)
        {
            // Anything that is not a ShiftSlot is ignored.
            var slot = (obj as ShiftSlot);
            if (slot != null)
                ShiftSlots.Remove(slot);
        }
        /// <summary>
        /// Refills ShiftSlots from the selected day's stored timings and renumbers each slot's
        /// Index from 0 in list order. Example: indexes 3 and 7 become 0 and 1.
        /// </summary>
        private void DayChanged()
        {
            ShiftSlots.Clear();
            var shifts = ShiftConfiguration.Shifts.FirstOrDefault(x => x.Day == SelectedDay)?.Timings;
            if (shifts == null)
                shifts = new List<ShiftSlot>();
            var index = 0;
            foreach (var shift in shifts)
            {
                shift.Index = index;
                ShiftSlots.Add(shift);
                index++;
            }
        }
        private void UpdateSlots()
        {
            // A day missing from ShiftConfiguration is treated as a new, empty shift.
            var shifts = ShiftConfiguration.Shifts.FirstOrDefault(x => x.Day == SelectedDay) ?? new ShiftData();
            // With no timings the collection is replaced, raising a change for ShiftSlots itself;
            // otherwise it is cleared and refilled with the stored slot objects, so edits to a
            // slot's times reach the stored shift directly.
            if (!shifts.Timings.Any())
                ShiftSlots = new ObservableCollection<ShiftSlot>();
            else
            {
                ShiftSlots.Clear();
                foreach (var shift in shifts.Timings)
                    ShiftSlots.Add(shift);
            }
        }
        private void OnChangeRole()
        {
            // Only business and branch admins may edit user settings, and picking one of these
            // roles grants all three product permissions while any other role clears them.
            IsUserSettingsReadOnly = SelectedRole != UserRoles.BusinessAdmin && SelectedRole != UserRoles.BranchAdmin;
            CanAddProduct = CanEditProduct = CanDeleteProduct = SelectedRole == UserRoles.BusinessAdmin || SelectedRole == UserRoles.BranchAdmin;
        }
        private async void CheckDetailsFilled()
        {
            // The form counts as complete with a first name, an email when EmailMandatory is true,
            // a job title, a mobile number of exactly 10 characters that passes
            // IsMobileNumberValid, and a POS PIN that is empty or 4 characters. Example: PIN "123"
            // gives false. The && chain stops early, so the async number check runs only when the
            // earlier tests pass, and the result is set after that await completes.
            IsDetailsFilled = !string.IsNullOrWhiteSpace(FirstName) &&
                        (!EmailMandatory || !string.IsNullOrWhiteSpace(EmailId)) &&
                        !string.IsNullOrWhiteSpace(JobTitle) &&
                        !string.IsNullOrWhiteSpace(MobileNumber) &&
                        MobileNumber?.Length == 10 &&
                        await IsMobileNumberValid(MobileNumber) &&
                        (string.IsNullOrWhiteSpace(POSPin) || POSPin.Length == 4);
        }
    }
}
