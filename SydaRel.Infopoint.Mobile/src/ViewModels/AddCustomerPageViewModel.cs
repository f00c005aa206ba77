/*
 * Backs a form for creating a new customer or editing an existing one, along with the customer's
 * vehicles. Initialize applies the country's registration rules and loads either a blank customer
 * or the one passed in. OnNavigatedTo merges data returned from the licence scan and vehicle
 * pages. Most bound setters re-run CheckDetailsFilled, which sets the IsDetailsFilled gate and,
 * where the country needs it, asks the server once per registration ID. Save geocodes the address,
 * copies the form onto the shared _customer object, picks a tier and posts it. It then either goes
 * back with the result or, for automobile businesses, continues into the job card flow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using Prism.Commands;
using Prism.Navigation;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System.Reflection;
using System.Resources;
using System.Threading;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base.Core;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// _customer is the single object that Save posts. Initialize creates it or receives it,
    /// OnNavigatedTo overwrites its identity and address fields, and Save copies the form fields
    /// onto it.
    /// </summary>
    public class AddCustomerPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Result of CheckDetailsFilled. AddVehicle reads it to decide whether a vehicle may be
        /// added.
        /// </summary>
        private bool _isDetailsFilled;
        private bool _male;
        private bool _female;
        private bool _isUsBusiness;
        /// <summary>
        /// Set only by SetCountry. When true, CheckDetailsFilled also asks the server to confirm
        /// the registration ID.
        /// </summary>
        private bool _validateRegId;
        /// <summary>
        /// Server verdict for the current registration ID. RegistrationChanged and SetCountry reset
        /// it to false, so a changed ID is checked again.
        /// </summary>
        private bool _validated;
        /// <summary>
        /// True while a validation request is in flight. Re-entrant calls to CheckDetailsFilled
        /// skip the request while it is set.
        /// </summary>
        private bool _validating;
        /// <summary>
        /// Sent as the GSTIN flag of the validation request. It is true only in the last branch of
        /// SetCountry.
        /// </summary>
        private bool _gst;
        private bool _returnCustomer;
        private bool _canAddVehicle;
        private bool _useCustomAddress;
        private bool _newCustomer;
        /// <summary>
        /// While true, EmailId and MobileNumber hold masked text and the real values stay on
        /// _customer.
        /// </summary>
        private bool _mask;
        private bool _showStateCode;

        private string _firstName;
        private string _lastName;
        private string _gender;
        private string _originalAddress;
        private string _address;
        private string _emailId;
        private string _mobileNumber;
        private string _companyName;
        private string _registrationId;
        /// <summary>
        /// Label text for the registration field, chosen per country in SetCountry.
        /// </summary>
        private string _stringRegistration;
        private string _registrationCode;
        private string _validationRegex;
        private string _validationError;
        private string _searchText;
        private string _stateCode;
        private string _city;
        private string _addressLine1;
        private string _state;
        private string _pincode;
        private string _customerKey;

        /// <summary>
        /// Starts as an empty pass, so add mode has a non-null value. Edit mode replaces it with
        /// the CustomerPass parameter, and Save looks up the tier by its TierLevel.
        /// </summary>
        private CustomerPass _customerPass = new CustomerPass();

        /// <summary>
        /// Required registration ID length when the length rule applies: 9 for "+1" and 15 for
        /// "+971".
        /// </summary>
        private int _regIdLength;
        private int _vehicleMaxCount;
        private DateTime _dob;
        private Customer _customer;
        /// <summary>
        /// Looks up server MessageId keys in the AppMessages resources.
        /// </summary>
        private ResourceManager _resmgr;
        
        private ObservableCollection<VehicleDetailViewModel> _vehicles;

        /// <summary>
        /// Fixed in the constructor from the business category at creation time. Save reads the
        /// category again from the configuration the server returns.
        /// </summary>
        public bool IsAutomobileBusiness { get; set; }
        public DelegateCommand CommandSave { get; private set; }
        public DelegateCommand CommandScanDL { get; private set; }
        public DelegateCommand CommandAddVehicle { get; private set; }
        public DelegateCommand<VehicleDetailViewModel> CommandViewVehicle { get; private set; }
        public DelegateCommand<VehicleDetailViewModel> CommandEditVehicle { get; private set; }
        public DelegateCommand<VehicleDetailViewModel> CommandDeleteVehicle { get; private set; }
        public DelegateCommand CommandRefreshVehicles { get; private set; }
        public DelegateCommand<AddCustomerPageViewModel> CommandAddVehiclePageView { get; private set; }

        /// <summary>
        /// ScanDL clears this while the scan page is being opened and sets it back afterwards.
        /// </summary>
        public bool CanScanDL { get; set; } = true;

        public AddCustomerPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Save, AddVehicle, EditVehicle and DeleteVehicle all observe CanNavigate. Each
            // handler clears it while it runs and sets it back on every exit path, so the commands
            // cannot overlap.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandScanDL = new DelegateCommand(ScanDL).ObservesCanExecute(() => CanScanDL);
            CommandAddVehicle = new DelegateCommand(AddVehicle).ObservesCanExecute(() => CanNavigate);
            CommandEditVehicle = new DelegateCommand<VehicleDetailViewModel>(EditVehicle).ObservesCanExecute(() => CanNavigate);
            CommandDeleteVehicle = new DelegateCommand<VehicleDetailViewModel>(DeleteVehicle).ObservesCanExecute(() => CanNavigate);
            
            // Initialize sets Title again, choosing between the new and edit titles.
            Title = AppResources.TitleNewCustomer;
            // CheckDetailsFilled reads IsUsBusiness to decide whether a last name is mandatory.
            IsUsBusiness = App.Branch.IsBusinessCountryUSA();
            IsAutomobileBusiness = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;
        }

        /// <summary>
        /// async void: Prism does not await this, so the camera permission prompt may finish after
        /// navigation continues. A null "Customer" parameter means add mode, and a fresh Customer
        /// is created for the branch country.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            // Upper limit on vehicles per customer. CanAddVehicle is recomputed against it after
            // every add, edit or delete.
            _vehicleMaxCount = 30;
            // The resources are looked up in the assembly that contains TranslateExtension.
            _resmgr = new ResourceManager("SydaRel.Infopoint.Mobile.Resx.AppMessages", typeof(TranslateExtension).GetTypeInfo().Assembly);
            // SetCountry clears RegistrationId, which runs CheckDetailsFilled before _customer is
            // assigned. This works because Mask is still false at that point, so the check does
            // not read _customer.
            SetCountry();
            // Passed through unchanged as SearchText in the Save request.
            _searchText = parameters.GetValue<string>("SearchText");
            _returnCustomer = parameters.GetValue<bool>("ReturnCustomer");
            _customer = parameters.GetValue<Customer>("Customer");
            // A fresh empty list. In edit mode it is filled from the pass below; vehicles added or
            // edited later arrive through OnNavigatedTo.
            Vehicles = new ObservableCollection<VehicleDetailViewModel>();

            // True in add mode, false when a Customer parameter was passed.
            NewCustomer = _customer == null;

            if (_customer == null)
            {
                // Each field assignment below fires CheckDetailsFilled. IsDetailsFilled stays
                // false here because FirstName is empty.
                Mask = false;
                CanAddVehicle = true;
                Title = AppResources.TitleNewCustomer;
                FirstName = string.Empty;
                LastName = string.Empty;
                Gender = "Male";
                // Default birth date for a new customer. Save rejects only dates later than now.
                DOB = new DateTime(1970, 1, 1);
                MobileNumber = string.Empty;
                OriginalAddress = string.Empty;
                Address = string.Empty;

                _customer = new Customer();
                // The new customer takes its country code from the branch.
                _customer.CountryCode = App.Branch.CountryCode;
            }
            else
            {
                // In edit mode the vehicle list comes from the CustomerPass parameter.
                // VehicleDetails is enumerated directly, so it must be non-null.
                _customerPass = parameters.GetValue<CustomerPass>("CustomerPass");

                CustomerKey = _customer.CustomerKey;

                // Mask is settled before MobileNumber is assigned. The CheckDetailsFilled run
                // triggered by that setter then reads the stored number instead of the masked one.
                Mask = false;
                // Masking applies only to non-admin users whose settings ask for it. Save then
                // keeps the stored email and mobile instead of the masked text.
                if (App.Admin == false && LocalSettings.User != null)
                {
                    if (LocalSettings.User.MaskCustomerDetails == true)
                    {
                        Mask = true;
                    }
                }

                
                Title = AppResources.TitleEditCustomer;
                // Name, birth date, gender and address are not set here. OnNavigatedTo fills them
                // when it receives the same Customer parameter.
                MobileNumber = Mask ? MaskHelper.MaskMobileNumber(_customer.MobileNumber) : _customer.MobileNumber;
                EmailId = Mask ? MaskHelper.MaskEmailId(_customer.EmailId) : _customer.EmailId;
                StateCode = _customer.StateCode;
                RegistrationId = _customer.RegistrationId;
                CompanyName = _customer.CompanyName;
                UseCustomAddress = _customer.UsedCustomAddress;

                // With a geocoded address the State field shows the branch state. Save then
                // replaces the stored state with the geocoded one.
                if (!_customer.UsedCustomAddress)
                {
                    State = App.Branch.State;
                }

                foreach (var item in _customerPass.VehicleDetails)
                {
                    VehicleDetailViewModel vd = new VehicleDetailViewModel();
                    // Each stored vehicle becomes a new VehicleDetailViewModel, filled by
                    // Utils.Copy, so the list holds view models rather than the pass items.
                    Utils.Copy(item, vd);
                    Vehicles.Add(vd);
                }

                // Example: a pass with 30 vehicles sets CanAddVehicle to false, and 29 leaves it
                // true.
                CanAddVehicle = Vehicles.Count() < _vehicleMaxCount;
            }

            // The permission is requested on every initialization and its result is not checked.
            // base.Initialize runs only after the prompt completes.
            await Permissions.RequestAsync<Permissions.Camera>();
            base.Initialize(parameters);
        }

        /// <summary>
        /// Also runs when returning from the vehicle or scan pages. A "Customer" parameter here
        /// overwrites the form fields with that customer's name, date of birth and address.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Prism's GetValue gives null here when the key is absent, so a return without a
            // Customer leaves the form fields untouched.
            Customer customer = parameters.GetValue<Customer>("Customer");
            CustomerPass pass = parameters.GetValue<CustomerPass>("CustomerPass");

            if (customer != null)
            {
                // Each of these setters re-runs CheckDetailsFilled.
                FirstName = customer.FirstName;
                LastName = customer.LastName;
                DOB = customer.Dob;
                Gender = customer.Gender;

                // A custom address fills the separate address-line fields. Otherwise the single
                // Address field takes HomeLocation, which Save geocodes.
                if (customer.UsedCustomAddress)
                {
                    AddressLine1 = customer.Address;
                    City = customer.City;
                    State = customer.State;
                    Pincode = customer.ZipCode;
                }
                else
                {
                    State = App.Branch.State;
                    OriginalAddress = customer.HomeLocation;
                    Address = customer.HomeLocation;
                }

                // _customer is set in Initialize, so this copies identity and address fields onto
                // the object that Save posts. EmailId, MobileNumber and registration fields are
                // left as they were.
                if (_customer != null)
                {
                    _customer.CustomerKey = customer.CustomerKey;
                    _customer.Address = customer.Address;
                    _customer.AddressLine2 = customer.AddressLine2;
                    _customer.AddressLine3 = customer.AddressLine3;
                    _customer.City = customer.City;
                    _customer.Country = customer.Country;
                    _customer.County = customer.County;
                    _customer.Dob = customer.Dob;
                    _customer.UsedCustomAddress = customer.UsedCustomAddress;
                    _customer.FirstName = customer.FirstName;
                    _customer.HomeLocation = customer.HomeLocation;
                    _customer.LastName = customer.LastName;
                    _customer.Latitude = customer.Latitude;
                    _customer.LicenseNumber = customer.LicenseNumber;
                    _customer.Locality = customer.Locality;
                    _customer.Longitude = customer.Longitude;
                    _customer.NameSuffix = customer.NameSuffix;
                    _customer.State = customer.State;
                    _customer.StateCode = customer.StateCode;
                    _customer.UserName = customer.UserName;
                    _customer.ZipCode = customer.ZipCode;
                }
                else
                {
                    UseCustomAddress = false;
                    State = App.Branch.State;
                }

                // The licence scan returns a customer without a pass.
                if (_customerPass != null && pass != null)
                {
                    // Only _customerPass is updated. The Vehicles collection shown on the page and
                    // sent by Save is not rebuilt from it.
                    _customerPass.VehicleDetails = pass.VehicleDetails;
                }
            }

            // The radio-button flags follow Gender, which defaults to "Male" for a new customer.
            Male = Gender == "Male";
            Female = Gender == "Female";

            // Called explicitly because setters fire the check only when a value changes. A return
            // that changes nothing would otherwise leave IsDetailsFilled stale.
            CheckDetailsFilled();

            // Vehicle results are applied only when the vehicle page was not cancelled. An edit
            // replaces the entry with the same Id, and the edited item goes to the end of the
            // list.
            bool cancelled = parameters.GetValue<bool>("IsCancelled");
            // A missing IsCancelled key reads as false, so any return without it counts as not
            // cancelled.
            if (cancelled == false)
            {
                var isNew = parameters.GetValue<bool>("IsNew");
                var vehicleInfo = parameters.GetValue<VehicleDetailViewModel>("VehicleDetail");
                if (vehicleInfo != null)
                {
                    if (isNew == true)
                    {
                        // A new vehicle keeps the Id that NavigateToAddVehiclePage assigned, so
                        // later edits can find it by Id.
                        Vehicles.Add(vehicleInfo);
                    }
                    else
                    {
                        var oldVd = Vehicles.FirstOrDefault(x => x.Id == vehicleInfo.Id);
                        if (oldVd != null)
                        {
                            Vehicles.Remove(oldVd);
                        }

                        Vehicles.Add(vehicleInfo);
                    }

                    // Recomputed only when a vehicle came back, using the same limit as
                    // Initialize.
                    CanAddVehicle = Vehicles.Count() < _vehicleMaxCount;
                }
            }

            // When coming back from the job card flow, this page is popped too.
            if (parameters.GetValue<bool>("FromJobcard"))
            {
                // The page is popped only after the vehicle result above has been applied.
                await NavigationService.GoBackAsync();
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// A null vehicle does nothing. CanAddVehicle is recomputed even when the user declines,
        /// which leaves the count unchanged.
        /// </summary>
        private async void DeleteVehicle(VehicleDetailViewModel vehicle)
        {
            if (vehicle != null)
            {
                CanNavigate = false;

                if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteVehicle, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    Vehicles.Remove(vehicle);
                }

                CanAddVehicle = Vehicles.Count() < _vehicleMaxCount;
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Sends the vehicle, NewId and IsNew to AddVehiclePage. The result comes back as
        /// VehicleDetail, IsNew and IsCancelled parameters, which OnNavigatedTo reads.
        /// </summary>
        private async Task NavigateToAddVehiclePage(VehicleDetailViewModel vehicleDetailViewModel, bool isNew)
        {
            // New vehicles get an Id one above the current maximum, for example 1, 2, 4 gives 5,
            // or 1 when the list is empty. Existing vehicles pass -1.
            var newId = -1;
            if (isNew == true)
            {
                newId = 1;
                if (Vehicles.Any())
                {
                    newId = Vehicles.Max(x => x.Id) + 1;
                }
            }

            // Both device idioms navigate to the same page with identical parameters.
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                await NavigationService.NavigateAsync("AddVehiclePage", new NavigationParameters
                {
                    { "Vehicle", vehicleDetailViewModel },
                    { "NewId",  newId },
                    { "IsNew", isNew }
                });
            }
            else
            {
                await NavigationService.NavigateAsync("AddVehiclePage", new NavigationParameters
                {
                    { "Vehicle", vehicleDetailViewModel },
                    { "NewId",  newId },
                    { "IsNew", isNew }
                });
            }
        }

        /// <summary>
        /// CanNavigate stays false until the navigation task completes, so a second tap cannot open
        /// the vehicle page twice.
        /// </summary>
        private async void AddVehicle()
        {
            CanNavigate = false;
            // Vehicles can be added only after the mandatory customer details pass
            // CheckDetailsFilled.
            if (IsDetailsFilled == false)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorMandatoryDetails);
                CanNavigate = true;
                return;
            }

            // A blank VehicleDetailViewModel with isNew true makes NavigateToAddVehiclePage
            // compute the next Id.
            await NavigateToAddVehiclePage(new VehicleDetailViewModel(), true);
            CanNavigate = true;
        }

        /// <summary>
        /// Example: a branch of type Both accepts only vehicles of type Both. A branch of type None
        /// accepts every type except Both.
        /// </summary>
        private async void EditVehicle(VehicleDetailViewModel vehicleDetailViewModel)
        {
            CanNavigate = false;

            // A vehicle can be edited only if its type fits the branch. A branch with None rejects
            // Both, and any other branch rejects a type that differs from its own.
            if ((App.Branch.VehicleType == VehicleTypes.None && vehicleDetailViewModel.VehicleType == VehicleTypes.Both)
                || (App.Branch.VehicleType != VehicleTypes.None && vehicleDetailViewModel.VehicleType != App.Branch.VehicleType))
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorCannotEditVehicle);
                CanNavigate = true;
                return;
            }

            // Existing vehicles keep their own Id. NewId is -1 here, and OnNavigatedTo matches the
            // returned item by that Id.
            await NavigateToAddVehiclePage(vehicleDetailViewModel, false);
            CanNavigate = true;
        }

        /// <summary>
        /// The scanned customer comes back through the Customer parameter of OnNavigatedTo.
        /// </summary>
        private async void ScanDL()
        {
            CanScanDL = false;
            await NavigationService.NavigateAsync("ScanDLPage");
            CanScanDL = true;
        }

        /// <summary>
        /// Every return inside the try still reaches finally, so CanNavigate is restored on all
        /// paths. IsDetailsFilled is not checked here; the command is gated only by CanNavigate.
        /// </summary>
        private async void Save()
        {
            try
            {
                CanNavigate = false;

                // DOB is copied once, so the date compared is the same value that is saved below.
                var dob = DOB;
                // Any birth date later than the current moment is rejected before the confirmation
                // dialog.
                if (dob > DateTime.Now)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorDateOfBirth);
                    return;
                }

                var process =
                    await UserDialogs.Instance.ConfirmAsync(AppMessages.SaveCustomer, AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel);

                if (!process)
                {
                    return;
                }

                // The loading indicator starts only after confirmation. Each later exit hides it:
                // the invalid-address branch, the line after the post, or the catch block.
                UserDialogs.Instance.ShowLoading();
                string locality = string.Empty;
                string county = string.Empty;
                string state = string.Empty;
                string country = string.Empty;
                string zipcode = string.Empty;
				string streetNumber = string.Empty;
				string route = string.Empty;

                // Address is geocoded even when UseCustomAddress is true. In that case a failed
                // lookup still stops the save, and the geocoded parts are discarded by the
                // custom-address branch.
                string addr = Address;
                var lat = 0.0;
                var lng = 0.0;

                // A typed address must geocode with status "ok". Its first result supplies the
                // components and coordinates; otherwise the save stops with an error. An empty
                // address skips geocoding and leaves latitude and longitude at 0.
                if (!string.IsNullOrWhiteSpace(addr))
                {
                    var result = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, addr);
                    // A null result or null status also counts as failure. The status comparison
                    // ignores case, so both "OK" and "ok" pass.
                    if (result?.Status?.ToLower() == "ok")
                    {
                        var address = result.Results[0].FormattedAddress;
                        // Each block below takes the first component carrying the given type and
                        // keeps "" when its name is null. Street number and route make Address;
                        // locality gives City and Locality; level 1 gives State; level 2 gives
                        // County; postal code gives ZipCode.
                        if (result.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("street_number"))
						{
							var value = result.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("street_number"));
							if (value != null)
							{
								streetNumber = value.LongName ?? string.Empty;
							}
						}

						if (result.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("route"))
						{
							var value = result.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("route"));
							if (value != null)
							{
								route = value.LongName ?? string.Empty;
							}
						}

						if (result.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("locality"))
                        {
                            var value = result.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("locality"));
                            if (value != null)
                            {
                                locality = value.LongName ?? string.Empty;
                            }
                        }

                        if (result.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_1"))
                        {
                            var value = result.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_1"));
                            if (value != null)
                            {
                                state = value.LongName ?? string.Empty;
                            }
                        }

                        if (result.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_2"))
                        {
                            var value = result.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_2"));
                            if (value != null)
                            {
                                county = value.LongName ?? string.Empty;
                            }
                        }

                        if (result.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("country"))
                        {
                            var value = result.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("country"));
                            if (value != null)
                            {
                                // Country uses the short name, while every other component uses
                                // the long name.
                                country = value.ShortName ?? string.Empty;
                            }
                        }

                        if (result.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("postal_code"))
                        {
                            var value = result.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("postal_code"));
                            if (value != null)
                            {
                                zipcode = value.LongName ?? string.Empty;
                            }
                        }

                        // The coordinates come from the same first result, so they match the
                        // components read above.
                        lat = result.Results[0].Geometry.Location.Lat;
                        lng = result.Results[0].Geometry.Location.Lng;
                    }
                    else
                    {
                        // The loading indicator is hidden before the alert, and nothing on
                        // _customer has been changed yet.
                        UserDialogs.Instance.HideLoading();
                        await UserDialogs.Instance.AlertAsync(AppMessages.InvalidAddress,
                            AppResources.StringError, AppResources.StringOK);
                        return;
                    }
                }

                // Null optional fields become "" before being sent to the server.
                _customer.CustomerKey = CustomerKey?.Trim() ?? string.Empty;
                _customer.FirstName = FirstName.Trim();
                _customer.LastName = LastName?.Trim() ?? string.Empty;
                _customer.Gender = Gender;
                // Uses the DOB property rather than the local copy; both hold the same value
                // unless DOB changed during the awaits above.
                _customer.Dob = DOB;
                // While masked, the fields hold masked text, so the stored values are kept.
                _customer.EmailId = Mask ? _customer.EmailId : EmailId;
                _customer.MobileNumber = Mask ? _customer.MobileNumber : MobileNumber;
                // Every customer saved from this page is flagged as created by the business.
                _customer.CreatedByBusiness = true;
                _customer.CompanyName = CompanyName ?? string.Empty;
                // Example: " ab12cd " is sent as "AB12CD", the same normalization the validation
                // request uses.
                _customer.RegistrationId = RegistrationId?.Trim()?.ToUpper() ?? string.Empty;
                _customer.StateCode = StateCode;
                _customer.UsedCustomAddress = UseCustomAddress;
                _customer.EnterpriseId = "XUVI";

                if (UseCustomAddress)
                {
                    // A custom address is built from the typed lines plus the branch country, for
                    // example "12 Main St, Springfield, IL, US". Its coordinates are not updated.
                    _customer.HomeLocation = (AddressLine1 + ", " + City + ", " + State + ", " + App.Branch.Country).Trim();
                    _customer.Address = AddressLine1?.Trim();
                    // The country always comes from the branch, whatever the typed lines say.
                    _customer.Country = App.Branch.Country;
                    _customer.City = City?.Trim();
                    // City fills both City and Locality, as locality does in the geocoded branch.
                    _customer.Locality = City?.Trim();
                    _customer.State = State?.Trim();
                    _customer.ZipCode = Pincode?.Trim();
                }
                else
                {
                    // Built from the geocoded parts, for example "221" and "Baker St" give "221
                    // Baker St". If either part is missing, Trim removes the stray space.
                    _customer.Address = (streetNumber + " " + route).Trim();
                    // HomeLocation keeps the text as typed rather than the geocoder's formatted
                    // address.
                    _customer.HomeLocation = Address;
                    _customer.City = locality;
                    _customer.Country = country;
                    _customer.County = county;
                    // These are 0 when Address was blank and geocoding was skipped.
                    _customer.Latitude = lat;
                    _customer.Locality = locality;
                    _customer.Longitude = lng;
                    _customer.State = state;
                    _customer.ZipCode = zipcode;
                }

                // A customer not yet saved gets the default tier. An existing one gets its pass
                // tier, falling back to the default. tier is dereferenced below, so a default tier
                // must exist.
                Tier tier = string.IsNullOrWhiteSpace(_customer.Id) ?
                    App.BusinessEntityConfiguration.Tiers.Find(c => c.Default) :
                    App.BusinessEntityConfiguration.Tiers.Find(c => c.Level == _customerPass.TierLevel);
                // Example: a pass whose TierLevel matches no configured tier falls back to the
                // tier marked Default.
                if (tier == null)
                {
                    tier = App.BusinessEntityConfiguration.Tiers.FirstOrDefault(c => c.Default);
                }

                // Tier ratios, level, name and card colour are copied from the chosen tier.
                // ToList<VehicleDetails> relies on VehicleDetailViewModel converting to
                // VehicleDetails, which the compiler requires.
                var response = await ServiceClient.PostAsync<CustomerRequest, CustomerResponse>(
                    MethodOperations.Post,
                    "Post",
                    "{0}/Customer/Save",
                    new CustomerRequest()
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        Customer = _customer,
                        PointsEarnRatio = tier.PointsEarnRatio,
                        PointsRedemptionRatio = tier.PointsRedemptionRatio,
                        SearchText = _searchText,
                        TierLevel = tier.Level,
                        TierName = tier.Name,
                        TierCardColor = tier.CardColor,
                        VehicleDetails = Vehicles.ToList<VehicleDetails>()
                    },
                    LocalSettings.DeviceInfo.Token);

                // Hidden before the response is inspected, so the dialogs below appear without the
                // loading overlay.
                UserDialogs.Instance.HideLoading();

                // A null response shows nothing, and the user stays on the form with CanNavigate
                // restored by finally.
                if (response != null)
                {
                    // IfCustomerExists stops the flow and keeps the user on the form. The finally
                    // block still re-enables CanNavigate.
                    if (response.IfCustomerExists)
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorCustomerExist);
                        return;
                    }

                    // The response replaces the global business configuration before the category
                    // and module checks below read it.
                    App.BusinessEntityConfiguration = response.BusinessEntity;
                    // Reads the configuration just replaced from the response, not the one used to
                    // build the request.
                    if (App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile)
                    {
                        var proceed = await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmRaiseJobcard, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);
                        // Declining the job card prompt returns to the previous page with the same
                        // parameters that a non-automobile save sends.
                        if (proceed == false)
                        {
                            await NavigationService.GoBackAsync(new NavigationParameters
                            {
                                { "CustomerId", response.CustomerId },
                                { "Passes", response.Passes }
                            });

                            return;
                        }

                        // The customer is already saved at this point. Only the job card
                        // continuation is blocked.
                        if (!SubscriptionHelper.IsModuleAvailable(App.BusinessEntityConfiguration, "Jobcard"))
                        {
                            await UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcard);
                            // finally sets CanNavigate again, so this assignment only takes effect
                            // earlier.
                            CanNavigate = true;
                            return;
                        }

                        // Only the pass belonging to the saved customer starts the vehicle and job
                        // card flow. If none is found, the page stays as it is.
                        var pass = response.Passes.Find(p => p.CustomerId == response.CustomerId);
                        // If the returned passes contain none for this customer, Save ends without
                        // navigating and the form stays open.
                        if (pass != null)
                        {
                            // The pass is wrapped in a CustomerViewModel and handed on, together
                            // with the navigation and service clients.
                            AutomobileHelperMethods.CheckCustomerVehicles(new CustomerViewModel(pass, false), NavigationService, false, ServiceClient);
                        }
                    }
                    else
                    {
                        // Non-automobile businesses return at once with the new CustomerId and all
                        // returned passes.
                        await NavigationService.GoBackAsync(new NavigationParameters
                        {
                            { "CustomerId", response.CustomerId },
                            { "Passes", response.Passes }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Hides the loading indicator whichever step threw, including the geocode call and
                // the post.
                UserDialogs.Instance.HideLoading();
                // Errors are sent to App Center only when online. Offline failures show the
                // no-internet message instead.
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
        /// async void, so setters do not wait for it, and IsDetailsFilled is written only after
        /// IsMobileNumberValid finishes. Registration rule example: with "+1", an empty ID or any
        /// 9-character ID passes and "12345" fails; in the other branch only a regex match passes
        /// locally.
        /// </summary>
        private async void CheckDetailsFilled()
        {
            // Recomputed on every change of a bound field, so it runs many times per edit. The
            // mobile check uses the stored number when masked, because the visible value is then
            // the masked form. Note that the later MobileNumber clause still reads the displayed
            // value and requires exactly 10 characters.
            IsDetailsFilled = (await IsMobileNumberValid(Mask == true ? _customer.MobileNumber : MobileNumber, showAlert: false)) &&
                         (UseCustomAddress == true && !string.IsNullOrWhiteSpace(AddressLine1) && !string.IsNullOrWhiteSpace(City) && !string.IsNullOrWhiteSpace(State) && !string.IsNullOrWhiteSpace(Pincode)
                          || (!string.IsNullOrWhiteSpace(Address))) &&
                         (!string.IsNullOrWhiteSpace(FirstName)) &&
                         (IsUsBusiness == false || !string.IsNullOrWhiteSpace(LastName)) &&
                         (!string.IsNullOrWhiteSpace(MobileNumber) && MobileNumber?.Length == 10) &&
                         (string.IsNullOrWhiteSpace(RegistrationId) || ValidateRegId == false && !string.IsNullOrWhiteSpace(RegistrationId) && RegistrationId.Length == RegIdLength || (!string.IsNullOrWhiteSpace(RegistrationId) && !string.IsNullOrWhiteSpace(ValidationRegex) && Regex.IsMatch(RegistrationId, ValidationRegex)));

            // The online check runs only once per distinct ID. _validated is cleared whenever
            // RegistrationId changes, and _validating stops overlapping calls, since every
            // keystroke re-enters this method.
            if (!string.IsNullOrWhiteSpace(RegistrationId) &&
                ValidateRegId &&
                !_validated &&
                !_validating)
            {
                try
                {
                    // Set before the request so that re-entrant calls from setters fired during
                    // the request skip the server check.
                    _validating = true;
                    UserDialogs.Instance.ShowLoading();

                    // The ID is trimmed and uppercased, the same form Save stores, so the verdict
                    // applies to the value that will be saved.
                    var response = await ServiceClient.PostAsync<ValidateRegistrationRequest, ValidateRegistrationResponse>(
                        MethodOperations.Post,
                        string.Empty,
                        "{0}/Business/ValidateRegistration",
                        new ValidateRegistrationRequest()
                        {
                            GSTIN = _gst,
                            RegistrationId = RegistrationId.Trim().ToUpper()
                        },
                        LocalSettings.DeviceInfo.Token);

                    // Hidden before the response is examined, so the alerts below appear without
                    // the overlay.
                    UserDialogs.Instance.HideLoading();

                    if (response != null)
                    {
                        // True blocks further requests for this ID. False lets the next field
                        // change send the request again, for example when editing the name after
                        // an invalid ID.
                        _validated = response.Valid;
                        // The server verdict can only narrow the local result. A valid response
                        // never turns IsDetailsFilled on by itself.
                        IsDetailsFilled = IsDetailsFilled && response.Valid;
                        if (!string.IsNullOrWhiteSpace(response.CompanyName))
                        {
                            // Setting CompanyName re-enters CheckDetailsFilled. _validating is
                            // still true here, so no second request is sent.
                            CompanyName = response.CompanyName;
                        }

                        _validated = response.Valid;

                        if (!string.IsNullOrWhiteSpace(response.MessageId))
                        {
                            // MessageId is a key into the AppMessages resources, resolved in the
                            // current culture. A key with no entry gives null from GetString.
                            await UserDialogs.Instance.AlertAsync(_resmgr.GetString(response.MessageId,
                                System.Threading.Thread.CurrentThread
                                    .CurrentCulture)
                            , AppResources.StringError, AppResources.StringOK);
                        }
                        else if (!string.IsNullOrWhiteSpace(response.Message))
                        {
                            await UserDialogs.Instance.AlertAsync(response.Message, AppResources.StringError, AppResources.StringOK);
                        }
                    }
                    else
                    {
                        // A null response or an exception blocks the form. Otherwise a failed
                        // check would leave the earlier local result standing.
                        IsDetailsFilled = false;
                        // A null response leaves _validated false, so the next change retries the
                        // request.
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorServerUnavailable, AppResources.StringError, AppResources.StringOK);
                    }
                }
                catch (Exception ex)
                {
                    // _validated is not touched here, so the next field change sends the request
                    // again.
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
                    // Cleared on every path, including exceptions, so later calls can validate
                    // again.
                    _validating = false;
                }
            }
        }

        /// <summary>
        /// The phone country code selects the registration rules: "+1" and "+971" use a length
        /// check only, and every other code uses the GSTIN regex with online validation and a state
        /// code. The ID is cleared because the old value may not fit the new rules.
        /// </summary>
        private void SetCountry()
        {
            // Example: "+44" matches neither code and falls to the last branch, using the regex,
            // the state code and online validation.
            if (LocalSettings.CountryCode == "+1")
            {
                _gst = false;
                RegIdLength = 9;
                ValidateRegId = false;
                ValidationRegex = string.Empty;
                ValidationError = string.Empty;
                StringRegistration = AppResources.StringCompanyTaxId;
                ShowStateCode = false;
            }
            else if (LocalSettings.CountryCode == "+971")
            {
                _gst = false;
                RegIdLength = 15;
                ValidateRegId = false;
                ValidationRegex = string.Empty;
                ValidationError = string.Empty;
                StringRegistration = AppResources.StringTaxId;
                ShowStateCode = false;
            }
            else
            {
                _gst = true;
                RegIdLength = 15;
                ValidateRegId = true;
                // With ValidateRegId true, CheckDetailsFilled accepts the ID locally only through
                // this regex, and RegIdLength is then not consulted.
                ValidationRegex = _gstRegex;
                ValidationError = AppResources.StringInvalidGSTIN;
                StringRegistration = AppResources.StringCompanyGSTIN;
                ShowStateCode = true;
            }

            // The setter fires RegistrationChanged only when the value differs. If RegistrationId
            // was already empty, the next line is what resets the verdict.
            RegistrationId = string.Empty;
            _validated = false;
        }

        /// <summary>
        /// Any change to the ID clears the previous server verdict before re-checking.
        /// </summary>
        private void RegistrationChanged()
        {
            // Cleared before the check so the changed ID triggers a fresh server request instead
            // of reusing the old verdict.
            _validated = false;
            CheckDetailsFilled();
        }

        /// <summary>
        /// No callback, so setting IsDetailsFilled never re-enters CheckDetailsFilled.
        /// </summary>
        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        public bool Male
        {
            get => _male;
            set => SetProperty(ref _male, value);
        }

        public bool Female
        {
            get => _female;
            set => SetProperty(ref _female, value);
        }

        /// <summary>
        /// Prism's SetProperty runs CheckDetailsFilled only when the new value differs from the
        /// stored one, after raising the property change.
        /// </summary>
        public string FirstName
        {
            get => _firstName;
            set => SetProperty(ref _firstName, value, CheckDetailsFilled);
        }

        public string LastName
        {
            get => _lastName;
            set => SetProperty(ref _lastName, value, CheckDetailsFilled);
        }

        public string Gender
        {
            get => _gender;
            set => SetProperty(ref _gender, value, CheckDetailsFilled);
        }

        public DateTime DOB
        {
            get => _dob;
            set => SetProperty(ref _dob, value, CheckDetailsFilled);
        }

        public string Address
        {
            get => _address;
            set => SetProperty(ref _address, value, CheckDetailsFilled);
        }

        /// <summary>
        /// No callback: OriginalAddress does not take part in the details check.
        /// </summary>
        public string OriginalAddress
        {
            get => _originalAddress;
            set => SetProperty(ref _originalAddress, value);
        }

        public string EmailId
        {
            get => _emailId;
            set => SetProperty(ref _emailId, value, CheckDetailsFilled);
        }
        public string MobileNumber
        {
            get => _mobileNumber;
            set => SetProperty(ref _mobileNumber, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Set once in the constructor. It has no callback, and the next check that runs picks up
        /// its value.
        /// </summary>
        public bool IsUsBusiness
        {
            get => _isUsBusiness;
            set => SetProperty(ref _isUsBusiness, value);
        }

        public string CompanyName
        {
            get => _companyName;
            set => SetProperty(ref _companyName, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Uses RegistrationChanged rather than CheckDetailsFilled directly, so the old server
        /// verdict is dropped first.
        /// </summary>
        public string RegistrationId
        {
            get => _registrationId;
            set => SetProperty(ref _registrationId, value, RegistrationChanged);
        }

        public string RegistrationCode
        {
            get => _registrationCode;
            set => SetProperty(ref _registrationCode, value, CheckDetailsFilled);
        }

        public string StringRegistration
        {
            get => _stringRegistration;
            set => SetProperty(ref _stringRegistration, value);
        }

        /// <summary>
        /// No callback. SetCountry clears RegistrationId after changing the rules, and that
        /// triggers the recheck.
        /// </summary>
        public string ValidationRegex
        {
            get => _validationRegex;
            set => SetProperty(ref _validationRegex, value);
        }

        public string ValidationError
        {
            get => _validationError;
            set => SetProperty(ref _validationError, value);
        }

        public int RegIdLength
        {
            get => _regIdLength;
            set => SetProperty(ref _regIdLength, value);
        }

        public bool ValidateRegId
        {
            get => _validateRegId;
            set => SetProperty(ref _validateRegId, value);
        }

        /// <summary>
        /// Recomputed after vehicle changes against _vehicleMaxCount.
        /// </summary>
        public bool CanAddVehicle
        {
            get => _canAddVehicle;
            set => SetProperty(ref _canAddVehicle, value);
        }

        public string StateCode
        {
            get => _stateCode;
            set => SetProperty(ref _stateCode, value);
        }

        /// <summary>
        /// Switches which address clause CheckDetailsFilled uses and which branch Save takes when
        /// building the address.
        /// </summary>
        public bool UseCustomAddress
        {
            get => _useCustomAddress;
            set => SetProperty(ref _useCustomAddress, value, CheckDetailsFilled);
        }

        public string Pincode
        {
            get => _pincode;
            set => SetProperty(ref _pincode, value, CheckDetailsFilled);
        }

        public string AddressLine1
        {
            get => _addressLine1;
            set => SetProperty(ref _addressLine1, value, CheckDetailsFilled);
        }

        public string City
        {
            get => _city;
            set => SetProperty(ref _city, value, CheckDetailsFilled);
        }

        public string State
        {
            get => _state;
            set => SetProperty(ref _state, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Replacing the collection raises a change. Adds and removes notify through the
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<VehicleDetailViewModel> Vehicles
        {
            get => _vehicles;
            set => SetProperty(ref _vehicles, value);
        }

        public bool NewCustomer
        {
            get => _newCustomer;
            set => SetProperty(ref _newCustomer, value);
        }

        /// <summary>
        /// No callback. Initialize assigns Mask before the masked fields, so their setters already
        /// see the final value.
        /// </summary>
        public bool Mask
        {
            get => _mask;
            set => SetProperty(ref _mask, value);
        }

        /// <summary>
        /// Save trims this and copies it onto _customer.
        /// </summary>
        public string CustomerKey
        {
            get => _customerKey;
            set => SetProperty(ref _customerKey, value);
        }

        /// <summary>
        /// True only in the branch of SetCountry that uses GSTIN rules.
        /// </summary>
        public bool ShowStateCode
        {
            get => _showStateCode;
            set => SetProperty(ref _showStateCode, value);
        }
    }
}
