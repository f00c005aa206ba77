/*
 * Drives a dashboard page. It holds branch statistics copied from LocalSettings.Stats, along with
 * flags that show or hide tiles by country, business category and user role, and Prism commands
 * that open detail pages. The constructor runs Initialize to set culture, greeting text, the
 * default date range and message subscriptions, then derives the visibility flags. OnNavigatedTo
 * calls RefreshCounters each time the page appears. Refresh and DateSelected post a stats request
 * for the range held in _start and _end, store the response in LocalSettings and call
 * RefreshCounters again. Every command observes CanNavigate, and most handlers clear it while they
 * work and set it back afterward.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using StarIoWrapper;
using ZalvoVel.iOS;
using PeripheralChannel = ZalvoVel.iOS.SCBPeripheralChannel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// NavigationService, ServiceClient, StorageClient and CanNavigate come from ViewModelBase; the
    /// constructor passes the three services to it.
    /// </summary>
    public class OverviewPageViewModel : ViewModelBase
    {
        #region custom fields
        bool _showMenu;
        bool _showDateSelector;
        bool _showStats;
        bool _cashDrawerInstalled;
        bool _showCardTotal;
        bool _showPayouts;
        bool _showProfit;
        bool _isFourWheeler;
        bool _isTechnician;
        bool _isUSBusiness;
        bool _isSalon;
        bool _showBilling;
        /// <summary>
        /// Starts true, but the constructor assigns it in both branches of its category and country
        /// check, so this value never reaches the view.
        /// </summary>
        bool _isCheckInVisible = true;
        bool _showOtherPaymentsTotal;
        bool _isUAEBusiness;
        int _checkedIn;
        int _jobcardsOpened;
        int _vehiclesDelivered;
        int _jobcardsAssigned;
        int _jobcardsInProgress;
        int _jobcardsCompleted;
        int _jobcardsDelayed;
        decimal _visits;
        decimal _spend;
        decimal _points;
        decimal _discount;
        decimal _signups;
        decimal _reservations;
        decimal _active;
        decimal _participants;
        decimal _payoutPaid;
        decimal _payoutPending;
        decimal _payoutTotal;
        decimal _campaigns;
        decimal _upi;
        decimal _cash;
        decimal _card;
        decimal _netBanking;
        decimal _productRevenue;
        decimal _serviceRevenue;
        decimal _materialRevenue;
        decimal _expense;
        decimal _outstandingPayments;
        string _grossProfit;
        string _selectedDateRange;
        string _logoUrl;
        string _branchName;
        string _qrCodeUrl;
        string _productDescription;
        string _materialDescription;
        string _reservationDescription;
        /// <summary>
        /// _start and _end bound the range sent with every stats request and passed to the detail
        /// pages. DateTime.MinValue marks an end that is not chosen yet while the date selector is
        /// open.
        /// </summary>
        DateTime _start;
        DateTime _end;
        /// <summary>
        /// Keep the last complete range so CloseDateSelector can put it back when a selection is
        /// left unfinished.
        /// </summary>
        DateTime _previousStart;
        DateTime _previousEnd;
        DateTime _selectedDate;
        DateTime _maxDate;
        /// <summary>
        /// Created up front so the view binds to a collection before the first RefreshCounters;
        /// RefreshCounters refills this same instance instead of replacing it.
        /// </summary>
        ObservableCollection<BranchStatTier> _tierSummary = new ObservableCollection<BranchStatTier>();
        public bool IsAutomobileBusiness { get; set; }
        public bool Initialized { get; set; }
        public string Welcome { get; set; }
        public string LastLogin { get; set; }
        /// <summary>
        /// Assigned by the view. DisplayDateSelector calls it through ?.Invoke, so leaving it null
        /// only skips clearing the view's own selection.
        /// </summary>
        public Action ClearDateRange { get; set; }
        #endregion
        /// <summary>
        /// Every command below is built in the constructor with ObservesCanExecute on CanNavigate,
        /// so setting CanNavigate to false disables all of them together and a second tap cannot
        /// start another action.
        /// </summary>
        public DelegateCommand CommandActiveVisits { get; private set; }
        public DelegateCommand CommandVisits { get; private set; }
        public DelegateCommand CommandSettings { get; private set; }
        public DelegateCommand CommandCustomers { get; private set; }
        public DelegateCommand CommandLogout { get; private set; }
        public DelegateCommand CommandRefresh { get; private set; }
        public DelegateCommand CommandPayouts { get; private set; }
        public DelegateCommand CommandCheckOut { get; private set; }
        public DelegateCommand CommandAutomobileCheckin { get; private set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandDisplayQRCode { get; private set; }
        public DelegateCommand CommandSelectBusiness { get; private set; }
        public DelegateCommand CommandOpenCashDrawer { get; private set; }
        public DelegateCommand CommandDisplayCheckIns { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayReservations { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand CommandDisplayExpenseManagement { get; private set; }
        public DelegateCommand CommandDisplayBirthDate { get; private set; }
        public DelegateCommand CommandDisplayInsuranceDetails { get; private set; }
        public DelegateCommand CommandDisplayServiceDetails { get; private set; }
        public DelegateCommand CommandDisplayOpenedJobcards { get; private set; }
        public DelegateCommand CommandDisplayAssignedJobcards { get; private set; }
        public DelegateCommand CommandDisplayInProgressJobcards { get; private set; }
        public DelegateCommand CommandDisplayCompletedJobcard { get; private set; }
        public DelegateCommand CommandDisplayDeliveredVehicles { get; private set; }
        public DelegateCommand CommandDisplayMyJobcards { get; private set; }
        public DelegateCommand CommandDisplayPendingJobcards { get; private set; }
        public DelegateCommand CommandDisplayRevenue { get; private set; }
        public DelegateCommand CommandDisplayProfit { get; private set; }
        public DelegateCommand CommandDisplayUnpaidPayments { get; private set; }
        public DelegateCommand CommandDisplayUpiPayments { get; private set; }
        public DelegateCommand CommandDisplayCashPayments { get; private set; }
        public DelegateCommand CommandDisplayCardPayments { get; private set; }
        public DelegateCommand CommandDisplayNetBankingPayments { get; private set; }
        public DelegateCommand CommandCampaigns { get; private set; }
        public DelegateCommand CommandBuyAMCPlan { get; private set; }

        #region constructor
        public OverviewPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Initialize runs before the flags below, so the ShowPayouts assignment further down
            // replaces whatever the country switch in Initialize set.
            Initialize();
            this.CommandActiveVisits = new DelegateCommand(ShowActiveVisits).ObservesCanExecute(() => this.CanNavigate);
            this.CommandVisits = new DelegateCommand(ShowVisits).ObservesCanExecute(() => this.CanNavigate);
            this.CommandLogout = new DelegateCommand(Logout).ObservesCanExecute(() => this.CanNavigate);
            this.CommandSettings = new DelegateCommand(ShowSettings).ObservesCanExecute(() => this.CanNavigate);
            this.CommandCustomers = new DelegateCommand(ShowCustomers).ObservesCanExecute(() => this.CanNavigate);
            this.CommandCampaigns = new DelegateCommand(ShowCampaigns).ObservesCanExecute(() => this.CanNavigate);
            this.CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => this.CanNavigate);
            this.CommandPayouts = new DelegateCommand(Payouts).ObservesCanExecute(() => this.CanNavigate);
            this.CommandCheckOut = new DelegateCommand(CheckOut).ObservesCanExecute(() => this.CanNavigate);
            this.CommandAutomobileCheckin = new DelegateCommand(AutomobileCheckin).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayQRCode = new DelegateCommand(DisplayQRCode).ObservesCanExecute(() => this.CanNavigate);
            this.CommandSelectBusiness = new DelegateCommand(SelectBusiness).ObservesCanExecute(() => this.CanNavigate);
            this.CommandOpenCashDrawer = new DelegateCommand(OpenCashDrawer).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayCheckIns = new DelegateCommand(DisplayCheckIns).ObservesCanExecute(() => this.CanNavigate);
            this.CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayReservations = new DelegateCommand(DisplayReservations).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayBirthDate = new DelegateCommand(DisplayBirthDateDetails).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayExpenseManagement = new DelegateCommand(DisplayExpenseManagement).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayInsuranceDetails = new DelegateCommand(DisplayInsuranceDetails).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayServiceDetails = new DelegateCommand(DisplayServiceDetails).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayOpenedJobcards = new DelegateCommand(DisplayOpenedJobcards).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayAssignedJobcards = new DelegateCommand(DisplayAssignedJobcards).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayInProgressJobcards = new DelegateCommand(DisplayInProgressJobcards).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayCompletedJobcard = new DelegateCommand(DisplayCompletedJobcards).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayDeliveredVehicles = new DelegateCommand(DisplayDeliveredVehicles).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayMyJobcards = new DelegateCommand(DisplayMyJobcards).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayPendingJobcards = new DelegateCommand(DisplayDelayedJobcards).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayRevenue = new DelegateCommand(DisplayRevenue).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayProfit = new DelegateCommand(DisplayProfit).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayUnpaidPayments = new DelegateCommand(UnpaidPayments).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayUpiPayments = new DelegateCommand(UpiPayments).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayCashPayments = new DelegateCommand(CashPayments).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayCardPayments = new DelegateCommand(CardPayments).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayNetBankingPayments = new DelegateCommand(NetBankingPayments).ObservesCanExecute(() => this.CanNavigate);
            this.CommandBuyAMCPlan = new DelegateCommand(BuyAMCPlan).ObservesCanExecute(() => this.CanNavigate);

            // Profit is shown only to a SuperDealer. Stats are shown to a SuperDealer or a Dealer,
            // and are false when there is no user or the role is null.
            ShowProfit = LocalSettings.User?.Role == UserRoles.SuperDealer;
            ShowStats = LocalSettings.User?.Role != null && (LocalSettings.User.Role == UserRoles.SuperDealer || LocalSettings.User.Role == UserRoles.Dealer);
            IsUSBusiness = App.Branch.IsBusinessCountryUSA();
            // Payouts need both a US branch and a SuperDealer user. Example: a SuperDealer in an
            // Indian branch gets false here even though the role matches.
            ShowPayouts = App.Branch.IsBusinessCountryUSA() && LocalSettings.User.Role == UserRoles.SuperDealer;
            IsAutomobileBusiness = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;
            IsSalon = App.BusinessEntityConfiguration.Category == BusinessCategories.Salon;
            // Automobile businesses get their own labels for the product, material and reservation
            // tiles; every other category uses the general labels.
            if (IsAutomobileBusiness)
            {
                this.ProductDescription = AppResources.StringSpares;
                this.MaterialDescription = AppResources.StringConsumables;
                this.ReservationDescription = AppResources.StringBookings;
            }
            else
            {
                this.ProductDescription = AppResources.StringProducts;
                this.MaterialDescription = AppResources.TitleMaterials;
                this.ReservationDescription = AppResources.StringReservation;
            }
            // The check-in tile is hidden for salons in India or the UAE. Otherwise it is shown
            // unless the business is automobile. Example: a salon in the USA shows it, and an
            // automobile business in any country hides it.
            if (App.BusinessEntityConfiguration.Category == BusinessCategories.Salon && (App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE()))
                this.IsCheckInVisible = false;
            else
                this.IsCheckInVisible = !this.IsAutomobileBusiness;
            IsUAEBusiness = App.Branch.IsBusinessCountryUAE();
        }

        /// <summary>
        /// CanNavigate stays false until NavigateAsync returns, so the tiles cannot be tapped
        /// during the transition.
        /// </summary>
        private async void BuyAMCPlan()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync(nameof(Views.AMC.AMCPlanCheckoutPage));
            CanNavigate = true;
        }

        /// <summary>
        /// The revenue and profit tiles open the same page and differ only in the IsProfit value.
        /// </summary>
        private async void DisplayRevenue()
        {
            await NavigateToProfitRevenueStats(false);
        }

        private async void DisplayProfit()
        {
            await NavigateToProfitRevenueStats(true);
        }

        /// <summary>
        /// The visit-list pages get the range as strings from GetUTCDateTimeString. This page
        /// instead receives UTC DateTime values under StartDT and EndDT, so the receiving side must
        /// read them as DateTime.
        /// </summary>
        private async Task NavigateToProfitRevenueStats(bool isProfit)
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync(nameof(Views.Overview.RevenueDetailsPage), new NavigationParameters
            {
                { "StartDT", _start.ToUniversalTime() },
                { "EndDT", _end.ToUniversalTime() },
                { "IsProfit", isProfit }
            });
            CanNavigate = true;
        }

        /// <summary>
        /// Sets culture and fixed page text for this instance. The branch's phone country code
        /// picks the culture: +91 starts with en-IN and switches to ta-IN or hi-IN by the user's
        /// language, +971 uses ar-AE, and +1 or any other code uses en-US.
        /// </summary>
        void Initialize()
        {
            switch (App.Branch.CountryCode)
            {
                case "+91":
                    this.ShowCardTotal = false;
                    this.ShowPayouts = false;
                    this.ShowOtherPaymentsTotal = true;
                    // Setting en-IN before the language switch means a user with no language, or
                    // one other than the three listed, still gets the Indian culture.
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-IN");

                    switch (LocalSettings.User?.Language ?? string.Empty)
                    {
                        case "English":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-IN");
                            // AppResources.Culture decides which translation the resource strings
                            // come from. It is changed only for these three languages; the other
                            // country codes leave it as it was.
                            AppResources.Culture = new System.Globalization.CultureInfo("en-IN");
                            break;
                        case "Tamil":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("ta-IN");
                            AppResources.Culture = new System.Globalization.CultureInfo("ta-IN");
                            break;
                        case "Hindi":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("hi-IN");
                            AppResources.Culture = new System.Globalization.CultureInfo("hi-IN");
                            break;
                    }
                    break;
                case "+971":
                    this.ShowCardTotal = false;
                    this.ShowPayouts = false;
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("ar-AE");
                    break;
                case "+1":
                default:
                    this.ShowCardTotal = true;
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
                    break;
            }
            // This runs after the switch, so the branch setting decides ShowOtherPaymentsTotal for
            // every country code, including +91.
            this.ShowOtherPaymentsTotal = App.Branch.IsOtherPayments();
            // Copying the default into CurrentCulture and CurrentUICulture applies it to the
            // running thread at once. DefaultThreadCurrentCulture on its own affects only threads
            // that have not set their own culture.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            // LocalSettings.User is read without a null check, so a user must be logged in before
            // this view model is built. Both strings use the resource culture chosen above.
            this.Welcome = $"{AppResources.StringHello} {LocalSettings.User.FirstName}!";
            this.LastLogin = $"{AppResources.StringLastLogin} {LocalSettings.User.LastAccessed.GetLocalDateString("MMM dd yyyy, HH:mm:ss")}";
            // The default range runs from Utils.GetStartDate() to Utils.GetEndDate(), and MaxDate
            // takes the same start date.
            _start = Utils.GetStartDate();
            _end = Utils.GetEndDate();
            this.SelectedDateRange = $"{_start.GetLocalDateString()} - {_end.GetLocalDateString()}";
            this.MaxDate = Utils.GetStartDate();
            this.LogoUrl = App.BusinessEntityConfiguration.LogoUrl;
            // Unsubscribing first keeps at most one handler per message for this instance. Both
            // handlers ignore the sender and recount from LocalSettings.
            MessagingCenter.Unsubscribe<object>(this, "CustomerCheckIn");
            MessagingCenter.Subscribe<object>(this, "CustomerCheckIn", (vm) =>
            {
                this.CheckedIn = LocalSettings.CheckIns.Count;
            });
            MessagingCenter.Unsubscribe<object>(this, "CustomerReservation");
            MessagingCenter.Subscribe<object>(this, "CustomerReservation", (vm) =>
            {
                // Only active reservations are counted.
                this.Reservations = LocalSettings.Reservations.Count(c => c.Status == ReservationStatuses.Active);
            });
            // Billing is shown only for the salon category.
            if (App.BusinessEntityConfiguration.Category == BusinessCategories.Salon)
                ShowBilling = true;
            else
                ShowBilling = false;
        }

        /// <summary>
        /// Runs each time the page is shown. The counters are rebuilt from cached LocalSettings
        /// without a network call, and the cash drawer flag is read from Preferences, which gives
        /// false when it was never stored.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            this.RefreshCounters();
            this.CashDrawerInstalled = Preferences.Get("CashDrawerInstalled", false);
            base.OnNavigatedTo(parameters);
        }
        #endregion

        #region navigation
        /// <summary>
        /// Admins and enterprise admins open the business picker with OverviewPage set to true, and
        /// a SuperDealer opens the branch picker. Any other role gets no navigation, but
        /// CanNavigate is still restored.
        /// </summary>
        private async void SelectBusiness()
        {
            CanNavigate = false;

            if (App.Admin || LocalSettings.User.IsEnterpriseAdmin)
            {
                await NavigationService.NavigateAsync(nameof(Views.SelectBusinessPage), new NavigationParameters { { "OverviewPage", true } });
            }
            else if (LocalSettings.User.Role == UserRoles.SuperDealer)
            {
                await NavigationService.NavigateAsync(nameof(Views.SelectBranchPage));
            }
            CanNavigate = true;
        }
        /// <summary>
        /// Acts only after confirmation. It logs the logout, removes the stored device information
        /// and the Login entry, disconnects both hubs, and clears the user and device info. It also
        /// resets the static Initialized flags of the customers and campaigns view models so they
        /// load again for the next user. The leading slash makes the route absolute, so the
        /// navigation stack restarts at the login page.
        /// </summary>
        public async void Logout()
        {
            if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmLogout, AppResources.StringLogout, AppResources.StringOK, AppResources.StringCancel))
            {
                await this.SaveLogoutActivity();
                Utils.DeleteSecure<DeviceInformation>();
                await StorageClient.DeleteLocalGenericAsync("Login");
                await Utils.DisconnectFromActionHub();
                await Utils.DisconnectFromMessaging();
                LocalSettings.DeviceInfo = null;
                LocalSettings.User = null;
                CustomersPageViewModel.Initialized = false;
                CampaignsPageViewModel.Initialized = false;
                await NavigationService.NavigateAsync($"/{nameof(Views.LoginNavPage)}/{nameof(Views.LoginPage)}");
            }
        }
        private async void ShowSettings()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.SettingsPageTablet)}");
            CanNavigate = true;
        }
        private async void ShowCustomers()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.CustomersPage)}");
            CanNavigate = true;
        }
        /// <summary>
        /// Phones push the campaigns page; other idioms load the tablet campaigns page inside
        /// MainNavPage.
        /// </summary>
        private async void ShowCampaigns()
        {
            CanNavigate = false;
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                await NavigationService.NavigateAsync($"{nameof(Views.CampaignsPage)}");
            else
                await NavigationService.NavigateAsync($"{nameof(Views.MainNavPage)}/{nameof(Views.CampaignsPageTablet)}");
            CanNavigate = true;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Copies the cached LocalSettings.Stats into the bound properties and rebuilds the tier
        /// bars. OnNavigatedTo, Refresh and DateSelected all call it, and it reads only local and
        /// app state without making a request.
        /// </summary>
        public void RefreshCounters()
        {
            this.LogoUrl = App.BusinessEntityConfiguration.LogoUrl;
            // Kept in step with App.Branch, which Refresh replaces with a fresh copy from the
            // server response.
            LocalSettings.CountryCode = App.Branch.CountryCode;
            switch (App.Branch.CountryCode)
            {
                case "+91":
                    // IsFourWheeler and IsTechnician are set only for +91 and +971, and other
                    // codes leave their previous values. IsFourWheeler is true for automobile
                    // branches whose vehicle type is anything but TwoWheeler.
                    if (App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile)
                        this.IsFourWheeler = (App.Branch.VehicleType != VehicleTypes.TwoWheeler);
                    else
                        this.IsFourWheeler = false;
                    this.IsTechnician = LocalSettings.User.Role == UserRoles.Technician;
                    // Repeats the culture choice made in Initialize, so a different branch country
                    // or user language since then takes effect on this refresh.
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-IN");
                    switch (LocalSettings.User?.Language ?? string.Empty)
                    {
                        case "English":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-IN");
                            AppResources.Culture = new System.Globalization.CultureInfo("en-IN");
                            break;
                        case "Tamil":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("ta-IN");
                            AppResources.Culture = new System.Globalization.CultureInfo("ta-IN");
                            break;
                        case "Hindi":
                            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("hi-IN");
                            AppResources.Culture = new System.Globalization.CultureInfo("hi-IN");
                            break;
                    }
                    break;
                case "+971":
                    if (App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile)
                        this.IsFourWheeler = (App.Branch.VehicleType != VehicleTypes.TwoWheeler);
                    else
                        this.IsFourWheeler = false;
                    this.IsTechnician = LocalSettings.User.Role == UserRoles.Technician;
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("ar-AE");
                    break;
                case "+1":
                default:
                    System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
                    break;
            }
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            System.Globalization.CultureInfo.CurrentUICulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture;
            // A branch with a blank QR code URL falls back to a fixed image URL, so DisplayQRCode
            // always has a value to pass.
            this.QRCodeUrl = string.IsNullOrWhiteSpace(App.Branch.QRCodeUrl) ? @"https://storage.example/qrcodes/qr.png" : App.Branch.QRCodeUrl;
            this.BranchName = App.Branch.BranchName;

            // Check-ins and active reservations are counted from the local collections rather than
            // Stats, which matches the recounts done by the MessagingCenter handlers.
            this.CheckedIn = LocalSettings.CheckIns.Count;
            this.Reservations = LocalSettings.Reservations.Count(c => c.Status == ReservationStatuses.Active);
            this.Visits = LocalSettings.Stats.Visits;
            this.Spend = LocalSettings.Stats.Revenue;
            this.Points = LocalSettings.Stats.PointsAccrued;
            this.Discount = LocalSettings.Stats.Discount;
            this.Card = LocalSettings.Stats.Card;
            this.Cash = LocalSettings.Stats.Cash;
            this.Upi = LocalSettings.Stats.Upi;
            this.NetBanking = LocalSettings.Stats.NetBanking;
            this.Signups = LocalSettings.Stats.Signups;
            this.Active = LocalSettings.Stats.Active;
            this.PayoutPaid = LocalSettings.Stats.PayoutSettled;
            // Pending is derived rather than read. Example: PayoutTotal 500 and PayoutSettled 200
            // give 300.
            this.PayoutPending = LocalSettings.Stats.PayoutTotal - LocalSettings.Stats.PayoutSettled;
            this.PayoutTotal = LocalSettings.Stats.PayoutTotal;
            // Profit minus expenses and fees plus tips, floored at zero and formatted as currency
            // with no decimals in the current culture. Example: 1000 - 300 - 50 + 20 = 670, which
            // shows as $670 under en-US. A result of -40 shows as $0.
            this.GrossProfit = string.Format("{0:C0}", Math.Max(LocalSettings.Stats.Profit - LocalSettings.Stats.TotalExpenses - LocalSettings.Stats.Fees + LocalSettings.Stats.Tips, 0M));
            this.ProductRevenue = LocalSettings.Stats.ProductRevenue;
            this.ServiceRevenue = LocalSettings.Stats.ServiceRevenue;
            this.MaterialRevenue = LocalSettings.Stats.MaterialRevenue;
            this.OutstandingPayments = LocalSettings.Stats.OutstandingPayments;
            this.Expense = LocalSettings.Stats.TotalExpenses;
            this.JobcardsOpened = LocalSettings.Stats.JobcardsOpened;
            this.JobcardsAssigned = LocalSettings.Stats.JobcardsAssigned;
            this.JobcardsInProgress = LocalSettings.Stats.JobcardsInProgress;
            this.JobcardsCompleted = LocalSettings.Stats.JobcardsCompleted;
            this.VehiclesDelivered = LocalSettings.Stats.VehiclesDelivered;
            this.JobcardsDelayed = LocalSettings.Stats.JobcardsDelayed;
            // Available bar width is 70% of the screen width in device-independent units, less 100
            // on phones or 350 otherwise. Example: 1080 pixels at density 3 gives 360 * 0.7 - 100
            // = 152.
            var width = DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density * .7 - (DeviceInfo.Idiom == DeviceIdiom.Phone ? 100 : 350);
            // The largest tier sets full width; with an empty tier list the maximum falls back to
            // 1 and both loops below do nothing.
            var maxTierCustomers = LocalSettings.Stats.Tiers?.Any() == true ? LocalSettings.Stats.Tiers.Max(c => c.CustomerCount) : 1;
            foreach (var tier in LocalSettings.Stats.Tiers)
            {
                // Bars are scaled to the largest tier. Example: 50 customers against a maximum of
                // 200 with width 152 gives 0.25 * 152 = 38.
                tier.Width = tier.CustomerCount * 1d / maxTierCustomers * 1d * width;
                // Takes the colour of the configured tier with the same Level, or SteelBlue when
                // no configured tier matches or its colour is null.
                tier.CardColor = App.BusinessEntityConfiguration.Tiers.FirstOrDefault(c => c.Level == tier.Level)?.CardColor ?? "SteelBlue";
            }
            // The bound collection is cleared and refilled rather than replaced, so the view keeps
            // the same instance and sees the change through collection notifications.
            this.TierSummary.Clear();
            foreach (var tier in LocalSettings.Stats.Tiers)
            {
                this.TierSummary.Add(tier);
            }
        }

        /// <summary>
        /// Runs for each date tapped in the selector. After DisplayDateSelector both ends are
        /// MinValue, so the first tap sets only _start and nothing is fetched. A tap on the same or
        /// a later day sets _end to that day's 23:59:59. A tap on an earlier day becomes the start,
        /// and the range ends at 23:59 on the first tapped day. Example: tapping day 12 then day 10
        /// gives day 10 00:00 to day 12 23:59.
        /// </summary>
        private async void DateSelected()
        {
            CanNavigate = false;
            try
            {
                if (_start == DateTime.MinValue || SelectedDate.Date < _start)
                {
                    if (_start != DateTime.MinValue)
                        _end = _start.AddDays(1).AddMinutes(-1);
                    _start = SelectedDate.Date;
                }
                else
                {
                    _end = SelectedDate.Date.AddDays(1).AddSeconds(-1);
                }

                // Stats are fetched only when both ends are set. The selector closes and the range
                // label updates before the request goes out.
                if (_start != DateTime.MinValue && _end != DateTime.MinValue)
                {
                    this.ShowDateSelector = false;
                    this.SelectedDateRange = _start.GetLocalDateString() + " - " + _end.GetLocalDateString();
                    UserDialogs.Instance.ShowLoading();
                    // Only the stats change here; Refresh also replaces the business, branch,
                    // campaigns, reservations, products and check-ins.
                    var response = await this.ServiceClient.PostAsync<BranchStatsRequest, BranchStatsResponse>(MethodOperations.Single, "Post", "{0}/Account/GetStats", new BranchStatsRequest
                    {
                        BranchId = App.Branch.BranchId,
                        BusinessId = App.BusinessEntityConfiguration.BusinessId,
                        Start = _start.ToUniversalTime(),
                        End = _end.ToUniversalTime(),
                        MessagingId = App.Branch.MessagingId,
                        ReservationMaxDays = App.Branch.ReservationMaxDays
                    }, LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    if (response != null)
                    {
                        // A response without stats stores a new empty BranchStats, so the tiles do
                        // not keep numbers from the previous range.
                        LocalSettings.Stats = response.Stats ?? new BranchStats();
                        this.RefreshCounters();
                    }
                }
            }
            catch (Exception ex)
            {
                // HideLoading is repeated because an exception from the request skips the call
                // after it. With internet access, the error is sent to App Center Crashes and its
                // message is shown. Without access, the offline message is shown instead.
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
                // Runs on success, on failure and when the range is still incomplete, so the
                // commands are enabled again in every case.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Reloads everything for the current range, not only the stats. The response replaces the
        /// whole business configuration along with the campaigns, reservations, products and
        /// check-ins held in LocalSettings.
        /// </summary>
        private async void Refresh()
        {
            CanNavigate = false;
            try
            {
                UserDialogs.Instance.ShowLoading();
                var response = await this.ServiceClient.PostAsync<BranchStatsRequest, BranchStatsResponse>(MethodOperations.Single, "Post", "{0}/Account/GetStats", new BranchStatsRequest
                {
                    BranchId = App.Branch.BranchId,
                    BusinessId = App.BusinessEntityConfiguration.BusinessId,
                    Start = _start.ToUniversalTime(),
                    End = _end.ToUniversalTime(),
                    MessagingId = App.Branch.MessagingId,
                    ReservationMaxDays = App.Branch.ReservationMaxDays
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                if (response != null)
                {
                    // The id is read before the configuration is replaced, so the same branch can
                    // be found again in the new data; otherwise App.Branch would still hold the
                    // old branch object.
                    var branchId = App.Branch.BranchId;
                    App.BusinessEntityConfiguration = response.Business;
                    App.Branch = App.BusinessEntityConfiguration.GetBranch(branchId);
                    LocalSettings.Stats = response.Stats ?? new BranchStats();
                    LocalSettings.Campaigns = response.Campaigns.ToList();
                    LocalSettings.Reservations = response.Reservations.ToList();
                    LocalSettings.Products = response.Products.ToList();
                    // Check-ins are rebuilt keyed by Id. TryAdd keeps the first entry when the
                    // response repeats an Id, and a null or empty list leaves the collection
                    // empty.
                    LocalSettings.CheckIns.Clear();
                    if (response.CheckIns?.Any() == true)
                        foreach (var checkin in response.CheckIns)
                        {
                            LocalSettings.CheckIns.TryAdd(checkin.Id, checkin);
                        }
                    this.RefreshCounters();
                }
            }
            catch (Exception ex)
            {
                // Same error handling as DateSelected: hide the loading indicator, then report or
                // show the offline message depending on connectivity.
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
        /// Opens the visit list for the current range with the MyJobcards flag set.
        /// </summary>
        private async void DisplayMyJobcards()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "MyJobcards", true }
            });
            CanNavigate = true;
        }

        /// <summary>
        /// Bound to CommandDisplayPendingJobcards; it opens the visit list for the current range
        /// with the Delayed flag set.
        /// </summary>
        private async void DisplayDelayedJobcards()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "Delayed", true }
            });
            CanNavigate = true;
        }

        /// <summary>
        /// Each job card tile maps to the jobcard status the visit list filters by: opened is Open,
        /// assigned is Assigned, in progress is WorkInProgress, completed is Completed and
        /// delivered is Delivered.
        /// </summary>
        private async Task JobcardNavigation(VisitStatuses visitStatus)
        {
            // The loading indicator stays up until NavigateAsync returns, and BasedOnJobcardStatus
            // tells the visit list to filter by the status passed in.
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "Status", visitStatus },
                { "BasedOnJobcardStatus", true }
            });
            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        /// <summary>
        /// Each of the five tile handlers below only chooses the status passed to
        /// JobcardNavigation.
        /// </summary>
        private async void DisplayOpenedJobcards()
        {
            await JobcardNavigation(VisitStatuses.Open);
        }

        private async void DisplayAssignedJobcards()
        {
            await JobcardNavigation(VisitStatuses.Assigned);
        }

        private async void DisplayInProgressJobcards()
        {
            await JobcardNavigation(VisitStatuses.WorkInProgress);
        }

        private async void DisplayCompletedJobcards()
        {
            await JobcardNavigation(VisitStatuses.Completed);
        }

        private async void DisplayDeliveredVehicles()
        {
            await JobcardNavigation(VisitStatuses.Delivered);
        }

        private void DisplayDateSelector()
        {
            // Clearing both ends makes the next tap in DateSelected start a new range.
            // ClearDateRange lets the view clear its own selection. Only a complete range is kept
            // to restore, so opening the selector again while it is open keeps the one in use.
            if (_start != DateTime.MinValue && _end != DateTime.MinValue)
            {
                _previousStart = _start;
                _previousEnd = _end;
            }
            _start = DateTime.MinValue;
            _end = DateTime.MinValue;
            ClearDateRange?.Invoke();
            // Shown last, so both ends are already MinValue when the first tap reaches
            // DateSelected.
            this.ShowDateSelector = true;
        }

        private void CloseDateSelector()
        {
            // Closing without completing a range restores the range that was in use before the
            // selector was opened.
            if (_start == DateTime.MinValue || _end == DateTime.MinValue)
            {
                _start = _previousStart;
                _end = _previousEnd;
            }
            this.ShowDateSelector = false;
        }

        private async void DisplayBirthDateDetails()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.Customers.BirthDateDetailsPage)}");
            CanNavigate = true;
        }

        private async void DisplayExpenseManagement()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.Settings.ExpenseManagementPage)}");
            CanNavigate = true;
        }

        private async void DisplayInsuranceDetails()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.InsuranceReminderPage)}");
            CanNavigate = true;
        }

        private async void DisplayServiceDetails()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.Customers.ServiceReminderPage)}");
            CanNavigate = true;
        }

        private async void DisplayQRCode()
        {
            CanNavigate = false;
            // Passes the URL resolved in RefreshCounters, which already substitutes the fixed
            // image when the branch has none.
            await NavigationService.NavigateAsync($"{nameof(Views.QRCodePage)}", new NavigationParameters() { { "QRCodeUrl", this.QRCodeUrl } });
            CanNavigate = true;
        }

        private async void DisplayCheckIns()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.CheckInsPage)}");
            CanNavigate = true;
        }

        private async void DisplayReservations()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.ReservationsMonthPage)}");
            CanNavigate = true;
        }

        /// <summary>
        /// Phones push the payouts page; other idioms load the tablet payouts page inside
        /// MainNavPage.
        /// </summary>
        private async void Payouts()
        {
            CanNavigate = false;
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                await NavigationService.NavigateAsync($"{nameof(Views.PayoutsPage)}");
            else
                await NavigationService.NavigateAsync($"{nameof(Views.MainNavPage)}/{nameof(Views.PayoutsPageTablet)}");
            CanNavigate = true;
        }

        /// <summary>
        /// Automobile check-in starts from the customer list, opened with FromAutomobileCheckIn
        /// set.
        /// </summary>
        private async void AutomobileCheckin()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.CustomersPage)}", new NavigationParameters { { "FromAutomobileCheckIn", true } });
            CanNavigate = true;
        }

        /// <summary>
        /// A US business must have at least one tier configured before checkout. Without one, an
        /// error is shown, CanNavigate is restored and no navigation happens. Other countries skip
        /// this check.
        /// </summary>
        private async void CheckOut()
        {
            CanNavigate = false;
            if (this.IsUSBusiness && !App.BusinessEntityConfiguration.Tiers.Any())
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoTier, AppResources.StringError, AppResources.StringOK);
                CanNavigate = true;
                return;
            }
            await NavigationService.NavigateAsync($"{nameof(Views.CheckOutPage)}");
            CanNavigate = true;
        }

        /// <summary>
        /// Opens the full visit list for the selected range with no filter flag.
        /// </summary>
        private async void ShowVisits()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() }
            });
            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        /// <summary>
        /// Each payment tile opens the same visit list for the current range with one flag naming
        /// its filter. Here the flag is CheckUnpaid.
        /// </summary>
        private async void UnpaidPayments()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "CheckUnpaid", true }
            });
            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        /// <summary>
        /// Same as the other payment tiles, filtered by ShowUpiPayments.
        /// </summary>
        private async void UpiPayments()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "ShowUpiPayments", true }
            });
            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        private async void CashPayments()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "ShowCashPayments", true }
            });
            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        private async void CardPayments()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "ShowCardPayments", true }
            });
            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        private async void NetBankingPayments()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", _start.GetUTCDateTimeString() },
                { "End", _end.GetUTCDateTimeString() },
                { "ShowNetBankingPayments", true }
            });
            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        /// <summary>
        /// Ignores the selected range. The window runs from two days before Utils.GetStartDate() to
        /// one day after it. Example: a start of day 10 at midnight gives day 8 to day 11.
        /// </summary>
        private async void ShowActiveVisits()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync($"{nameof(Views.VisitsPage)}", new NavigationParameters()
            {
                { "Start", Utils.GetStartDate().AddDays(-2).GetUTCDateTimeString() },
                { "End", Utils.GetStartDate().AddDays(1).GetUTCDateTimeString() }
            });
            CanNavigate = true;
        }

        private async void OpenCashDrawer()
        {
            // When no port is saved, a Bluetooth search (the BT: prefix) runs and the first port
            // found is stored in LocalSettings.CashDrawer, so later taps skip the search.
            if (string.IsNullOrWhiteSpace(LocalSettings.CashDrawer.PortName))
            {
                var ports = Port.SearchPrinter("BT:");
                if (ports != null && ports.Any())
                {
                    LocalSettings.CashDrawer = ports.First();
                }
            }
            // Checked again after the search; an empty result leaves the port name blank and the
            // disconnected message is shown instead.
            if (!string.IsNullOrWhiteSpace(LocalSettings.CashDrawer.PortName))
            {
                // Commands are built for StarPRNT emulation on peripheral channel 1, and nothing
                // is sent when the builder returns null or an empty set.
                var commands = StarPrintCommunicationService.CreateData(StarIoExtEmulation.StarPRNT, PeripheralChannel.No1);
                if (commands != null && commands.Any())
                {
                    UserDialogs.Instance.ShowLoading();
                    // OpenCashDrawerAction is the completion callback, and the loading indicator
                    // is hidden again as soon as SendCommands returns.
                    StarPrintCommunicationService.SendCommands(commands, LocalSettings.CashDrawer.PortName, string.Empty, 10000, OpenCashDrawerAction);
                    UserDialogs.Instance.HideLoading();
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.CashDrawerDisconnected, AppResources.StringInfo, AppResources.StringOK);
            }
        }

        /// <summary>
        /// Hands the work to the main thread, so the dialog call runs on the UI thread whichever
        /// thread the callback arrives on.
        /// </summary>
        private void OpenCashDrawerAction(Result result)
        {
            Device.BeginInvokeOnMainThread(
              () =>
              {
                  UserDialogs.Instance.HideLoading();
              });
        }
        #endregion

        #region display properties
        /// <summary>
        /// The properties below back the page bindings. The constructor, Initialize and
        /// RefreshCounters fill them, and each setter goes through SetProperty.
        /// </summary>
        public bool ShowMenu
        {
            get { return this._showMenu; }
            set { SetProperty(ref this._showMenu, value); }
        }
        public bool CashDrawerInstalled
        {
            get { return this._cashDrawerInstalled; }
            set { SetProperty(ref this._cashDrawerInstalled, value); }
        }
        public int CheckedIn
        {
            get { return this._checkedIn; }
            set { SetProperty(ref this._checkedIn, value); }
        }
        /// <summary>
        /// Holds text already formatted as currency by RefreshCounters, not a number.
        /// </summary>
        public string GrossProfit
        {
            get { return this._grossProfit; }
            set { SetProperty(ref this._grossProfit, value); }
        }
        public ObservableCollection<BranchStatTier> TierSummary
        {
            get { return this._tierSummary; }
            set { SetProperty(ref this._tierSummary, value); }
        }
        public decimal Card
        {
            get { return this._card; }
            set { SetProperty(ref this._card, value); }
        }
        public decimal NetBanking
        {
            get { return this._netBanking; }
            set { SetProperty(ref this._netBanking, value); }
        }
        public decimal Cash
        {
            get { return this._cash; }
            set { SetProperty(ref this._cash, value); }
        }
        public decimal Upi
        {
            get { return this._upi; }
            set { SetProperty(ref this._upi, value); }
        }
        public decimal Visits
        {
            get { return this._visits; }
            set { SetProperty(ref this._visits, value); }
        }
        public decimal Spend
        {
            get { return this._spend; }
            set { SetProperty(ref this._spend, value); }
        }
        public decimal Discount
        {
            get { return this._discount; }
            set { SetProperty(ref this._discount, value); }
        }
        public decimal Points
        {
            get { return this._points; }
            set { SetProperty(ref this._points, value); }
        }
        public decimal Signups
        {
            get { return this._signups; }
            set { SetProperty(ref this._signups, value); }
        }
        public decimal Reservations
        {
            get { return this._reservations; }
            set { SetProperty(ref this._reservations, value); }
        }
        public decimal Active
        {
            get { return this._active; }
            set { SetProperty(ref this._active, value); }
        }
        public decimal Participants
        {
            get { return this._participants; }
            set { SetProperty(ref this._participants, value); }
        }
        public decimal PayoutPaid
        {
            get { return this._payoutPaid; }
            set
            {
                SetProperty(ref this._payoutPaid, value);
            }
        }

        public decimal PayoutPending
        {
            get { return this._payoutPending; }
            set { SetProperty(ref this._payoutPending, value); }
        }

        public decimal PayoutTotal
        {
            get { return this._payoutTotal; }
            set { SetProperty(ref this._payoutTotal, value); }
        }
        public decimal Campaigns
        {
            get { return this._campaigns; }
            set { SetProperty(ref this._campaigns, value); }
        }
        public string SelectedDateRange
        {
            get { return this._selectedDateRange; }
            set { SetProperty(ref this._selectedDateRange, value); }
        }
        public bool ShowDateSelector
        {
            get { return this._showDateSelector; }
            set { SetProperty(ref this._showDateSelector, value); }
        }
        public bool ShowCardTotal
        {
            get { return this._showCardTotal; }
            set { SetProperty(ref this._showCardTotal, value); }
        }
        /// <summary>
        /// Assigned only in Initialize, from Utils.GetStartDate().
        /// </summary>
        public DateTime MaxDate
        {
            get { return this._maxDate; }
            set { SetProperty(ref this._maxDate, value); }
        }
        /// <summary>
        /// DateSelected reads only the Date part, so any time of day carried by the picker value is
        /// dropped.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return this._selectedDate; }
            set { SetProperty(ref this._selectedDate, value); }
        }
        public string LogoUrl
        {
            get { return this._logoUrl; }
            set { SetProperty(ref this._logoUrl, value); }
        }
        public string QRCodeUrl
        {
            get { return this._qrCodeUrl; }
            set { SetProperty(ref this._qrCodeUrl, value); }
        }
        public string BranchName
        {
            get { return this._branchName; }
            set { SetProperty(ref this._branchName, value); }
        }
        public bool ShowStats
        {
            get { return this._showStats; }
            set { SetProperty(ref this._showStats, value); }
        }
        public bool ShowPayouts
        {
            get { return this._showPayouts; }
            set { SetProperty(ref this._showPayouts, value); }
        }
        public bool ShowProfit
        {
            get { return this._showProfit; }
            set { SetProperty(ref this._showProfit, value); }
        }
        public decimal ProductRevenue
        {
            get { return this._productRevenue; }
            set { SetProperty(ref this._productRevenue, value); }
        }
        public decimal ServiceRevenue
        {
            get { return this._serviceRevenue; }
            set { SetProperty(ref this._serviceRevenue, value); }
        }
        public decimal MaterialRevenue
        {
            get { return this._materialRevenue; }
            set { SetProperty(ref this._materialRevenue, value); }
        }
        /// <summary>
        /// The constructor fills this and the next two labels according to the business category.
        /// </summary>
        public string ProductDescription
        {
            get { return this._productDescription; }
            set { SetProperty(ref this._productDescription, value); }
        }
        public string MaterialDescription
        {
            get { return this._materialDescription; }
            set { SetProperty(ref this._materialDescription, value); }
        }
        public string ReservationDescription
        {
            get { return this._reservationDescription; }
            set { SetProperty(ref this._reservationDescription, value); }
        }
        public decimal Expense
        {
            get { return this._expense; }
            set { SetProperty(ref this._expense, value); }
        }
        public decimal OutstandingPayments
        {
            get { return this._outstandingPayments; }
            set { SetProperty(ref this._outstandingPayments, value); }
        }
        public bool IsFourWheeler
        {
            get { return this._isFourWheeler; }
            set { SetProperty(ref this._isFourWheeler, value); }
        }
        public int JobcardsOpened
        {
            get { return this._jobcardsOpened; }
            set { SetProperty(ref this._jobcardsOpened, value); }
        }
        public int VehiclesDelivered
        {
            get { return this._vehiclesDelivered; }
            set { SetProperty(ref this._vehiclesDelivered, value); }
        }
        public int JobcardsAssigned
        {
            get { return this._jobcardsAssigned; }
            set { SetProperty(ref this._jobcardsAssigned, value); }
        }
        public int JobcardsCompleted
        {
            get { return this._jobcardsCompleted; }
            set { SetProperty(ref this._jobcardsCompleted, value); }
        }
        public int JobcardsDelayed
        {
            get { return this._jobcardsDelayed; }
            set { SetProperty(ref this._jobcardsDelayed, value); }
        }
        public int JobcardsInProgress
        {
            get { return this._jobcardsInProgress; }
            set { SetProperty(ref this._jobcardsInProgress, value); }
        }
        public bool IsTechnician
        {
            get { return this._isTechnician; }
            set { SetProperty(ref this._isTechnician, value); }
        }
        public bool IsUSBusiness
        {
            get { return this._isUSBusiness; }
            set { SetProperty(ref this._isUSBusiness, value); }
        }
        public bool IsSalon
        {
            get { return this._isSalon; }
            set { SetProperty(ref this._isSalon, value); }
        }
        public bool IsCheckInVisible
        {
            get { return this._isCheckInVisible; }
            set { SetProperty(ref this._isCheckInVisible, value); }
        }
        public bool ShowBilling
        {
            get { return this._showBilling; }
            set { SetProperty(ref this._showBilling, value); }
        }
        public bool ShowOtherPaymentsTotal
        {
            get { return this._showOtherPaymentsTotal; }
            set { SetProperty(ref this._showOtherPaymentsTotal, value); }
        }
        /// <summary>
        /// Assigned only in the constructor, from the branch's business country.
        /// </summary>
        public bool IsUAEBusiness
        {
            get { return this._isUAEBusiness; }
            set { SetProperty(ref this._isUAEBusiness, value); }
        }
        #endregion
    }
}
