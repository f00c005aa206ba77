/*
 * Runs the page on which staff create, change, view, check in, cancel and pay for one customer's
 * reservation. Initialize reads the navigation parameters and the staff list. OnNavigatedTo
 * resolves the customer and reservation and sets SelectedDate, whose setter runs ProcessDate and,
 * on phones, DateSelected to rebuild the day's open slots. SetProducts fills the product list from
 * LocalSettings, and SetPaymentMode derives the totals and the Amount due. Save either posts the
 * booking or, when a deposit is due, opens the card form through Pay, whose callback reaches
 * ProcessPayment. Successful server calls refresh the App and LocalSettings caches and navigate
 * back.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Base.Struct.Integration;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using Octane.Xamarin.Forms.VideoPlayer;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class ReservationPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Amount due in hundredths of the currency unit, set by SetPaymentMode as ReservationTotal
        /// times 100, rounded. It is negative when more was paid than the current share, and Save
        /// then shows the refund message.
        /// </summary>
        long _amount;
        bool _viewOnly;
        bool _isDetailsFilled;
        bool _customerSelected;
        bool _canCancel;
        bool _canCheckIn;
        bool _showProducts;
        bool _showPayment;
        bool _loading;
        bool _isUSBusiness;
        bool _isExternalReservation;
        DateTime _selectedDate;
        DateTime _selectedTime;
        DateTime _maxDate;
        DateTime _minDate;
        /// <summary>
        /// Start time taken from the "Start" navigation parameter. It stays default when absent,
        /// and OnNavigatedTo then falls back to the same time tomorrow for new bookings.
        /// </summary>
        DateTime _start;
        decimal _reservationTotal;
        decimal _total;
        decimal _subtotal;
        decimal _tax;
        decimal _paid;
        string _stringConfirm;
        string _stringToPay;
        string _paymentPercent;
        /// <summary>
        /// Customer record from the last GetReservations response. ProcessPayment reads its
        /// PaymentAccountId, so a day must have been loaded before paying.
        /// </summary>
        Customer _customer;
        Reservation _reservation;
        HybridWebView _source;
        ObservableCollection<UserProfile> _serviceStaffs = new ObservableCollection<UserProfile>();
        UserProfile _selectedStaff;
        /// <summary>
        /// Payment intent cached from GetReservations. While it is set, later GetReservations calls
        /// no longer ask the server for another one.
        /// </summary>
        PaymentIntentResponse _paymentIntent;
        ObservableCollection<ReservationTimeViewModel> _times = new ObservableCollection<ReservationTimeViewModel>();
        ObservableCollection<ProductViewModel> _products = new ObservableCollection<ProductViewModel>();
        /// <summary>
        /// Active bookings of the whole branch on SelectedDate, loaded by DateSelected. Only
        /// IsConflictingReservationsFound reads them, to spot overlapping bookings for the same
        /// staff member.
        /// </summary>
        List<CustomerVisit> _reseravtionsOnSelectedDate = new List<CustomerVisit>();
        /// <summary>
        /// Gates CommandConfirm. Save clears it at its start and restores it in finally, so a
        /// second tap cannot start another save while one is running.
        /// </summary>
        bool _confirm = true;
        bool Confirm
        {
            get { return _confirm; }
            set { SetProperty(ref _confirm, value); }
        }

        //Commands
        public ICommand CommandProductDetails => new Command(ProductDetails);
        public DelegateCommand CommandCancel { get; private set; }
        public DelegateCommand CommandCheckIn { get; private set; }
        public DelegateCommand CommandConfirm { get; private set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandDeleteReservation { get; private set; }
        public DelegateCommand CommandDisplayAdditionalDetails { get; private set; }
        public DelegateCommand<ReservationTimeViewModel> CommandTimeSelected { get; private set; }

        //Constructors
        public ReservationPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) :
            base(navigationService, serviceClient, storageClient)
        {
            // Cancel and DeleteReservation both run DeleteReservation. Every command except
            // Confirm follows CanNavigate, which the handlers clear while they await.
            CommandCancel = new DelegateCommand(DeleteReservation).ObservesCanExecute(() => CanNavigate);
            CommandConfirm = new DelegateCommand(Save).ObservesCanExecute(() => Confirm);
            CommandCheckIn = new DelegateCommand(CheckIn).ObservesCanExecute(() => CanNavigate);
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandTimeSelected = new DelegateCommand<ReservationTimeViewModel>(TimeSelected).ObservesCanExecute(() => CanNavigate);
            CommandDeleteReservation = new DelegateCommand(DeleteReservation).ObservesCanExecute(() => CanNavigate);
            CommandDisplayAdditionalDetails = new DelegateCommand(GetExternalData).ObservesCanExecute(() => CanNavigate);

            // Unsubscribing first keeps a single ProductSelected handler. Every instance
            // subscribes with the same shared dummy object, so a newer page replaces an older
            // page's handler instead of adding another. When the message arrives, the handler
            // recomputes the totals on the main thread.
            MessagingCenter.Unsubscribe<Object>(LocalSettings.DummyObject, "ProductSelected");
            MessagingCenter.Subscribe<Object>(LocalSettings.DummyObject, "ProductSelected", (vm) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetPaymentMode();
                });
            });
        }

        //Methods
        public override async void Initialize(INavigationParameters parameters)
        {
            StringConfirm = AppResources.StringConfirm;
            // This text is replaced at once. Assigning PaymentPercent on the next line runs
            // PercentChanged, which rebuilds the label with the percent trimmed to at most two
            // decimals: 12.5 becomes "12.50" and then shows as 12.5%. The SetPaymentMode call
            // inside it changes nothing yet, because Reservation is assigned only afterwards.
            StringToPay = $"{AppResources.StringToPay} {App.Branch.ReservationPaymentPercent}%";
            PaymentPercent = App.Branch.ReservationPaymentPercent.ToString("0.00");
            Times.Clear();
            // The date picker allows dates from Utils.GetStartDate() through ReservationMaxDays
            // days later. Save and DeleteReservation send the same window as StartDT and EndDT.
            MinDate = SydaRel.Infopoint.Mobile.Helpers.Utils.GetStartDate();
            MaxDate = SydaRel.Infopoint.Mobile.Helpers.Utils.GetStartDate().AddDays(App.Branch.ReservationMaxDays);
            _start = parameters.GetValue<DateTime>("Start");
            // Reservation may be null here. OnNavigatedTo then finds or builds one from the
            // customer parameters.
            Reservation = parameters.GetValue<Reservation>("Reservation");
            IsExternalReservation = Reservation != null && Reservation.ExternalReservation;
            ViewOnly = parameters.GetValue<bool>("ViewOnly");
            IsUSBusiness = App.Branch.IsBusinessCountryUSA();

            // GetServiceStaffs returns an empty list after a failure. services is null only when a
            // response carries no profiles, which the check below covers.
            var services = await GetServiceStaffs();

            if (services != null)
            {
                foreach (var service in services)
                {
                    ServiceStaffs.Add(service);
                }

                SelectedStaff = null;
            }

            // Preselects the staff member the reservation is assigned to. It stays null for new
            // bookings or when that user is not in the list.
            SelectedStaff = Reservation != null ? ServiceStaffs?.FirstOrDefault(s => s.Id == Reservation.ReservationForUserId) : null;

            base.Initialize(parameters);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // When the ProductDetail parameter is true, the whole setup is skipped, so the chosen
            // date, slot and products are kept.
            if (!parameters.GetValue<bool>("ProductDetail"))
            {
                // NewCustomer sends the user to AddCustomerPage first and asks it to return the
                // created customer. The rest of the setup waits for a later OnNavigatedTo.
                if (parameters.GetValue<bool>("NewCustomer"))
                {
                    await NavigationService.NavigateAsync("AddCustomerPage",
                          new NavigationParameters
                          {
                              { "ReturnCustomer", true }
                          });

                    return;
                }

                // The customer arrives either as a CustomerId looked up in the Passes list or as a
                // ready Pass view model. An active reservation in LocalSettings for that customer
                // is reused so the page edits it; otherwise a new Reservation is built from the
                // pass.
                if (Reservation == null)
                {
                    CustomerViewModel pass = null;
                    var customerId = parameters.GetValue<string>("CustomerId");

                    if (!string.IsNullOrWhiteSpace(customerId))
                    {
                        var passes = parameters.GetValue<List<CustomerPass>>("Passes");

                        if (passes != null && passes.Any(c => c.CustomerId == customerId))
                        {
                            pass = new CustomerViewModel(passes.FirstOrDefault(c => c.CustomerId == customerId), false);
                        }
                    }
                    else
                    {
                        pass = parameters.GetValue<CustomerViewModel>("Pass");
                    }

                    if(pass != null)
                    {
                        Reservation = LocalSettings.Reservations.FirstOrDefault(c => c.CustomerId == pass.CustomerId && c.Status == ReservationStatuses.Active);

                        if (Reservation == null)
                            Reservation = new Reservation(App.BusinessEntityConfiguration, pass);
                    }                    
                }

                // These defaults apply before the status-specific setup, so with no customer,
                // cancel and check-in stay off.
                CanCancel = false;
                CanCheckIn = false;
                CustomerSelected = Reservation != null;
                StringConfirm = AppResources.StringConfirm;

                if (CustomerSelected)
                {
                    // Pending and Active bookings are editable: cancel is allowed, check-in only
                    // when the booking falls on the start date, and the button reads Change.
                    // SelectedDate is set last because its setter runs ProcessDate. On phones that
                    // overwrites SelectedTime with SelectedDate's value and loads the day's slots.
                    if (Reservation.Status == ReservationStatuses.Pending ||
                        Reservation.Status == ReservationStatuses.Active)
                    {
                        CanCancel = true;
                        CanCheckIn = Reservation.ReservationDT.ToLocalTime().Date == SydaRel.Infopoint.Mobile.Helpers.Utils.GetStartDate();
                        StringConfirm = AppResources.StringChange;
                        SelectedTime = Reservation.ReservationDT.ToLocalTime();
                        SelectedDate = Reservation.ReservationDT.ToLocalTime().Date;
                    }
                    else if (Reservation.Status != ReservationStatuses.Active && 
                        Reservation.Status != ReservationStatuses.CheckedIn &&
                        Reservation.Status != ReservationStatuses.Pending &&
                        Reservation.Status != ReservationStatuses.Created)
                    {
                        // Statuses other than Pending, Active, Created and CheckedIn are shown
                        // read-only. ViewOnly is set before SelectedDate, so DateSelected, reached
                        // through ProcessDate on phones, returns at once. The slots are therefore
                        // built here without any server query, with only the booked time marked.
                        ViewOnly = true;
                        CanCheckIn = CanCancel = Reservation.Status == ReservationStatuses.Active;
                        SelectedDate = Reservation.ReservationDT.ToLocalTime().Date;
                        SelectedTime = Reservation.ReservationDT.ToLocalTime();
                        Times.Clear();

                        // Number of slots in the service day. For example, 09:00 to 17:00 with a
                        // 30-minute interval gives 480 / 30 = 16, rounded to the nearest whole
                        // slot.
                        var count = (int)Math.Round((App.Branch.ServiceEndTime.Subtract(App.Branch.ServiceStartTime)).TotalMinutes / App.Branch.ReservationTimeInterval, 0);

                        for (int j = 0; j < count; j++)
                        {
                            // Each slot takes the calendar day of SelectedDate and the local hour
                            // and minute of ServiceStartTime, then adds j intervals. With the
                            // example above, j = 3 gives 10:30.
                            var time = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, App.Branch.ServiceStartTime.ToLocalTime().Hour, App.Branch.ServiceStartTime.ToLocalTime().Minute, 0).AddMinutes(App.Branch.ReservationTimeInterval * j);

                            // Marks the slot whose HH:mm text equals the booking's local time. A
                            // booking time that falls between slots marks nothing.
                            Times.Add(new ReservationTimeViewModel(time) { Selected = time.ToString("HH:mm") == Reservation.ReservationDT.GetLocalDateString("HH:mm") });
                        }

                        // SetProducts calls SetPaymentMode itself only when products are shown, so
                        // the second call also covers hidden products. On a read-only page the
                        // result has ReservationTotal and Amount at 0.
                        SetProducts();
                        SetPaymentMode();
                    }
                    else
                    {
                        // This branch is reached for a new booking (Created) and for checked
                        // bookings. It shows the start given by the caller, or the same time
                        // tomorrow.
                        if (_start != default(DateTime))
                        {
                            SelectedDate = _start;
                            SelectedTime = _start;
                        }
                        else
                        {
                            SelectedDate = DateTime.Now.AddDays(1);
                            SelectedTime = SelectedDate;
                        }
                    }
                }
                else
                {
                    // With no customer resolved and no CustomerSelection parameter, the page opens
                    // SelectCustomerPage without the option to add a customer. When
                    // CustomerSelection is set and there is still no customer, the page goes back.
                    if (!parameters.GetValue<bool>("CustomerSelection"))
                    {
                        await NavigationService.NavigateAsync("SelectCustomerPage",
                          new NavigationParameters
                          {
                              { "AllowNewCustomer", false }
                          });
                    }
                    else
                    {
                        await NavigationService.GoBackAsync();
                    }
                }

                // Refreshes IsDetailsFilled for the date and slot chosen above.
                CheckDetailsFilled();
            }
        }

        /// <summary>
        /// Asks the account service for users flagged as service staff. When internet access is
        /// available, errors are logged to App Center and their message is shown; otherwise an
        /// offline alert is shown. The list starts empty, so a failure returns an empty list, while
        /// a response without profiles returns null.
        /// </summary>
        async Task<List<UserProfile>> GetServiceStaffs()
        {
            var staffs = new List<UserProfile>();

            try
            {
                var response = await ServiceClient.PostAsync<GetUserRequest, GetUserResponse>(MethodOperations.Status, "Post", "{0}/Account/GetUsers", new GetUserRequest { ServiceStaff = true }, LocalSettings.DeviceInfo.Token);

                if (response != null)
                {
                    staffs = response.UserProfiles;
                }
            }
            catch (Exception ex)
            {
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

            return staffs;
        }

        /// <summary>
        /// Opens the detail page for the tapped product, with the navigation commands disabled for
        /// the duration. A null parameter only toggles CanNavigate.
        /// </summary>
        async void ProductDetails(object product)
        {
            CanNavigate = false;

            if (product != null)
            {
                await NavigationService.NavigateAsync("ProductDetailPage", new NavigationParameters
                {
                    { "Product", (ProductViewModel)product }
                });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Rebuilds the time slots for SelectedDate. It first fetches the customer's view of the
        /// day, which also refreshes the products and the payment intent. It then loads the
        /// branch's active bookings for the conflict check and keeps only slots with room.
        /// Read-only pages return immediately, so their fixed slot list stays.
        /// </summary>
        async void DateSelected()
        {
            if (ViewOnly)
                return;

            CanNavigate = false;
            Loading = true;

            UserDialogs.Instance.ShowLoading();

            // GetReservations sends Reservation.CustomerId, so a reservation must already be set.
            // It returns an empty list on failure, and every slot then counts as available below.
            var reservations = await GetReservations(SelectedDate);

            _reseravtionsOnSelectedDate = await LoadActiveReservationsOnSelectedDate(SelectedDate);

            Times.Clear();

            // Same count as the read-only branch: the service span in minutes divided by
            // ReservationTimeInterval, rounded.
            var count = (int)Math.Round((App.Branch.ServiceEndTime.Subtract(App.Branch.ServiceStartTime)).TotalMinutes / App.Branch.ReservationTimeInterval, 0);

            for (int i = 0; i < count; i++)
            {
                var time = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, App.Branch.ServiceStartTime.ToLocalTime().Hour, App.Branch.ServiceStartTime.ToLocalTime().Minute, 0).AddMinutes(App.Branch.ReservationTimeInterval * i);

                // A slot is kept when the day has no returned bookings, when any returned booking
                // belongs to this customer, or when fewer than ReservationCountPerSlot bookings
                // start at that HH:mm. With two per slot and two other customers at 10:00, the
                // 10:00 slot is dropped, unless this customer also has a booking that day.
                if (!reservations.Any() || reservations.Any(c => c.CustomerId == Reservation.CustomerId) ||
                    reservations.Count(c => c.ReservationDT.GetLocalDateString("HH:mm") == time.ToString("HH:mm")) < App.Branch.ReservationCountPerSlot)
                {
                    // && binds before ||, so only today's slots are filtered. There, slots earlier
                    // than now, and those earlier than SelectedDate's own time, are hidden; other
                    // days keep every slot.
                    if (SelectedDate.Date != DateTime.Today || time >= DateTime.Now && time >= SelectedDate)
                    {
                        // A slot is preselected when its time matches the reservation's time or
                        // SelectedTime, and only on the reservation's own date or the caller's
                        // start date. Browsing any other day therefore opens with nothing
                        // selected.
                        Times.Add(new ReservationTimeViewModel(time) { Selected = (time.GetDateString("HH:mm") == Reservation?.ReservationDT.GetLocalDateString("HH:mm") || time.ToString("HH:mm") == SelectedTime.GetDateString("HH:mm")) && (SelectedDate.Date == Reservation?.ReservationDT.ToLocalTime().Date || SelectedDate.Date == _start.Date) });
                    }
                }
            }

            CheckDetailsFilled();

            CanNavigate = true;
            Loading = false;
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Requests the day's data for this customer with GetAvailableTimeSlots set, and asks for a
        /// payment intent only when none is cached. A null response or an exception gives an empty
        /// list. The exception path also hides the loading dialog and shows an alert.
        /// </summary>
        async Task<List<Reservation>> GetReservations(DateTime date)
        {
            try
            {
                var response = await ServiceClient.PostAsync<ReservationsRequest, ReservationsResponse>(MethodOperations.Status, "Post", "{0}/Reservation/GetReservations",
                    new ReservationsRequest
                    {
                        BranchId = App.Branch.BranchId,
                        BusinessId = App.BusinessEntityConfiguration.BusinessId,
                        CustomerId = Reservation.CustomerId,
                        GetPaymentIntent = _paymentIntent == null,
                        GetReservations = false,
                        GetAvailableTimeSlots = true,
                        SelectedLocalDT = date
                    }, LocalSettings.DeviceInfo.Token);

                if (response != null)
                {
                    _customer = response.Customer;

                    if (response.PaymentIntent != null)
                    {
                        _paymentIntent = response.PaymentIntent;
                    }

                    // Runs on every date load. Rebuilding the list resets each product's selection
                    // to the items stored on the reservation.
                    SetProducts();

                    return response.Reservations?.ToList() ?? new List<Reservation>();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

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

            return new List<Reservation>();
        }

        /// <summary>
        /// Loads the active bookings of the branch on the date's calendar day; the request names
        /// only business, branch and day, not a customer. It shows and hides its own loading
        /// dialog, so the caller's dialog is already hidden when this returns. Failures give an
        /// empty list, which makes IsConflictingReservationsFound report no conflict.
        /// </summary>
        async Task<List<CustomerVisit>> LoadActiveReservationsOnSelectedDate(DateTime startDate)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                var response = await ServiceClient.PostAsync<GetReservationsOnSelectedDateRequest, GetReservationsOnSelectedDateResponse>(MethodOperations.Status, "Post", "{0}/Reservation/GetActiveReservationsOnSelectedDate", new GetReservationsOnSelectedDateRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    BranchId = App.Branch.BranchId,
                    StartDate = startDate.Date
                }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    return response.ReservationsOnSelectedDate?.ToList() ?? new List<CustomerVisit>();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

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

            return new List<CustomerVisit>();
        }

        void SetProducts()
        {
            // Products are shown only when the branch reserves products and the local catalog has
            // entries. When they are hidden, the existing list is left unchanged.
            ShowProducts = App.Branch.ReserveProducts && LocalSettings.Products?.Any() == true;

            if (ShowProducts)
            {
                Products.Clear();

                // Only service products are listed, sorted by short description. Each is marked
                // selected when the reservation already holds an item with its product id.
                foreach (var product in LocalSettings.Products.Where(c => c.Service).OrderBy(d => d.ShortDesc))
                {
                    var pvm = new ProductViewModel(CommandProductDetails, product);
                    pvm.Selected = Reservation?.ServiceItems?.Any(c => c.ProductId == pvm.Id) == true;

                    Products.Add(pvm);
                }

                SetPaymentMode();
            }
        }

        /// <summary>
        /// Checks whether the selected time overlaps another booking of the chosen staff member on
        /// that day. It returns false without checking when no product is selected, no day bookings
        /// are loaded, the time is default or no staff member is chosen. The reservation being
        /// edited is excluded by its ReservationCode.
        /// </summary>
        bool IsConflictingReservationsFound(DateTime selectedUniversalTime)
        {
            bool conflictFound = false;

            if (Products?.Any(p => p.Selected) == false || _reseravtionsOnSelectedDate?.Any() == false || selectedUniversalTime == default || SelectedStaff == null)
                return conflictFound;

            IEnumerable<CustomerVisit> reservationsToCompareAgainst = Reservation == null
                ? _reseravtionsOnSelectedDate.Where(r => r.ReservationForUserId == SelectedStaff.Id)
                : _reseravtionsOnSelectedDate.Where(r => r.ReservationForUserId == SelectedStaff.Id && r.ReservationCode != Reservation.ReservationCode);

            if (reservationsToCompareAgainst == null || !reservationsToCompareAgainst.Any())
                return conflictFound;
            
            // Both starts are shifted one minute later while the ends stay exact. Trace: 10:00
            // selected with 60 minutes gives 10:01–11:00. An existing 11:00 booking of 60 minutes
            // gives 11:01–12:00, which matches neither rule below.
            DateTime selectedStartTime = selectedUniversalTime.Add(TimeSpan.FromMinutes(1));
            
            //If 10 - 11 is selected , 11 - 12 can also be booked.
            var productsSum = Products.Where(p => p.Selected).Sum(p => p.ServiceTime);

            // The duration is the sum of the selected products' ServiceTime minutes. If that sum
            // is zero, the end equals the unshifted start and lies before the shifted one.
            DateTime selectedEndTime = selectedUniversalTime.Add(TimeSpan.FromMinutes((double)productsSum));

            foreach (var vm in reservationsToCompareAgainst)
            {
                DateTime reservationStartTime = vm.ReservationDT.Add(TimeSpan.FromMinutes(1));
                // The existing booking's end uses its own stored ServiceTime. ReservationDT is
                // compared directly with the universal time passed in.
                DateTime reservationEndTime = vm.ReservationDT.Add(TimeSpan.FromMinutes((double)vm.ServiceTime));

                //Check start or end is exactly same
                if (selectedStartTime == reservationStartTime || selectedEndTime == reservationEndTime)
                {
                    conflictFound = true;
                    break;
                }
                else if (((reservationStartTime < selectedStartTime) && ((reservationEndTime <= selectedEndTime && reservationEndTime > selectedStartTime) || reservationEndTime > selectedEndTime)) || ((reservationStartTime >= selectedStartTime && reservationStartTime <= selectedEndTime)))
                {
                    // Overlap cases: an existing booking that starts earlier and ends after the
                    // selected start or past the selected end, or one that starts within the
                    // selected span. For example, 10:01–11:00 against an existing 10:30 booking of
                    // 60 minutes (10:31–11:30) conflicts, because 10:31 lies inside.
                    conflictFound = true;
                    break;
                }
            }

            return conflictFound;
        }

        async void Save()
        {
            try
            {
                // Checks run in order: slot chosen, nothing unchanged, products chosen, payment
                // due, then conflicts. A booking that needs a deposit therefore goes to Pay
                // without a conflict warning.
                Confirm = false;

                if (!Times.Any(c => c.Selected))
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.SelectReservationTime, AppResources.StringInfo, AppResources.StringOK);

                    return;
                }

                var time = Times.First(c => c.Selected).Time;
                // The slot supplies only the hour and minute. The calendar day comes from
                // SelectedDate, and the local result is converted to UTC for the server.
                var reservation = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, time.Hour, time.Minute, time.Second, DateTimeKind.Local);

                // An active booking at the same time, with the same staff member and nothing left
                // to charge, counts as unchanged. A change of products alone is noticed here only
                // if it alters Amount.
                if (Reservation.Status == ReservationStatuses.Active &&
                    Reservation.ReservationDT == reservation.ToUniversalTime() &&
                    Amount == 0 &&
                    Reservation?.ReservationForUserId == SelectedStaff?.Id)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.NoChangesMade, AppResources.StringInfo, AppResources.StringOK);

                    return;
                }

                if (App.Branch.ReserveProducts && !Products.Any(c => c.Selected))
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.SelectReservationProducts, AppResources.StringInfo, AppResources.StringOK);

                    return;
                }

                // A deposit is needed when the branch requires payment, customers do not confirm
                // themselves, and the payment percent is above zero (the typed value, otherwise
                // the branch default). Nothing must have been paid yet, or the amount due must
                // have changed. A negative Amount shows only the refund message. Otherwise Pay
                // opens the card form and Save ends, leaving the booking to ProcessPayment.
                if (App.Branch.ReservationPaymentRequired && !App.Branch.ReservationConfirmedByCustomer && (decimal.TryParse(this.PaymentPercent, out var paymentPercent) ? paymentPercent : App.Branch.ReservationPaymentPercent) > 0 && ((Reservation == null || Reservation.PaidAmount <= 0) || Amount != 0))
                {
                    if (Amount < 0)
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ReservationRefund, AppResources.StringInfo, AppResources.StringOK);

                        return;
                    }
                    else
                    {
                        Pay();

                        return;
                    }
                }

                // A conflict changes only the prompt's wording and buttons; the user can still go
                // ahead with Yes.
                var conflictingReservationsFound = IsConflictingReservationsFound(reservation.ToUniversalTime());
                
                var confirm = await UserDialogs.Instance.ConfirmAsync(conflictingReservationsFound ? AppMessages.ConfirmConflictingReservations : AppMessages.ConfirmReservation, AppResources.StringConfirm, conflictingReservationsFound ? AppResources.StringYes : AppResources.StringOK, conflictingReservationsFound ? AppResources.StringNo : AppResources.StringCancel);

                if (confirm)
                {
                    UserDialogs.Instance.ShowLoading();

                    // Each selected product becomes one item of quantity 1, numbered from 1 in
                    // list order. No tax amount is set on these items.
                    var serviceItems = new List<ServiceItem>();

                    foreach (var product in Products.Where(c => c.Selected))
                    {
                        serviceItems.Add(new ServiceItem
                        {
                            Cost = product.Cost,
                            Description = product.ShortDesc,
                            ProductHSN = product.HSN,
                            Price = product.Price,
                            ProductClass = product.Class,
                            ProductCode = product.Code,
                            ProductDepartment = product.Department,
                            ProductFineline = product.Fineline,
                            ProductId = product.Id,
                            Quantity = 1,
                            RetailPrice = product.RetailPrice,
                            Service = product.Service,
                            ServiceTime = product.ServiceTime,
                            Sequence = serviceItems.Count + 1,
                            TaxPercent = product.TaxPercent,
                            TotalPrice = Math.Round(product.Price, 2)
                        });
                    }

                    // Creating and updating use the same endpoint. VisitId carries the existing
                    // reservation id, and PassId is the business configuration id joined to the
                    // customer id. The refreshed reservation list read below comes back in the
                    // same response.
                    var response = await ServiceClient.PostAsync<ReservationRequest, ReservationResponse>(MethodOperations.Status, "Post", "{0}/Customer/Reservation", new ReservationRequest
                    {
                        BranchId = App.Branch.BranchId,
                        BusinessId = App.BusinessEntityConfiguration.BusinessId,
                        BusinessInitiated = true,
                        CustomerId = Reservation.CustomerId,
                        GetReservations = true,
                        PassId = App.BusinessEntityConfiguration.Id + Reservation.CustomerId,
                        Reservation = reservation.ToUniversalTime(),
                        ServiceItems = serviceItems.ToList(),
                        StartDT = SydaRel.Infopoint.Mobile.Helpers.Utils.GetStartDate().ToUniversalTime(),
                        EndDT = SydaRel.Infopoint.Mobile.Helpers.Utils.GetStartDate().AddDays(App.Branch.ReservationMaxDays).ToUniversalTime(),
                        VisitId = Reservation.ReservationId,
                        SelectedStaff = SelectedStaff
                    }, LocalSettings.DeviceInfo.Token);

                    UserDialogs.Instance.HideLoading();

                    if (response != null)
                    {
                        // Replaces the cached business configuration and reloads the current
                        // branch from it. The reservation list, stats and check-in cache are then
                        // replaced with the server's copies.
                        App.BusinessEntityConfiguration = response.BusinessEntity;
                        App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);

                        LocalSettings.Reservations = response.ReservationsResponse.Reservations.ToList();

                        LocalSettings.Stats = response.Stats ?? new BranchStats();
                        LocalSettings.CheckIns.Clear();

                        if (response.CheckIns?.Any() == true)
                        {
                            foreach (var pass in response.CheckIns)
                            {
                                LocalSettings.CheckIns.TryAdd(pass.Id, pass);
                            }
                        }

                        // Reserved and ReservationUpdate are handed back to the previous page.
                        await NavigationService.GoBackAsync(new NavigationParameters
                        {
                            { "Reserved", true },
                            { "ReservationUpdate", true }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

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
                // Runs on every exit, including the early returns and the Pay path, so the confirm
                // button always comes back.
                Confirm = true;
            }
        }

        /// <summary>
        /// Check-in works only for bookings dated today. For other dates confirm is false and
        /// nothing happens, with no message. On success the cached reservation with the visit's id
        /// is replaced by one built from the returned pass and visit, and the pass is added to or
        /// replaced in the check-in cache.
        /// </summary>
        async void CheckIn()
        {
            try
            {
                CanNavigate = false;

                // && short-circuits, so the confirmation prompt appears only for today's bookings.
                var confirm = Reservation.ReservationDT.ToLocalTime().Date == DateTime.Today && await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmCheckIn, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);

                if (confirm)
                {
                    UserDialogs.Instance.ShowLoading();

                    var response = await ServiceClient.PostAsync<CustomerCheckInRequest, CustomerCheckInResponse>(MethodOperations.Status, "Post", "{0}/Customer/CheckIn", new CustomerCheckInRequest
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        BranchId = App.Branch.BranchId,
                        Cancel = false,
                        CustomerId = Reservation.CustomerId,
                        MessagingId = App.Branch.MessagingId,
                        PassId = App.BusinessEntityConfiguration.Id + Reservation.CustomerId,
                        VisitId = Reservation.ReservationId
                    }, LocalSettings.DeviceInfo.Token);

                    UserDialogs.Instance.HideLoading();

                    if (response != null)
                    {
                        LocalSettings.Reservations.RemoveAll(c => c.ReservationId == response.Visit.Id);

                        LocalSettings.Reservations.Add(new Reservation(App.BusinessEntityConfiguration, response.Pass, response.Visit));

                        LocalSettings.CheckIns.AddOrUpdate(response.Pass.Id, response.Pass, (k, v) =>
                        {
                            return response.Pass;
                        });

                        await UserDialogs.Instance.AlertAsync(String.Format(AppMessages.CustomerCheckIn, Reservation.CustomerName), AppResources.StringInfo, AppResources.StringOK);

                        await NavigationService.GoBackAsync(new NavigationParameters
                        {
                            { "ReservationUpdate", true }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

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
        /// Backs both the Cancel and Delete commands. After confirmation it posts Delete=true to
        /// the endpoint Save uses, naming the booking through customer and pass without a visit id.
        /// On success it refreshes the same caches as Save and goes back.
        /// </summary>
        async void DeleteReservation()
        {
            try
            {
                CanNavigate = false;

                var confirm = await UserDialogs.Instance.ConfirmAsync(AppMessages.DeleteReservation, AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel);

                if (confirm)
                {
                    UserDialogs.Instance.ShowLoading();

                    var response = await ServiceClient.PostAsync<ReservationRequest, ReservationResponse>(MethodOperations.Status, "Post", "{0}/Customer/Reservation", new ReservationRequest
                    {
                        BranchId = App.Branch.BranchId,
                        BusinessId = App.BusinessEntityConfiguration.BusinessId,
                        BusinessInitiated = true,
                        CustomerId = Reservation.CustomerId,
                        Delete = true,
                        GetReservations = true,
                        PassId = App.BusinessEntityConfiguration.Id + Reservation.CustomerId,
                        StartDT = SydaRel.Infopoint.Mobile.Helpers.Utils.GetStartDate().ToUniversalTime(),
                        EndDT = SydaRel.Infopoint.Mobile.Helpers.Utils.GetStartDate().AddDays(App.Branch.ReservationMaxDays).ToUniversalTime()
                    }, LocalSettings.DeviceInfo.Token);

                    UserDialogs.Instance.HideLoading();

                    if (response != null)
                    {
                        App.BusinessEntityConfiguration = response.BusinessEntity;
                        App.Branch = App.BusinessEntityConfiguration.GetBranch(App.Branch.BranchId);

                        LocalSettings.Reservations = response.ReservationsResponse.Reservations.ToList();

                        LocalSettings.Stats = response.Stats ?? new BranchStats();
                        LocalSettings.CheckIns.Clear();

                        if (response.CheckIns?.Any() == true)
                        {
                            foreach (var pass in response.CheckIns)
                            {
                                LocalSettings.CheckIns.TryAdd(pass.Id, pass);
                            }
                        }

                        await NavigationService.GoBackAsync(new NavigationParameters
                        {
                            { "ReservationUpdate", true }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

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
        /// Handles a tap on a slot. Every slot is first set to Selected and gets SetSelection, then
        /// the tapped slot gets SetSelection once more. SelectedTime becomes the first slot still
        /// selected afterwards, or default when none is.
        /// </summary>
        void TimeSelected(ReservationTimeViewModel reservationTimeViewModel)
        {
            CanNavigate = false;

            foreach (var item in Times)
            {
                item.Selected = true;
                item.SetSelection();
            }

            reservationTimeViewModel.SetSelection();
            SelectedTime = Times.FirstOrDefault(c => c.Selected)?.Time ?? default(DateTime);
            CheckDetailsFilled();
            CanNavigate = true;
        }

        void CheckDetailsFilled()
        {
            // True only when a date is set and at least one slot is selected.
            IsDetailsFilled = SelectedDate != default && Times.Any(c => c.Selected);
        }

        /// <summary>
        /// Charges the card and sends the booking as a visit with the charge. The visit mirrors the
        /// selected products with per-item tax, keeps the existing reservation id or generates one
        /// from the business and customer ids, and takes its time from the selected slot. The sum
        /// charged is Amount from SetPaymentMode, not the visit's full PaymentAmount.
        /// </summary>
        async Task ProcessPayment(PaymentMethod paymentMethod)
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                var visit = new CustomerVisit
                {
                    BranchId = App.Branch.BranchId,
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    CustomerId = Reservation.CustomerId,
                    CustomerMobileNumber = Reservation.MobileNumber,
                    CustomerName = Reservation.CustomerName,
                    Id = string.IsNullOrWhiteSpace(Reservation.ReservationId) ? PlatformHelper.GetId<CustomerVisit>(App.BusinessEntityConfiguration.Id + Reservation.CustomerId) : Reservation.ReservationId,
                    InvoiceNumber = string.Empty,
                    PaymentId = string.Empty
                };

                foreach (var product in Products.Where(c => c.Selected))
                {
                    // Item tax uses the product's percent when the branch taxes at product level,
                    // otherwise the branch percent. For example, price 50 at 8% gives 4.00.
                    visit.ServiceItems.Add(new ServiceItem
                    {
                        Cost = product.Cost,
                        Description = product.ShortDesc,
                        ProductHSN = product.HSN,
                        Price = product.Price,
                        ProductClass = product.Class,
                        ProductCode = product.Code,
                        ProductDepartment = product.Department,
                        ProductFineline = product.Fineline,
                        ProductId = product.Id,
                        Quantity = 1,
                        RetailPrice = product.RetailPrice,
                        Service = product.Service,
                        ServiceTime = product.ServiceTime,
                        Sequence = visit.ServiceItems.Count + 1,
                        TaxAmount = Math.Round(product.Price * (App.Branch.CalculateTaxAtProductLevel() ? product.TaxPercent / 100 : App.Branch.TaxPercent / 100), 2),
                        TaxPercent = product.TaxPercent,
                        TotalPrice = Math.Round(product.Price, 2)
                    });
                }

                // Save reaches Pay only after checking that a slot is selected. If none were,
                // First would throw and the catch would show the message.
                var time = Times.First(c => c.Selected).Time;
                var reservation = new DateTime(SelectedDate.Year, SelectedDate.Month, SelectedDate.Day, time.Hour, time.Minute, time.Second, DateTimeKind.Local);

                visit.ReservationDT = reservation.ToUniversalTime();
                visit.ServiceTime = visit.ServiceItems.Sum(c => c.ServiceTime);
                // The description is the first item's name plus a count of the rest, so three
                // items give "Name +2". First needs at least one selected product; with none it
                // throws into the catch.
                visit.ServiceDesc = visit.ServiceItems.First().Description + (visit.ServiceItems.Count > 1 ? $" +{visit.ServiceItems.Count - 1}" : string.Empty);
                visit.ServiceQty = visit.ServiceItems.Sum(c => c.Quantity);
                visit.ServiceType = visit.ServiceItems.First().ProductClass;

                visit.Cost = visit.ServiceItems.Sum(c => c.Cost);
                visit.Spend = visit.ServiceItems.Sum(c => c.TotalPrice);
                visit.Tax = visit.ServiceItems.Sum(c => c.TaxAmount);
                // Full visit total: items of 100.00 with 8.00 tax give 108.00, whatever deposit
                // Amount holds.
                visit.PaymentAmount = Math.Round(visit.Spend + visit.Tax, 2);

                var response = await ServiceClient.PostAsync<PaymentChargeRequest, PaymentChargeResponse>(MethodOperations.Status, "Post", "{0}/Payment/ChargeVisits", new PaymentChargeRequest
                {
                    Amount = Amount,
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    BranchId = App.Branch.BranchId,
                    CardPay = true,
                    CompanyName = App.BusinessEntityConfiguration.CompanyName,
                    Currency = App.BusinessEntityConfiguration.Currency,
                    CustomerId = visit.CustomerId,
                    EmailId = visit.CustomerEmailId,
                    PaymentAccountId = _customer.PaymentAccountId,
                    PaymentMethodType = PaymentMethodTypes.Reservation,
                    PaymentMethod = paymentMethod,
                    ReservationVisit = visit,
                    VisitIds = new List<string> { visit.Id }
                }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                // A null response leaves the page open with ShowPayment still set.
                if (response != null)
                {
                    await NavigationService.GoBackAsync(new NavigationParameters
                    {
                        { "ReservationUpdate", true }
                    });
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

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
        }

        /// <summary>
        /// Runs whenever SelectedDate changes through its setter. On phones it sets SelectedTime to
        /// the date's value and reloads the slots at once. On other idioms it only refreshes
        /// IsDetailsFilled, and the slots load through CommandDateSelected.
        /// </summary>
        void ProcessDate()
        {
            if (Device.Idiom == TargetIdiom.Phone)
            {
                SelectedTime = SelectedDate;
                DateSelected();
            }
            else
            {
                CheckDetailsFilled();
            }
        }

        /// <summary>
        /// Opens the external details page only when the reservation carries additional data.
        /// Reservation must be set.
        /// </summary>
        async void GetExternalData()
        {
            CanNavigate = false;

            if (Reservation.AdditionalData.Any())
            {
                await NavigationService.NavigateAsync("ExternalReservationDetailsPage", new NavigationParameters
                {
                    { "Reservation", Reservation }
                });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Does nothing without a reservation. Example: subtotal 100 with 10% branch tax gives tax
        /// 10, and with 5 already paid Total is 105. At a 20% payment percent, ReservationTotal is
        /// 110 × 0.2 − 5 = 17.00 and Amount 1700. Read-only pages owe nothing, so their Amount is
        /// 0.
        /// </summary>
        void SetPaymentMode()
        {
            if (Reservation != null)
            {
                Subtotal = Products.Where(c => c.Selected).Sum(c => c.Price);
                Tax = (Subtotal * 1.0m) * App.Branch.TaxPercent / 100;
                Paid = Reservation.PaidAmount;
                Total = Math.Round(Subtotal + Tax - Paid, 2);
                ReservationTotal = ViewOnly ? 0 : Math.Round(((Subtotal + Tax) * ((decimal.TryParse(this.PaymentPercent, out var paymentPercent) ? paymentPercent : App.Branch.ReservationPaymentPercent) / 100)) - Paid, 2);
                Amount = (long)Math.Round(ReservationTotal * 100, 0);
            }
        }

        void Pay()
        {
            // Recomputes first so the button label and the later charge use the current Amount.
            // The label shows Amount / 100 in currency format, so 1700 shows as 17.00 in the
            // current culture.
            SetPaymentMode();

            Source = new HybridWebView { Uri = $"stripecardpay.html?pk={LocalSettings.PaymentsKey}&bt={AppResources.StringCharge} {Amount * 1d / 100:C2}&name={Reservation?.CustomerName ?? string.Empty}" };

            // The page's callback runs on the main thread. Non-empty data is deserialized into a
            // PaymentMethod and passed to ProcessPayment, with parse errors logged and shown.
            // Empty data hides the payment view.
            Source.RegisterAction(data => Device.BeginInvokeOnMainThread(async () =>
            {
                if (!string.IsNullOrWhiteSpace(data))
                {
                    try
                    {
                        var paymentMethod = Newtonsoft.Json.JsonConvert.DeserializeObject<PaymentMethod>(data);

                        if (paymentMethod != null)
                        {
                            await ProcessPayment(paymentMethod);
                        }
                    }
                    catch (Exception ex)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                        await UserDialogs.Instance.AlertAsync(ex.Message, AppResources.StringError, AppResources.StringOK);
                    }
                }
                else
                {
                    ShowPayment = false;
                }
            }));

            // The callback is registered before the view is shown.
            ShowPayment = true;
        }

        /// <summary>
        /// Runs when the PaymentPercent text changes. The label shows the typed percent with at
        /// most two decimals, or the branch default when the text does not parse; "12.50" shows as
        /// 12.5%. The totals then follow the new percent.
        /// </summary>
        void PercentChanged()
        {
            StringToPay = $"{AppResources.StringToPay} {(double.TryParse(this.PaymentPercent, out var percent) ? percent : App.Branch.ReservationPaymentPercent):0.##}%";
            SetPaymentMode();
        }

        //Properties
        public bool IsDetailsFilled
        {
            get { return _isDetailsFilled; }
            set { SetProperty(ref _isDetailsFilled, value); }
        }
        public bool ViewOnly
        {
            get { return _viewOnly; }
            set { SetProperty(ref _viewOnly, value); }
        }
        public bool CanCancel
        {
            get { return _canCancel; }
            set { SetProperty(ref _canCancel, value); }
        }
        public bool CanCheckIn
        {
            get { return _canCheckIn; }
            set { SetProperty(ref _canCheckIn, value); }
        }
        public bool CustomerSelected
        {
            get { return _customerSelected; }
            set { SetProperty(ref _customerSelected, value); }
        }
        public bool ShowProducts
        {
            get { return _showProducts; }
            set { SetProperty(ref _showProducts, value); }
        }
        public bool ShowPayment
        {
            get { return _showPayment; }
            set { SetProperty(ref _showPayment, value); }
        }
        public bool Loading
        {
            get { return _loading; }
            set { SetProperty(ref _loading, value); }
        }
        public string StringConfirm
        {
            get { return _stringConfirm; }
            set { SetProperty(ref _stringConfirm, value); }
        }
        public string StringToPay
        {
            get { return _stringToPay; }
            set { SetProperty(ref _stringToPay, value); }
        }
        /// <summary>
        /// Kept as text so it can be edited. Every change runs PercentChanged, and both
        /// SetPaymentMode and Save parse it, falling back to the branch percent.
        /// </summary>
        public string PaymentPercent
        {
            get { return _paymentPercent; }
            set { SetProperty(ref _paymentPercent, value, PercentChanged); }
        }
        public long Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value); }
        }
        public decimal ReservationTotal
        {
            get { return _reservationTotal; }
            set { SetProperty(ref _reservationTotal, value); }
        }
        public decimal Total
        {
            get { return _total; }
            set { SetProperty(ref _total, value); }
        }
        public decimal Subtotal
        {
            get { return _subtotal; }
            set { SetProperty(ref _subtotal, value); }
        }
        public decimal Tax
        {
            get { return _tax; }
            set { SetProperty(ref _tax, value); }
        }
        public decimal Paid
        {
            get { return _paid; }
            set { SetProperty(ref _paid, value); }
        }
        public Reservation Reservation
        {
            get { return _reservation; }
            set { SetProperty(ref _reservation, value); }
        }        
        public DateTime MinDate
        {
            get { return _minDate; }
            set { SetProperty(ref _minDate, value); }
        }
        public DateTime MaxDate
        {
            get { return _maxDate; }
            set { SetProperty(ref _maxDate, value); }
        }
        /// <summary>
        /// Setting it runs ProcessDate, so the assignments in OnNavigatedTo can trigger slot
        /// loading on phones.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value, ProcessDate); }
        }
        /// <summary>
        /// Read by DateSelected to preselect a slot. TimeSelected sets it from the tapped slot,
        /// while ProcessDate on phones overwrites it with SelectedDate's value.
        /// </summary>
        public DateTime SelectedTime
        {
            get { return _selectedTime; }
            set { SetProperty(ref _selectedTime, value); }
        }
        /// <summary>
        /// Web view hosting the card form. Pay builds a new one on each call and sets ShowPayment
        /// alongside it.
        /// </summary>
        public HybridWebView Source
        {
            get { return _source; }
            set { SetProperty(ref _source, value); }
        }
        public ObservableCollection<ReservationTimeViewModel> Times
        {
            get { return _times; }
            set { SetProperty(ref _times, value); }
        }
        public ObservableCollection<ProductViewModel> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }
        public bool IsUSBusiness
        {
            get { return _isUSBusiness; }
            set { SetProperty(ref _isUSBusiness, value); }
        }
        public bool IsExternalReservation
        {
            get => _isExternalReservation;
            set => SetProperty(ref _isExternalReservation, value);
        }
        /// <summary>
        /// Filled in Initialize by appending the server's list of service staff.
        /// </summary>
        public ObservableCollection<UserProfile> ServiceStaffs
        {
            get => _serviceStaffs;
            set => SetProperty(ref _serviceStaffs, value);
        }
        public UserProfile SelectedStaff
        {
            get => _selectedStaff;
            set => SetProperty(ref _selectedStaff, value);
        }
    }
}
