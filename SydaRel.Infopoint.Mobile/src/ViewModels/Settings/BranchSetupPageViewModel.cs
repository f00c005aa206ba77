/*
 * Backs the page that creates or edits one branch location, either during a new business
 * registration or later from settings. Initialize fills the bound properties from a BranchLocation
 * passed in the navigation parameters, or sets defaults when none is passed. Most setters re-run
 * CheckDetailsFilled, which keeps IsDetailsFilled current and, during a new registration, asks the
 * server once per registration id whether that id is valid. Save reads the properties back,
 * geocodes the address and builds a fresh BranchLocation. It then either keeps the branch locally
 * and continues to UserSetupPage, or posts it to the server and goes back. The commands share
 * CanNavigate, which the longer async handlers clear while they run.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    /// <summary>
    /// Holds an editable copy of a branch's settings as bindable properties. Numeric settings stay
    /// strings while the user edits them and are parsed only in Save, where text that fails
    /// TryParse becomes 0.
    /// </summary>
    public class BranchSetupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Written only by CheckDetailsFilled; Save returns without doing anything while it is
        /// false.
        /// </summary>
        private bool _isDetailsFilled;
        private bool _corporate;
        private bool _paymentsEnabled;
        private bool _payoutsEnabled;
        private bool _autoPay;
        private bool _autoPayImmediate;
        private bool _canDelete;
        /// <summary>
        /// Read from the "NewRegistration" parameter. It decides whether Save keeps the branch
        /// locally and moves to UserSetupPage, or posts it to the server and goes back.
        /// </summary>
        private bool _newRegistration;
        private bool _reservation;
        private bool _paymentRequired;
        private bool _reserveProducts;
        private bool _reservationAtUserLevel;
        private bool _isOdometerMandatory;
        private bool _sendAutomaticMessage;
        private bool _sendServiceReminder;
        private bool _reservationConfirmedByCustomer;
        private bool _reservationPaymentRefundable;
        private bool _isUSBusiness;
        private bool _twoWheeler;
        private bool _fourWheeler;
        private bool _canEditVehicleType;
        private bool _isAutomobile;
        private bool _fetchServiceLocations;
        private bool _showInvoice;
        private bool _showPopup;
        /// <summary>
        /// When false, a registration id can pass CheckDetailsFilled on its length alone, measured
        /// against RegIdLength.
        /// </summary>
        private bool _validateRegId;
        /// <summary>
        /// True once the server has accepted the current registration id, or when an existing
        /// branch is loaded. Any change to the id clears it, so the server check runs again for the
        /// new value.
        /// </summary>
        private bool _validated;
        /// <summary>
        /// Set while a ValidateRegistration request is in flight, so the many setters that re-run
        /// CheckDetailsFilled do not start a second request.
        /// </summary>
        private bool _validating;
        /// <summary>
        /// Set only by ValidateGST for India or for a new branch, and sent as the GSTIN flag of the
        /// validation request.
        /// </summary>
        private bool _gst;
        private bool _showGSTIN;
        private bool _showStateCode;

        /// <summary>
        /// Keeps the address as it was loaded, apart from BranchAddress, which the user edits and
        /// Save geocodes.
        /// </summary>
        private string _originalAddress;
        private string _branchAddress;
        private string _branchName;
        private string _taxPercent;
        private string _contactName;
        private string _contactPhone;
        private string _paymentPercent;
        private string _contactEmailId;
        private string _maxDays;
        private string _timeInterval;
        private string _countPerSlot;
        private string _stringSave;
        /// <summary>
        /// These three values come from the navigation parameters and are passed on unchanged to
        /// UserSetupPage after a new registration.
        /// </summary>
        private string _emailId;
        private string _firstName;
        private string _lastName;
        private string _receiptCaption;
        private string _stateCode;
        private string _contactAdditionalPhone;
        private string _registrationId;
        private string _validationRegex;
        private string _validationError;
        private string _beneficiaryName;
        private string _bankName;
        private string _accountNumber;
        private string _bankBranchName;
        private string _ifscCode;
        private string _invoiceSuffix;
        private string _incoicePrefix;
        private string _stringRegistration;

        /// <summary>
        /// These are local times of day. Initialize converts stored UTC values into them, and Save
        /// converts them back before storing.
        /// </summary>
        private TimeSpan _serviceStart;
        private TimeSpan _serviceEnd;
        private TimeSpan _reminderTime;

        private int _daysToRemindBeforeService;
        /// <summary>
        /// The length a registration id must have when it is checked by length alone: 15 by
        /// default, or 9 for a US branch.
        /// </summary>
        private int _regIdLength;

        /// <summary>
        /// Null means a new branch is being created. Save copies beacons, payout, QR code URL,
        /// status and reservation documents from it when editing.
        /// </summary>
        private BranchLocation _branch;
        private VehicleTypes _selectedVehicleType;
        private InvoiceLabel _invoiceLabel;

        /// <summary>
        /// NewInvoiceLabel refuses to open its popup once this holds 4 labels. Save copies the
        /// whole list into the branch.
        /// </summary>
        private ObservableCollection<InvoiceLabel> _invoiceLabels = new ObservableCollection<InvoiceLabel>();
        /// <summary>
        /// Editable rows for job types and inventory items. Save reads them only for automobile
        /// businesses.
        /// </summary>
        private ObservableCollection<CheckSelectItemViewModel> _jobTypes = new ObservableCollection<CheckSelectItemViewModel>();
        private ObservableCollection<InventoryCheckSelectitemViewModel> _inventoryItems = new ObservableCollection<InventoryCheckSelectitemViewModel>();

        /// <summary>
        /// Every command observes CanNavigate. While a handler has set it to false, all of these
        /// buttons are disabled.
        /// </summary>
        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }
        public DelegateCommand CommandJobTypes { get; set; }
        public DelegateCommand<CheckSelectItemViewModel> CommandDeleteJobTypes { get; set; }
        public DelegateCommand CommandInventoryItems { get; set; }
        public DelegateCommand<InventoryCheckSelectitemViewModel> CommandDeleteInventoryItems { get; set; }
        public DelegateCommand CommandOpenInvoiceLabel { get; set; }
        public DelegateCommand CommandInvoiceLabelClose { get; set; }
        public DelegateCommand CommandSaveInvoiceLabel { get; set; }

        /// <summary>
        /// Because CanExecute is tied to CanNavigate, a second Save or Delete cannot start while
        /// the first one awaits a dialog, the geocoder or the server.
        /// </summary>
        public BranchSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(DeleteBranch).ObservesCanExecute(() => CanNavigate);
            CommandJobTypes = new DelegateCommand(ListOfJobTypes).ObservesCanExecute(() => CanNavigate);
            CommandDeleteJobTypes = new DelegateCommand<CheckSelectItemViewModel>(RemoveJobTypes).ObservesCanExecute(() => CanNavigate);
            CommandInventoryItems = new DelegateCommand(Inventory).ObservesCanExecute(() => CanNavigate);
            CommandDeleteInventoryItems = new DelegateCommand<InventoryCheckSelectitemViewModel>(RemoveInventoryItems).ObservesCanExecute(() => CanNavigate);
            CommandOpenInvoiceLabel = new DelegateCommand(NewInvoiceLabel).ObservesCanExecute(() => CanNavigate);
            CommandInvoiceLabelClose = new DelegateCommand(InvoiceLabelClose).ObservesCanExecute(() => CanNavigate);
            CommandSaveInvoiceLabel = new DelegateCommand(SaveInvoiceLabel).ObservesCanExecute(() => CanNavigate);
        }

        /// <summary>
        /// Runs once on navigation and takes one of two paths. With a "Branch" parameter it loads
        /// that branch for editing. Without one it sets defaults for a new branch. Both paths then
        /// fill the job types and inventory items and decide which tax fields are shown.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            _newRegistration = parameters.GetValue<bool>("NewRegistration");

            // During registration the button reads Next, because Save continues to the user setup
            // page instead of saving to the server.
            StringSave = _newRegistration ? AppResources.StringNext : AppResources.StringSave;

            _emailId = parameters.GetValue<string>("EmailId");

            ContactEmailId = parameters.GetValue<string>("EmailId");

            _firstName = parameters.GetValue<string>("FirstName");

            _lastName = parameters.GetValue<string>("LastName");

            // This prefill from the registration names is overwritten by the stored contact name
            // when a branch is being edited.
            ContactName = $"{_firstName} {_lastName}";

            // Admins always see invoice settings. Other users see them only when their role is
            // None; a null user yields false, because the null-conditional comparison is false.
            ShowInvoice = App.Admin ? true : LocalSettings.User?.Role == UserRoles.None;

            IsAutomobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;

            _branch = parameters.GetValue<BranchLocation>("Branch");

            // Must run before the branch values are loaded. It resets RegistrationId, and the id
            // is then reloaded from the branch further down.
            ValidateGST();

            if (_branch != null)
            {
                // Only an admin editing an existing branch can delete it; for a new branch
                // CanDelete stays false.
                CanDelete = App.Admin;

                // Branch details

                Reservation = !_branch.ReservationsDisabled;

                OriginalAddress = _branch.Address;

                BranchAddress = _branch.Address;

                BranchName = _branch.BranchName;

                TaxPercent = _branch.TaxPercent.ToString("0.00");

                Corporate = _branch.Corporate;

                ContactName = _branch.ContactName;

                ContactPhone = _branch.ContactPhoneNumber;

                ContactAdditionalPhone = _branch.AdditionalPhoneNumber;

                ContactEmailId = _branch.ContactEmailId;

                PaymentsEnabled = _branch.PaymentsEnabled;

                PayoutsEnabled = _branch.PayoutsEnabled;

                SelectedVehicleType = _branch.VehicleType;

                // A branch with no vehicle type shows as four-wheeler, matching the default for
                // new branches.
                FourWheeler = SelectedVehicleType == VehicleTypes.FourWheeler || SelectedVehicleType == VehicleTypes.None;

                TwoWheeler = SelectedVehicleType == VehicleTypes.TwoWheeler;

                AutoPay = _branch.AutoPayEnabled;

                AutoPayImmediate = _branch.AutoPayImmediate;

                // Reservation details

                var start = _branch.ServiceStartTime.ToLocalTime();

                // Seconds are dropped. For example, a stored UTC start of 02:30 shown in a
                // UTC+05:30 zone becomes 08:00.
                ServiceStart = new TimeSpan(start.Hour, start.Minute, 0);

                var end = _branch.ServiceEndTime.ToLocalTime();

                ServiceEnd = new TimeSpan(end.Hour, end.Minute, 0);

                // Stored numbers become strings for the entry fields; Save parses them back with
                // TryParse.
                MaxDays = _branch.ReservationMaxDays.ToString("0");

                TimeInterval = _branch.ReservationTimeInterval.ToString("0");

                CountPerSlot = _branch.ReservationCountPerSlot.ToString("0");

                ReserveProducts = _branch.ReserveProducts;

                PaymentRequired = _branch.ReservationPaymentRequired;

                PaymentPercent = _branch.ReservationPaymentPercent.ToString("0.00");

                ReceiptCaption = _branch.ReceiptCaption;

                ReservationAtUserLevel = _branch.ReservationAtUserLevel;

                ReservationConfirmedByCustomer = _branch.ReservationConfirmedByCustomer;

                ReservationPaymentRefundable = _branch.ReservationPaymentRefundable;

                StateCode = _branch.StateCode;

                IsUSBusiness = _branch.IsBusinessCountryUSA();

                // App Specific

                CanEditVehicleType = false;

                FetchServiceLocations = _branch.FetchServiceLocations;

                IsOdometerMandatory = _branch.IsOdometerReadingsMandatory;

                SendAutomaticMessage = _branch.SendAutomaticMessage;

                SendServiceReminder = _branch.SendServiceReminder;

                DaysToRemindBeforeService = _branch.DaysToRemindBeforeService;

                RegistrationId = _branch.RegistrationId;

                // Must come after RegistrationId is set. That setter runs RegistrationChanged,
                // which clears _validated, so a stored id counts as already validated and is not
                // sent to the server again.
                _validated = true;

                // The trigger time is stored as a UTC time of day in ticks. It is added to today's
                // UTC date to convert it to a local time of day. Save reverses this at
                // rTimeSpan.
                var reminderSpan = DateTime.UtcNow.Date.Add(_branch.ServiceReminderTriggerTime).ToLocalTime();

                // Only the time of day is kept. For example, a stored 20:00 UTC shown in UTC+05:30
                // gives 01:30.
                ReminderTime = reminderSpan.TimeOfDay;

                // Labels are added to the existing collection one by one, so the page's bound list
                // raises its change events.
                if (_branch.InvoiceLabels != null && _branch.InvoiceLabels.Any())
                {
                    foreach (var label in _branch.InvoiceLabels)
                    {
                        InvoiceLabels.Add(label);
                    }
                }

                // Without stored bank details the bank fields stay null. Save still writes a
                // BankDetails object holding those nulls.
                if (_branch.BankDetails != null)
                {
                    BeneficiaryName = _branch.BankDetails.BeneficiaryName;

                    BankName = _branch.BankDetails.BankName;

                    AccountNumber = _branch.BankDetails.AccountNumber;

                    IFSCCode = _branch.BankDetails.IFSCCode;

                    BankBranchName = _branch.BankDetails.Branch;
                }

                InvoicePrefix = _branch.InvoicePrefix;

                InvoiceSuffix = _branch.InvoiceSuffix;

                // Chooses the label of the registration field: company tax id for the US, tax id
                // for the UAE, GSTIN otherwise.
                StringRegistration = IsUSBusiness ? AppResources.StringCompanyTaxId : _branch.IsBusinessCountryUAE() ? AppResources.StringTaxId : AppResources.StringCompanyGSTIN;
            }
            else
            {
                // A new branch defaults to service hours of 08:00 to 20:00.
                ServiceStart = new TimeSpan(8, 0, 0);

                ServiceEnd = new TimeSpan(20, 0, 0);

                // With no branch to ask, the country is inferred from the business currency. "USD"
                // marks the business as a US business here, and "AED" selects the UAE label below.
                IsUSBusiness = App.BusinessEntityConfiguration.Currency == "USD";

                Corporate = false;

                FourWheeler = true;

                CanEditVehicleType = true;

                StringRegistration = IsUSBusiness ? AppResources.StringCompanyTaxId : App.BusinessEntityConfiguration.Currency == "AED" ? AppResources.StringTaxId : AppResources.StringCompanyGSTIN;
            }

            // US businesses get no job types or inventory items, so those lists stay empty.
            if (!IsUSBusiness)
            {
                PopulateInventoryItemsAndJobTypes();
            }

            // Grocery businesses never see GSTIN or state code. For the others, GSTIN follows
            // ShowInvoice, and the state code appears only for India, judged by the branch or, for
            // a new branch, by the currency "INR".
            if (App.BusinessEntityConfiguration.Category == BusinessCategories.Grocery)
            {
                ShowGSTIN = false;

                ShowStateCode = false;
            }
            else
            {
                ShowGSTIN = ShowInvoice;

                if (_branch != null)
                {
                    ShowStateCode = _branch.IsBusinessCountryIndia();
                }
                else
                {
                    ShowStateCode = App.BusinessEntityConfiguration.Currency == "INR";
                }
            }

            // The base initialization runs last, after all the properties above have been set.
            base.Initialize(parameters);
        }

        /// <summary>
        /// Opens the popup for a new invoice label, bound to a blank InvoiceLabel. It stops with an
        /// error once 4 labels exist.
        /// </summary>
        private async void NewInvoiceLabel()
        {
            if (InvoiceLabels.Count >= 4)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.AddInvoiceLabel, AppResources.StringError, AppResources.StringOK);
                return;
            }

            InvoiceLabel = new InvoiceLabel();

            ShowPopup = true;
        }

        /// <summary>
        /// Only hides the popup. The draft label stays in InvoiceLabel until NewInvoiceLabel or
        /// SaveInvoiceLabel replaces it.
        /// </summary>
        private void InvoiceLabelClose()
        {
            ShowPopup = false;
        }

        /// <summary>
        /// Adds the draft label after three checks: its description must not be blank, the user
        /// must confirm, and the description must be new. Every exit sets CanNavigate back to true.
        /// </summary>
        private async void SaveInvoiceLabel()
        {
            CanNavigate = false;

            if (string.IsNullOrWhiteSpace(InvoiceLabel.Description))
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorValidDescription, AppResources.StringError, AppResources.StringOK);
                CanNavigate = true;
                return;
            }

            if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmInvoiceLabel, AppResources.StringConfirm, AppResources.StringContinue, AppResources.StringCancel))
            {
                CanNavigate = true;
                return;
            }

            // Takes a snapshot of the current labels, used both for the duplicate check and to
            // rebuild the collection.
            var invoiceLabelList = InvoiceLabels.ToList();

            // Descriptions are compared without regard to case, so "Inv1" counts as a duplicate of
            // "INV1".
            if (invoiceLabelList.Any(i => string.Equals(i.Description, InvoiceLabel.Description, StringComparison.OrdinalIgnoreCase)))
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.StringDescriptionValid, AppResources.StringError, AppResources.StringOK);
                CanNavigate = true;
                return;
            }

            // Rebuilds the bound collection from the snapshot, with the new label appended after
            // the existing ones.
            InvoiceLabels.Clear();

            invoiceLabelList.Add(InvoiceLabel);

            foreach (var label in invoiceLabelList)
            {
                InvoiceLabels.Add(label);
            }

            // A fresh InvoiceLabel means the popup's fields are blank the next time it opens.
            InvoiceLabel = new InvoiceLabel();
            InvoiceLabelClose();

            CanNavigate = true;
        }

        /// <summary>
        /// Uses the branch's own job types and inventory items when it has any. Otherwise it takes
        /// the defaults from AutomobileHelper, asking for the four-wheeler set unless the app's
        /// current branch is a two-wheeler.
        /// </summary>
        private void PopulateInventoryItemsAndJobTypes()
        {
            var jobTypes = (_branch?.JobTypes != null && _branch.JobTypes.Any()) ? _branch.JobTypes : AutomobileHelper.GetJobTypes(!(App.Branch.VehicleType == VehicleTypes.TwoWheeler));

            foreach (var job in jobTypes)
            {
                // Inserting at index 0 reverses the source order: job types ["A", "B", "C"] are
                // shown as C, B, A.
                JobTypes.Insert(0, new CheckSelectItemViewModel { Description = job });
            }

            var inventoryItems = (_branch?.InventoryItem != null && _branch.InventoryItem.Any()) ? _branch.InventoryItem : AutomobileHelper.GetInventoryItems(!(App.Branch.VehicleType == VehicleTypes.TwoWheeler));

            foreach (var item in inventoryItems)
            {
                // Each dictionary key becomes the item's description, and its value becomes the
                // flag that enables a comment on that item.
                InventoryItems.Insert(0, new InventoryCheckSelectitemViewModel { Description = item.Key, AdditionalInfo = string.Empty, IsCommentEnable = item.Value });
            }
        }

        /// <summary>
        /// Checks the form, geocodes the address, builds a new BranchLocation from the properties
        /// and persists it. Returns before the loading dialog leave nothing to hide, and the
        /// finally block re-enables the commands on every exit.
        /// </summary>
        private async void Save()
        {
            try
            {
                CanNavigate = false;

                // These start empty, so a business that is not an automobile business saves empty
                // job type and inventory lists.
                var jobTypes = new List<string>();
                var inventoryItems = new Dictionary<string, bool>();

                var invoiceLabels = new List<InvoiceLabel>();

                foreach (var s in InvoiceLabels)
                {
                    invoiceLabels.Add(s);
                }

                if (IsAutomobile)
                {
                    jobTypes = JobTypes.Select(c => c.Description).ToList();

                    foreach (var item in InventoryItems)
                    {
                        // Dictionary.Add throws on a repeated description. Inventory skips exact
                        // repeats when adding, and any throw here is handled by the catch below.
                        inventoryItems.Add(item.Description, item.IsCommentEnable);
                    }
                }

                // With reservations enabled, an overnight range such as 22:00 to 06:00 is
                // rejected. Equal start and end times are already blocked by CheckDetailsFilled.
                if (Reservation && ServiceStart > ServiceEnd)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorTimeChecking, AppResources.StringError, AppResources.StringOK);
                    return;
                }


                // For a new branch in India or the UAE, when the app's current branch is in one of
                // those countries, an empty label list gets one active, tax-included label. It is
                // numbered after the existing branches: with 2 branches it is named "INV3".
                if (_branch == null)
                {
                    if (App.Branch?.IsBusinessCountryIndia() == true || App.Branch?.IsBusinessCountryUAE() == true)
                    {
                        if (invoiceLabels.Any() == false)
                        {
                            invoiceLabels.Add(new InvoiceLabel()
                            {
                                Active = true,
                                TaxIncluded = true,
                                Description = $"INV{App.BusinessEntityConfiguration.BranchLocations.Count() + 1}",
                                InvoiceNumber = 0
                            });
                        }
                    }
                }

                // Businesses in India and the UAE need at least one active invoice label before
                // the branch can be saved.
                if ((App.Branch?.IsBusinessCountryIndia() == true || App.Branch?.IsBusinessCountryUAE() == true) && !invoiceLabels.Any(i => i.Active))
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.InfoAtleastOneActiveInvoiceLabelRequired, AppResources.StringInfo, AppResources.StringOK);
                    CanNavigate = true;
                    return;
                }

                if (_branch == null)
                {
                    if (App.Branch?.IsBusinessCountryIndia() == true || App.Branch?.IsBusinessCountryUAE() == true)
                    {
                        if (invoiceLabels.Any() == false)
                        {
                            invoiceLabels.Add(new InvoiceLabel()
                            {
                                Active = true,
                                TaxIncluded = true,
                                Description = $"INV{App.BusinessEntityConfiguration.BranchLocations.Count() + 1}",
                                InvoiceNumber = 0
                            });
                        }
                    }
                }

                if ((App.Branch?.IsBusinessCountryIndia() == true || App.Branch?.IsBusinessCountryUAE() == true) && !invoiceLabels.Any(i => i.Active))
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.InfoAtleastOneActiveInvoiceLabelRequired, AppResources.StringInfo, AppResources.StringOK);
                    CanNavigate = true;
                    return;
                }

                // Returns without a message. The state it checks is kept up to date by
                // CheckDetailsFilled as the properties change.
                if (!IsDetailsFilled)
                {
                    return;
                }

                // Only edits ask for confirmation; during registration the page moves straight on.
                if (!_newRegistration && !await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    return;
                }

                // The loading dialog is hidden again on every later exit: geocode failure,
                // navigation to user setup, after the server reply, and in the catch.
                UserDialogs.Instance.ShowLoading();

                // Address parts the geocoder does not return stay empty strings.
                string brcity = string.Empty, brState = string.Empty, brCountry = string.Empty, brzipCode = string.Empty, line1 = string.Empty, line2 = string.Empty;

                // Starts as the typed text. It is replaced by the geocoder's formatted address
                // only when geocoding succeeds.
                var address = BranchAddress;

                // The coordinates stay 0 when the address is blank.
                var latitude = 0.0;
                var longitude = 0.0;

                if (!string.IsNullOrWhiteSpace(BranchAddress))
                {
                    // Any status other than "ok", compared without case, aborts the save with an
                    // invalid-address message. This includes a null result or a null status.
                    var geocodeResult = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, BranchAddress);

                    if (geocodeResult?.Status?.ToLower() == "ok")
                    {
                        // Only the first geocoding result is used.
                        address = geocodeResult.Results[0].FormattedAddress;

                        // Each address part follows the same pattern: take the first component
                        // that carries the given type. Street number, route, locality, first-level
                        // area and postal code use the long name; country uses the short name,
                        // which the Google Geocoding API gives as a two-letter code.
                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("street_number"))
                        {
                            var addrCompononet = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("street_number"));

                            if (addrCompononet != null)
                            {
                                line1 = addrCompononet.LongName ?? string.Empty;
                            }
                        }

                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("route"))
                        {
                            var addrCompononet = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("route"));

                            if (addrCompononet != null)
                            {
                                line2 = addrCompononet.LongName ?? string.Empty;
                            }
                        }

                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("locality"))
                        {
                            var addrCompononet = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("locality"));

                            if (addrCompononet != null)
                            {
                                brcity = addrCompononet.LongName ?? string.Empty;
                            }
                        }

                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_1"))
                        {
                            var addrCompononet = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_1"));

                            if (addrCompononet != null)
                            {
                                brState = addrCompononet.LongName ?? string.Empty;
                            }
                        }

                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("country"))
                        {
                            var addrCompononet = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("country"));

                            if (addrCompononet != null)
                            {
                                brCountry = addrCompononet.ShortName ?? string.Empty;
                            }
                        }

                        if (geocodeResult.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("postal_code"))
                        {
                            var addrCompononet = geocodeResult.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("postal_code"));

                            if (addrCompononet != null)
                            {
                                brzipCode = addrCompononet.LongName ?? string.Empty;
                            }
                        }

                        // Coordinates are taken only from a successful geocode; otherwise they
                        // remain 0.
                        latitude = geocodeResult.Results[0].Geometry.Location.Lat;

                        longitude = geocodeResult.Results[0].Geometry.Location.Lng;
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();

                        await UserDialogs.Instance.AlertAsync(AppMessages.InvalidAddress, AppResources.StringError, AppResources.StringOK);

                        return;
                    }
                }

                // Registration keeps a single branch. Clearing the list first means the id
                // computed below becomes "001".
                if (_newRegistration)
                {
                    App.BusinessEntityConfiguration.BranchLocations.Clear();
                }

                if (_branch == null)
                {
                    if (App.Branch?.IsBusinessCountryIndia() == true || App.Branch?.IsBusinessCountryUAE() == true)
                    {
                        if (invoiceLabels.Any() == false)
                        {
                            invoiceLabels.Add(new InvoiceLabel()
                            {
                                Active = true,
                                TaxIncluded = true,
                                Description = $"INV{App.BusinessEntityConfiguration.BranchLocations.Count() + 1}",
                                InvoiceNumber = 0
                            });
                        }
                    }
                }

                // An edited branch keeps its id. A new branch gets one more than the highest
                // numeric id, padded to three digits: ids "001" and "004" give "005", and an empty
                // list gives "001". An id that is not a number makes int.Parse throw, which the
                // catch handles.
                var branchId = _branch?.BranchId ?? (App.BusinessEntityConfiguration.BranchLocations != null && App.BusinessEntityConfiguration.BranchLocations.Any() ? App.BusinessEntityConfiguration.BranchLocations.Max(c => int.Parse(c.BranchId)) + 1 : 1).ToString("000");

                // Turns the local reminder time back into a UTC time of day. In UTC+05:30, a local
                // 09:00 is stored as 03:30.
                var rTime = ReminderTime;
                var rSpan = DateTime.Today.Add(rTime).ToUniversalTime();
                var rTimeSpan = rSpan.TimeOfDay;

                // The geocoded address replaces the typed one only for country code "+1".
                // AddressLine1 joins street number and route with a space, so "12" and "Main St"
                // give "12 Main St". Vehicle type is kept only for automobile businesses in "+91"
                // or "+971"; otherwise it is None. Service times use today's date with Local kind.
                // Automobile-only options are forced to false for other businesses. Text that
                // fails TryParse becomes 0.
                var branch = new BranchLocation
                {
                    Address = LocalSettings.CountryCode == "+1" ? address : BranchAddress,

                    AddressLine1 = $"{line1} {line2}",

                    RegistrationId = RegistrationId?.Trim().ToUpper() ?? string.Empty,

                    AddressLine2 = string.Empty,

                    AddressLine3 = string.Empty,

                    AutoPayEnabled = AutoPay,

                    AutoPayImmediate = AutoPayImmediate,

                    Beacons = _branch?.Beacons ?? new List<BeaconDevice>(),

                    BranchId = branchId,

                    BranchName = BranchName?.Trim(),

                    City = brcity,

                    ContactEmailId = ContactEmailId?.ToLower().Trim(),

                    ContactName = ContactName?.Trim(),

                    ContactPhoneNumber = ContactPhone,

                    AdditionalPhoneNumber = ContactAdditionalPhone,

                    Corporate = Corporate,

                    Country = brCountry,

                    CountryCode = _branch?.CountryCode ?? LocalSettings.CountryCode,

                    Latitude = latitude,

                    Longitude = longitude,

                    VehicleType = ((LocalSettings.CountryCode == "+91" || LocalSettings.CountryCode == "+971") && IsAutomobile) ? SelectedVehicleType : VehicleTypes.None,

                    MessagingId = string.Empty,

                    PaymentsEnabled = PaymentsEnabled,

                    PayoutsEnabled = PayoutsEnabled,

                    Payout = _branch?.Payout,

                    ProductsDT = _branch?.ProductsDT ?? new DateTime(),

                    QRCodeUrl = _branch?.QRCodeUrl ?? string.Empty,

                    ReceiptCaption = ReceiptCaption,

                    ReservationAtUserLevel = ReservationAtUserLevel,

                    ReservationConfirmedByCustomer = ReservationConfirmedByCustomer,

                    ReservationCountPerSlot = int.TryParse(CountPerSlot, out int cps) ? cps : 0,

                    ReservationMaxDays = int.TryParse(MaxDays, out int mxd) ? mxd : 0,

                    ReservationPaymentPercent = decimal.TryParse(PaymentPercent, out decimal pcr) ? pcr : 0.0M,

                    ReservationPaymentRefundable = ReservationPaymentRefundable,

                    ReservationPaymentRequired = PaymentRequired,

                    ReservationTimeInterval = int.TryParse(TimeInterval, out int tiv) ? tiv : 0,

                    ReservationsDisabled = !Reservation,

                    ReserveProducts = ReserveProducts,

                    ServiceEndTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ServiceEnd.Hours, ServiceEnd.Minutes, 0, DateTimeKind.Local),

                    ServiceStartTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, ServiceStart.Hours, ServiceStart.Minutes, 0, DateTimeKind.Local),

                    State = brState,

                    StateCode = StateCode,

                    Status = _branch?.Status ?? BranchStatus.Active,

                    TaxPercent = decimal.TryParse(TaxPercent, out decimal txp) ? txp : 0.0M,

                    ZipCode = brzipCode,

                    ReservationDocs = _branch?.ReservationDocs ?? new List<string>(),

                    FetchServiceLocations = IsAutomobile ? FetchServiceLocations : false,

                    IsOdometerReadingsMandatory = IsAutomobile ? IsOdometerMandatory : false,

                    SendAutomaticMessage = SendAutomaticMessage,

                    SendServiceReminder = IsAutomobile ? SendServiceReminder : false,

                    DaysToRemindBeforeService = DaysToRemindBeforeService,

                    ServiceReminderTriggerTime = rTimeSpan,

                    JobTypes = jobTypes ?? new List<string>(),

                    InventoryItem = inventoryItems ?? new Dictionary<string, bool>(),

                    InvoiceLabels = invoiceLabels ?? new List<InvoiceLabel>(),

                    BankDetails = new BankDetails
                    {
                        BeneficiaryName = BeneficiaryName,

                        BankName = BankName,

                        AccountNumber = AccountNumber,

                        Branch = BankBranchName,

                        IFSCCode = IFSCCode,
                    },

                    InvoicePrefix = InvoicePrefix,

                    InvoiceSuffix = InvoiceSuffix,
                };

                // A new registration is not posted to the server here. The branch becomes the
                // app's current branch, is added to the business's list, and the flow continues to
                // user setup.
                if (_newRegistration)
                {
                    App.Branch = branch;

                    App.BusinessEntityConfiguration.BranchLocations.Add(branch);

                    UserDialogs.Instance.HideLoading();

                    await NavigationService.NavigateAsync("UserSetupPage", new NavigationParameters { { "EmailId", _emailId }, { "FirstName", _firstName }, { "LastName", _lastName }, { "NewRegistration", true } });
                }
                else
                {
                    // The edited branch is sent to SaveBranch with the device token. On success
                    // the reply carries the whole business.
                    var entity = await ServiceClient.PostAsync<BranchRequest, BranchResponse>(MethodOperations.Update, "Post", "{0}/Business/SaveBranch", new BranchRequest
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        Branch = branch,
                    }, LocalSettings.DeviceInfo.Token);

                    UserDialogs.Instance.HideLoading();

                    // A null reply leaves the page open without a message; the loading dialog is
                    // already hidden.
                    if (entity != null)
                    {
                        // The app's current branch is replaced only when it is the branch that was
                        // edited.
                        if (App.Branch.BranchId == branchId)
                        {
                            App.Branch = branch;
                        }

                        App.BusinessEntityConfiguration = entity.Business;

                        // For admins, the locally stored copy of this business is updated too: the
                        // old branch entry with the same id is removed and the new one added.
                        if (App.Admin && LocalSettings.BusinessEntities.Any())
                        {
                            var branchToCopy = LocalSettings.BusinessEntities.Find(b => b.Id == App.BusinessEntityConfiguration.Id).BranchLocations.Find(b => b.BranchId == branch.BranchId);

                            LocalSettings.BusinessEntities.Find(b => b.Id == App.BusinessEntityConfiguration.Id).BranchLocations.Remove(branchToCopy);

                            LocalSettings.BusinessEntities.Find(b => b.Id == App.BusinessEntityConfiguration.Id).BranchLocations.Add(branch);
                        }

                        await NavigationService.GoBackAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                // With internet access the error is reported to App Center Crashes and its message
                // shown. Without access an offline message is shown instead. DeleteBranch and
                // CheckDetailsFilled handle errors the same way.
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
                // Runs on every exit, including the early returns inside the try, so the commands
                // are always enabled again.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Prompts for a job type name and adds the trimmed value at the top. A blank entry, or one
        /// that exactly matches an existing description (case-sensitive), adds nothing.
        /// </summary>
        private async void ListOfJobTypes()
        {
            CanNavigate = false;

            var jobTypes = await UserDialogs.Instance.PromptAsync(AppMessages.AddJobTypes, "Add", AppResources.StringAdd, AppResources.StringCancel, "    Enter Item Name");

            if (!string.IsNullOrWhiteSpace(jobTypes.Value))
            {
                if (!JobTypes.Any(c => c.Description == jobTypes.Value.Trim()))
                {
                    JobTypes.Insert(0, new CheckSelectItemViewModel { Description = jobTypes.Value.Trim() });
                }
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Removes the given row object. A row that is not in the collection leaves it unchanged.
        /// </summary>
        private void RemoveJobTypes(CheckSelectItemViewModel jobtypes)
        {
            JobTypes.Remove(jobtypes);
        }

        private void RemoveInventoryItems(InventoryCheckSelectitemViewModel inventoryItems)
        {
            InventoryItems.Remove(inventoryItems);
        }

        /// <summary>
        /// Same flow as ListOfJobTypes, for inventory items. A new item's comment flag is left at
        /// whatever the row type gives it.
        /// </summary>
        private async void Inventory()
        {
            CanNavigate = false;

            var inventory = await UserDialogs.Instance.PromptAsync(AppMessages.AddInventoryItems, "Add", AppResources.StringAdd, AppResources.StringCancel, "    Enter Item Name");

            if (!string.IsNullOrWhiteSpace(inventory.Value))
            {
                if (!InventoryItems.Any(c => c.Description == inventory.Value.Trim()))
                {
                    InventoryItems.Insert(0, new InventoryCheckSelectitemViewModel { Description = inventory.Value.Trim() });
                }
            }

            CanNavigate = true;
        }

        /// <summary>
        /// After the user confirms, posts the loaded branch with Delete set to DeleteBranch. If a
        /// business comes back, it replaces the app's configuration and the page goes back.
        /// </summary>
        private async void DeleteBranch()
        {
            try
            {
                CanNavigate = false;

                var result = await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteBranch, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);

                if (!result)
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                var brachEntity = await ServiceClient.PostAsync<BranchRequest, BranchResponse>(MethodOperations.Update, "Post", "{0}/Business/DeleteBranch", new BranchRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    Branch = _branch,
                    Delete = true
                }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                // A null reply leaves the page open and the configuration unchanged.
                if (brachEntity != null)
                {
                    App.BusinessEntityConfiguration = brachEntity.Business;

                    await NavigationService.GoBackAsync();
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
        /// Applies GST rules when there is no branch yet or the branch is in India; elsewhere an id
        /// passes on its length alone (9 characters for a US tax id, 15 otherwise). In every case
        /// it clears RegistrationId and _validated. Initialize reloads the branch's id afterwards,
        /// and that setter triggers RegistrationChanged.
        /// </summary>
        private void ValidateGST()
        {
            if (_branch == null || _branch.IsBusinessCountryIndia())
            {
                // _gst is sent as the GSTIN flag when the registration id is validated by the
                // server.
                _gst = true;
                RegIdLength = 15;
                ValidateRegId = true;
                ValidationRegex = _gstRegex;
                ValidationError = AppResources.StringInvalidGSTIN;
            }
            else
            {
                // Only the length changes here. ValidateRegId, ValidationRegex and _gst keep the
                // values they had, which are false and null when the view model has just been
                // built.
                RegIdLength = _branch.IsBusinessCountryUSA() ? 9 : 15;
            }

            RegistrationId = string.Empty;

            _validated = false;
        }

        /// <summary>
        /// Computed by CheckDetailsFilled and read by Save before it does any work.
        /// </summary>
        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }

        /// <summary>
        /// Setters that pass CheckDetailsFilled re-run the completeness check after a change.
        /// Prism's SetProperty skips the callback when the new value equals the old one.
        /// </summary>
        public bool Corporate
        {
            get => _corporate;
            set => SetProperty(ref _corporate, value, CheckDetailsFilled);
        }

        public bool PaymentsEnabled
        {
            get => _paymentsEnabled;
            set => SetProperty(ref _paymentsEnabled, value, CheckDetailsFilled);
        }

        public bool PayoutsEnabled
        {
            get => _payoutsEnabled;
            set => SetProperty(ref _payoutsEnabled, value, CheckDetailsFilled);
        }

        public bool AutoPay
        {
            get => _autoPay;
            set => SetProperty(ref _autoPay, value, CheckDetailsFilled);
        }

        public bool AutoPayImmediate
        {
            get => _autoPayImmediate;
            set => SetProperty(ref _autoPayImmediate, value, CheckDetailsFilled);
        }

        public bool Reservation
        {
            get => _reservation;
            set => SetProperty(ref _reservation, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Set once from the branch; no completeness check depends on it.
        /// </summary>
        public string OriginalAddress
        {
            get => _originalAddress;
            set => SetProperty(ref _originalAddress, value);
        }

        public string BranchAddress
        {
            get => _branchAddress;
            set => SetProperty(ref _branchAddress, value, CheckDetailsFilled);
        }

        public string BranchName
        {
            get => _branchName;
            set => SetProperty(ref _branchName, value, CheckDetailsFilled);
        }

        public string TaxPercent
        {
            get => _taxPercent;
            set => SetProperty(ref _taxPercent, value, CheckDetailsFilled);
        }

        public string ContactName
        {
            get => _contactName;
            set => SetProperty(ref _contactName, value, CheckDetailsFilled);
        }

        public string ContactPhone
        {
            get => _contactPhone;
            set => SetProperty(ref _contactPhone, value, CheckDetailsFilled);
        }

        public string ContactEmailId
        {
            get => _contactEmailId;
            set => SetProperty(ref _contactEmailId, value, CheckDetailsFilled);
        }

        public string MaxDays
        {
            get => _maxDays;
            set => SetProperty(ref _maxDays, value, CheckDetailsFilled);
        }

        public string TimeInterval
        {
            get => _timeInterval;
            set => SetProperty(ref _timeInterval, value, CheckDetailsFilled);
        }

        public string CountPerSlot
        {
            get => _countPerSlot;
            set => SetProperty(ref _countPerSlot, value, CheckDetailsFilled);
        }

        public string StringSave
        {
            get => _stringSave;
            set => SetProperty(ref _stringSave, value);
        }

        public string PaymentPercent
        {
            get => _paymentPercent;
            set => SetProperty(ref _paymentPercent, value, CheckDetailsFilled);
        }

        public string ReceiptCaption
        {
            get => _receiptCaption;
            set => SetProperty(ref _receiptCaption, value, CheckDetailsFilled);
        }

        public bool PaymentRequired
        {
            get => _paymentRequired;
            set => SetProperty(ref _paymentRequired, value, CheckDetailsFilled);
        }

        public bool ReserveProducts
        {
            get => _reserveProducts;
            set => SetProperty(ref _reserveProducts, value, CheckDetailsFilled);
        }

        public bool ReservationAtUserLevel
        {
            get => _reservationAtUserLevel;
            set => SetProperty(ref _reservationAtUserLevel, value, CheckDetailsFilled);
        }

        public bool ReservationConfirmedByCustomer
        {
            get => _reservationConfirmedByCustomer;
            set => SetProperty(ref _reservationConfirmedByCustomer, value, CheckDetailsFilled);
        }

        public bool ReservationPaymentRefundable
        {
            get => _reservationPaymentRefundable;
            set => SetProperty(ref _reservationPaymentRefundable, value, CheckDetailsFilled);
        }

        public TimeSpan ServiceStart
        {
            get => _serviceStart;
            set => SetProperty(ref _serviceStart, value, CheckDetailsFilled);
        }

        public TimeSpan ServiceEnd
        {
            get => _serviceEnd;
            set => SetProperty(ref _serviceEnd, value, CheckDetailsFilled);
        }

        /// <summary>
        /// State code, the flags and the bank fields below do not re-run CheckDetailsFilled when
        /// they change.
        /// </summary>
        public string StateCode
        {
            get => _stateCode;
            set => SetProperty(ref _stateCode, value);
        }

        public bool IsUSBusiness
        {
            get => _isUSBusiness;
            set => SetProperty(ref _isUSBusiness, value);
        }

        public string ContactAdditionalPhone
        {
            get => _contactAdditionalPhone;
            set => SetProperty(ref _contactAdditionalPhone, value, CheckDetailsFilled);
        }

        public bool TwoWheeler
        {
            get => _twoWheeler;
            set => SetProperty(ref _twoWheeler, value);
        }

        public bool FourWheeler
        {
            get => _fourWheeler;
            set => SetProperty(ref _fourWheeler, value);
        }

        /// <summary>
        /// Set from the branch; Save writes it into the branch only for automobile businesses in
        /// "+91" or "+971".
        /// </summary>
        public VehicleTypes SelectedVehicleType
        {
            get => _selectedVehicleType;
            set => SetProperty(ref _selectedVehicleType, value);
        }

        public bool CanEditVehicleType
        {
            get => _canEditVehicleType;
            set => SetProperty(ref _canEditVehicleType, value);
        }

        public bool IsAutomobile
        {
            get => _isAutomobile;
            set => SetProperty(ref _isAutomobile, value);
        }

        public bool FetchServiceLocations
        {
            get => _fetchServiceLocations;
            set => SetProperty(ref _fetchServiceLocations, value);
        }

        public bool IsOdometerMandatory
        {
            get => _isOdometerMandatory;
            set => SetProperty(ref _isOdometerMandatory, value);
        }

        public bool SendAutomaticMessage
        {
            get => _sendAutomaticMessage;
            set => SetProperty(ref _sendAutomaticMessage, value);
        }

        public bool SendServiceReminder
        {
            get => _sendServiceReminder;
            set => SetProperty(ref _sendServiceReminder, value);
        }

        public int DaysToRemindBeforeService
        {
            get => _daysToRemindBeforeService;
            set => SetProperty(ref _daysToRemindBeforeService, value);
        }

        /// <summary>
        /// A local time of day; Save converts it to UTC before storing.
        /// </summary>
        public TimeSpan ReminderTime
        {
            get => _reminderTime;
            set => SetProperty(ref _reminderTime, value);
        }

        public ObservableCollection<CheckSelectItemViewModel> JobTypes
        {
            get => _jobTypes;
            set => SetProperty(ref _jobTypes, value);
        }

        public ObservableCollection<InventoryCheckSelectitemViewModel> InventoryItems
        {
            get => _inventoryItems;
            set => SetProperty(ref _inventoryItems, value);
        }

        public ObservableCollection<InvoiceLabel> InvoiceLabels
        {
            get => _invoiceLabels;
            set => SetProperty(ref _invoiceLabels, value);
        }

        public bool ShowInvoice
        {
            get => _showInvoice;
            set => SetProperty(ref _showInvoice, value);
        }

        public bool ShowPopup
        {
            get => _showPopup;
            set => SetProperty(ref _showPopup, value);
        }

        public InvoiceLabel InvoiceLabel
        {
            get => _invoiceLabel;
            set => SetProperty(ref _invoiceLabel, value);
        }

        /// <summary>
        /// Used by CheckDetailsFilled only when ValidateRegId is false, for example a US tax id of
        /// 9 characters.
        /// </summary>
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
        /// Every change runs RegistrationChanged, which clears the server verdict and re-checks the
        /// form.
        /// </summary>
        public string RegistrationId
        {
            get => _registrationId;
            set => SetProperty(ref _registrationId, value, RegistrationChanged);
        }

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

        /// <summary>
        /// CheckDetailsFilled reads this to decide whether the registration id must be confirmed by
        /// the server.
        /// </summary>
        public bool NewRegistration
        {
            get => _newRegistration;
            set => SetProperty(ref _newRegistration, value);
        }

        public string BeneficiaryName
        {
            get => _beneficiaryName;
            set => SetProperty(ref _beneficiaryName, value);
        }

        public string BankBranchName
        {
            get => _bankBranchName;
            set => SetProperty(ref _bankBranchName, value);
        }

        public string BankName
        {
            get => _bankName;
            set => SetProperty(ref _bankName, value);
        }

        public string AccountNumber
        {
            get => _accountNumber;
            set => SetProperty(ref _accountNumber, value);
        }

        public string IFSCCode
        {
            get => _ifscCode;
            set => SetProperty(ref _ifscCode, value);
        }

        public string InvoiceSuffix
        {
            get => _invoiceSuffix;
            set => SetProperty(ref _invoiceSuffix, value);
        }

        /// <summary>
        /// Backed by _incoicePrefix; Save copies it into the branch unchanged.
        /// </summary>
        public string InvoicePrefix
        {
            get => _incoicePrefix;
            set => SetProperty(ref _incoicePrefix, value);
        }

        public bool ShowGSTIN
        {
            get => _showGSTIN;
            set => SetProperty(ref _showGSTIN, value);
        }

        public bool ShowStateCode
        {
            get => _showStateCode;
            set => SetProperty(ref _showStateCode, value);
        }

        public string StringRegistration
        {
            get => _stringRegistration;
            set => SetProperty(ref _stringRegistration, value);
        }

        /// <summary>
        /// Recomputes IsDetailsFilled from the current properties. During a new registration, once
        /// the id looks valid and has not been confirmed yet, it also asks the server to validate
        /// it.
        /// </summary>
        private async void CheckDetailsFilled()
        {
            // An empty registration id is acceptable for country codes "+91" and "+971" and for
            // grocery businesses.
            var emptyRegistrationIdAllowed = (LocalSettings.CountryCode == "+91" || LocalSettings.CountryCode == "+971" || App.BusinessEntityConfiguration.Category == BusinessCategories.Grocery) && string.IsNullOrWhiteSpace(RegistrationId);

            // The id passes in one of three ways: by length when ValidateRegId is false, by
            // matching ValidationRegex when one is set, or by being allowed empty. For example,
            // "123456789" passes a 9-character length check.
            var registrationValid = (!ValidateRegId && !string.IsNullOrWhiteSpace(RegistrationId) && RegistrationId.Length == RegIdLength) || (!string.IsNullOrWhiteSpace(RegistrationId) && !string.IsNullOrWhiteSpace(ValidationRegex) && Regex.IsMatch(RegistrationId, ValidationRegex)) || emptyRegistrationIdAllowed;

            // Requires a branch name, an address, a contact name, a contact phone that
            // IsMobileNumberValid accepts, an email and a passing id. US businesses also need a
            // tax percent above 0. With reservations on, max days, interval and count per slot
            // must each parse above 0, the start and end times must differ, and a payment percent
            // above 0 is needed when payment is required. MaxDays "0" or "abc" fails.
            IsDetailsFilled = !string.IsNullOrWhiteSpace(BranchName) && !string.IsNullOrWhiteSpace(BranchAddress) && !string.IsNullOrWhiteSpace(ContactName) && !string.IsNullOrWhiteSpace(ContactPhone) && await IsMobileNumberValid(ContactPhone, false) && !string.IsNullOrWhiteSpace(ContactEmailId) && (registrationValid || emptyRegistrationIdAllowed) && (!IsUSBusiness || (double.TryParse(TaxPercent, out double tax) && tax > 0)) &&
            (!Reservation || (int.TryParse(MaxDays, out int maxDays) && maxDays > 0 && int.TryParse(TimeInterval, out int timeInterval) && timeInterval > 0 && int.TryParse(CountPerSlot, out int countPerSlot) && countPerSlot > 0 && ServiceStart != ServiceEnd &&
            (!PaymentRequired || (double.TryParse(PaymentPercent, out double precent) && precent > 0))));

            // The server is asked only during a new registration, only for a non-blank id that
            // passed the local check, only while it is not yet validated, and only when no request
            // is already running.
            if (registrationValid && !_validated && !_validating && NewRegistration && !string.IsNullOrWhiteSpace(RegistrationId))
            {
                try
                {
                    // Set before the first await, so setters that fire while the request runs skip
                    // a second call.
                    _validating = true;

                    UserDialogs.Instance.ShowLoading();

                    // The id is sent trimmed and upper-cased, the same form Save stores.
                    var registration = await ServiceClient.PostAsync<ValidateRegistrationRequest, ValidateRegistrationResponse>(MethodOperations.Update, string.Empty, "{0}/Business/ValidateRegistration", new ValidateRegistrationRequest
                    {
                        GSTIN = _gst,
                        RegistrationId = RegistrationId.Trim().ToUpper(),
                    }, LocalSettings.DeviceInfo.Token);

                    UserDialogs.Instance.HideLoading();

                    if (registration != null)
                    {
                        // An accepted id stops further calls until the id changes. A rejected id
                        // leaves _validated false, so the next property change sends the same id
                        // again.
                        _validated = registration.Valid;

                        IsDetailsFilled = IsDetailsFilled && registration.Valid;

                        _validated = registration.Valid;
                    }
                    else
                    {
                        // With no reply the form counts as incomplete, and the user is told the
                        // server is unavailable.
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
                    // Always cleared, so a failed request does not block later checks.
                    _validating = false;
                }
            }
        }

        /// <summary>
        /// Clears the verdict before the re-check, so the new id is sent to the server instead of
        /// inheriting the old result.
        /// </summary>
        private void RegistrationChanged()
        {
            _validated = false;

            CheckDetailsFilled();
        }
    }
}
