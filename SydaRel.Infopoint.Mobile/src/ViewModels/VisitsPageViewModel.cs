/*
 * Drives a list of customer visits, job cards and checkouts, for one business branch, along with
 * the actions offered on each visit. GetCustomerVisits fills the _allVisits cache from one of four
 * storage queries. DisplayAll, FilterVisits, Search, PopulateMyJobcards and
 * PopulateCashCardOrUpiPayments then rebuild the bound Visits collection from that cache by
 * clearing it and adding wrapped rows. Initialize must run first, because it reads the navigation
 * parameters that pick the query and the filters, and it then calls PopulateVisitsBasedOnFilters.
 * Per-visit actions open popups whose state sits in fields such as _refundVisit, _visitStatus and
 * _selectedVisit. Every command is gated on the shared CanNavigate flag, which async actions lower
 * while they run.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services.Dialogs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    /// <summary>
    /// Keeps two views of the data: _allVisits is the unfiltered cache, and Visits is the filtered
    /// projection the page binds to. Filter methods read the cache without changing it. The cache
    /// is replaced or edited only by GetCustomerVisits, by the server branch of Search, and by Void
    /// and ProcessRefund after a successful call. Popups open when bound flags such as
    /// ConfirmRefund, ShowStatusPopup, ShowPayLater and ShowReceiptOptions are set, and close when
    /// they are cleared.
    /// </summary>
    public class VisitsPageViewModel : ViewModelBase
    {
        private bool _isRefreshing;
        /// <summary>
        /// Backs Unpaid. When true, the shared visibility rule keeps only visits whose PaidAmount
        /// is below PaymentAmount.
        /// </summary>
        private bool _unpaid;
        private bool _confirmRefund;
        private bool _showPayLater;
        private bool _showStatusPopup;
        private bool _showStatusButton;
        private bool _open;
        private bool _workInProgress;
        private bool _completed;
        /// <summary>
        /// Backs BasedOnJobcardStatus. Together with _status it makes FilterVisits keep only job
        /// cards in one status.
        /// </summary>
        private bool _basedOnJobcardStatus;
        private bool _isAutoMobile;
        private bool _jobCardsOnly;
        private bool _checkoutsOnly;
        private bool _all;
        private bool _deliveryDue;
        private bool _filterVisibility;
        private bool _clearFilterVisibility;
        /// <summary>
        /// Not exposed as a property: it is set from the MyJobcards navigation parameter and
        /// cleared by ClearFilter. While it is true, GetCustomerVisits uses the technician query
        /// whatever the date range, and Refresh goes through FilterVisits for automobile
        /// businesses.
        /// </summary>
        private bool _myJobcards;
        private bool _showOdometer;
        private bool _sendNotification;
        private bool _assigned;
        private bool _jobcardStatusIndication;
        private bool _showDateSelector;
        private bool _searchWithoutDateRange;
        private bool _isProfitVisible;
        private bool _showProfit;
        private bool _cash;
        private bool _upi;
        private bool _card;
        private bool _sendInvoice;
        /// <summary>
        /// Set after a successful SMS send, and SMSReceipt skips sending while it is true. The
        /// MobileNumber setter clears it.
        /// </summary>
        private bool _smsSent;
        private bool _masking;
        /// <summary>
        /// The e-mail counterpart of _smsSent, cleared by the EmailId setter.
        /// </summary>
        private bool _emailSent;
        private bool _showReceiptOptions;
        private bool _netBankingOnly;
        private bool _showOtherPayments;
        private decimal _refundAmount;
        /// <summary>
        /// Either 0 or 1. It is fixed in Initialize and sent as the m value of the receipt URL.
        /// </summary>
        private int _mask;
        /// <summary>
        /// Status requested on entry. FilterVisits consults it only while BasedOnJobcardStatus is
        /// true.
        /// </summary>
        private VisitStatuses _status;
        private string _searchText;
        private string _businessName;
        private string _refundReason;
        private string _refundTitle;
        /// <summary>
        /// Strings handed to the storage period query. They arrive raw from the Start and End
        /// parameters and are later rebuilt by DateSelected. If either is blank, GetCustomerVisits
        /// switches to the undated customer or business query.
        /// </summary>
        private string _startDate;
        private string _endDate;
        private string _stringRefund;
        private string _odometerOut;
        private string _odometerIn;
        private string _sendNotificationDescription;
        private string _selectedDateRange;
        private string _mobileNumber;
        private string _emailId;
        private string _invoiceNumber;
        /// <summary>
        /// Customer passed on entry, or null. When set, it scopes the undated query to that
        /// customer and supplies the points ratio for refunds and the masked contact details for
        /// resends.
        /// </summary>
        private CustomerViewModel _pass;
        private ZXingBarcodeImageView _payLaterQRCode;
        /// <summary>
        /// Visit whose refund popup is open. Refund sets it and CancelRefund clears it, and the
        /// item-toggle handler and ProcessRefund read it.
        /// </summary>
        private CustomerVisitViewModel _refundVisit;
        /// <summary>
        /// Visit whose status popup is open. Status sets it, SelectStatus reads it and CancelStatus
        /// clears it.
        /// </summary>
        private CustomerVisitViewModel _visitStatus;
        private CustomerVisitViewModel _visit;
        /// <summary>
        /// Visit chosen in Resend. SMSReceipt and EmailReceipt take its id, and CloseReceipt clears
        /// it.
        /// </summary>
        private CustomerVisitViewModel _selectedVisit;
        /// <summary>
        /// Optional id list from navigation. Only the local branch of Search reads it, to narrow
        /// the matches.
        /// </summary>
        private List<string> _visitIds;
        private VisitStatuses _selectedStatus;
        private IDialogService _dialogService;
        /// <summary>
        /// Range being picked in the date selector, where default marks an end not yet picked.
        /// Initialize parses both from the entry parameters, and both are reset when the selector
        /// opens or closes.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        private DateTime _selectedDate;
        private DateTime _maxDate;
        private DateTime _jobcardCreatedDT;
        /// <summary>
        /// Unfiltered cache of the current query's visits. It starts empty, so the first filter or
        /// populate call triggers a fetch.
        /// </summary>
        private List<CustomerVisit> _allVisits = new List<CustomerVisit>();
        /// <summary>
        /// Rows of the refund popup. Refund rebuilds them for the chosen visit, and the item-toggle
        /// handler and ProcessRefund read them.
        /// </summary>
        private ObservableCollection<ServiceItemSelectionViewModel> _serviceItems = new ObservableCollection<ServiceItemSelectionViewModel>();
        private ObservableCollection<CustomerVisitViewModel> _visits = new ObservableCollection<CustomerVisitViewModel>();

        /// <summary>
        /// Hook invoked by DisplayDateSelector before the selector is shown. It is assigned from
        /// outside this class and skipped while null.
        /// </summary>
        public Action ClearDateRange { get; set; }
        public DelegateCommand CommandSearch { get; private set; }
        public DelegateCommand CommandRefresh { get; set; }
        public DelegateCommand CommandCancelRefund { get; set; }
        public DelegateCommand CommandProcessRefund { get; set; }
        public DelegateCommand CommandClosePayLater { get; set; }
        public DelegateCommand CommandFilterChanged { get; set; }
        public DelegateCommand CommandStatusChanged { get; set; }
        public DelegateCommand CommandClearFilter { get; set; }
        public DelegateCommand CommandDisplayAll { get; set; }
        public DelegateCommand CommandDisplayDateSelector { get; set; }
        public DelegateCommand CommandCloseDateSelector { get; set; }
        public DelegateCommand CommandDateSelected { get; set; }
        public DelegateCommand CommandSMS { get; private set; }
        public DelegateCommand CommandEmail { get; private set; }
        /// <summary>
        /// Commands typed on CustomerVisitViewModel receive the row they are invoked from, although
        /// SelectStatus and CancelStatus ignore it and work from _visitStatus.
        /// </summary>
        public DelegateCommand<CustomerVisitViewModel> CommandResend { get; private set; }
        public DelegateCommand CommandCloseReceipt { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandVoid { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandRefund { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandDetails { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandReceipt { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandInvoice { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandSelected { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandPayLater { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandStatus { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandSelectStatus { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandCancelStatus { get; private set; }

        /// <summary>
        /// Wires up the commands and the refund message handler only; no visit data is read until
        /// Initialize receives the navigation parameters.
        /// </summary>
        public VisitsPageViewModel(INavigationService navigationService, IStorageClient storageClient, IServiceClient serviceClient, IDialogService dialogService)
            : base(navigationService, serviceClient, storageClient)
        {
            _dialogService = dialogService;
            // Every command observes CanNavigate. When an async action sets it false, the bound
            // controls of all commands are disabled until it is set back.
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandCancelRefund = new DelegateCommand(CancelRefund).ObservesCanExecute(() => CanNavigate);
            CommandProcessRefund = new DelegateCommand(ProcessRefund).ObservesCanExecute(() => CanNavigate);
            CommandClosePayLater = new DelegateCommand(ClosePayLater).ObservesCanExecute(() => CanNavigate);
            CommandVoid = new DelegateCommand<CustomerVisitViewModel>(Void).ObservesCanExecute(() => CanNavigate);
            CommandRefund = new DelegateCommand<CustomerVisitViewModel>(Refund).ObservesCanExecute(() => CanNavigate);
            CommandDetails = new DelegateCommand<CustomerVisitViewModel>(VisitDetails).ObservesCanExecute(() => CanNavigate);
            CommandReceipt = new DelegateCommand<CustomerVisitViewModel>(Receipt).ObservesCanExecute(() => CanNavigate);
            CommandInvoice = new DelegateCommand<CustomerVisitViewModel>(Invoice).ObservesCanExecute(() => CanNavigate);
            CommandPayLater = new DelegateCommand<CustomerVisitViewModel>(ViewPayLater).ObservesCanExecute(() => CanNavigate);
            // CommandSelected and CommandDetails both run VisitDetails, so tapping a row and the
            // explicit details action open the same page.
            CommandSelected = new DelegateCommand<CustomerVisitViewModel>(VisitDetails).ObservesCanExecute(() => CanNavigate);
            CommandStatus = new DelegateCommand<CustomerVisitViewModel>(Status).ObservesCanExecute(() => CanNavigate);
            CommandSelectStatus = new DelegateCommand<CustomerVisitViewModel>(SelectStatus).ObservesCanExecute(() => CanNavigate);
            CommandCancelStatus = new DelegateCommand<CustomerVisitViewModel>(CancelStatus).ObservesCanExecute(() => CanNavigate);
            CommandFilterChanged = new DelegateCommand(FilterVisits).ObservesCanExecute(() => CanNavigate);
            CommandClearFilter = new DelegateCommand(ClearFilter).ObservesCanExecute(() => CanNavigate);
            CommandDisplayAll = new DelegateCommand(DisplayAll).ObservesCanExecute(() => CanNavigate);
            CommandStatusChanged = new DelegateCommand(StatusChanged).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandSMS = new DelegateCommand(SMSReceipt).ObservesCanExecute(() => CanNavigate);
            CommandEmail = new DelegateCommand(EmailReceipt).ObservesCanExecute(() => CanNavigate);
            CommandResend = new DelegateCommand<CustomerVisitViewModel>(Resend).ObservesCanExecute(() => CanNavigate);
            CommandCloseReceipt = new DelegateCommand(CloseReceipt).ObservesCanExecute(() => CanNavigate);
            // Unsubscribe first, so a second instance of this page does not leave an extra handler
            // on the shared dummy sender and run the recalculation twice.
            MessagingCenter.Unsubscribe<object, ServiceItemSelectionViewModel>(LocalSettings.DummyObject, "ServiceItemSelected");
            // The handler ignores the posted item and re-sums every selected row of ServiceItems,
            // so it depends on the sender having already changed that row's Selected value.
            MessagingCenter.Subscribe<object, ServiceItemSelectionViewModel>(LocalSettings.DummyObject, "ServiceItemSelected", (vm, serviceItem) =>
            {
                // MessagingCenter callbacks can arrive off the UI thread, and the bound
                // RefundAmount and StringRefund must change on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Item toggles only recalculate while a refund popup is open. _refundVisit is
                    // cleared by CancelRefund, so toggles outside a refund are ignored.
                    if (_refundVisit != null)
                    {
                        // Unlike the first total in Refund, this recalculation is not capped at
                        // PaidAmount. ProcessRefund applies its own cap before posting.
                        RefundAmount = ServiceItems.Where(c => c.Selected).Select(c => c.RefundTotal).Sum();
                        // The C2 format renders the amount as currency with two decimals in the
                        // current culture, so 12.5 shows as 12.50 with the culture's symbol.
                        StringRefund = $"{AppResources.StringRefund} {RefundAmount:C2}";
                    }
                });
            });
        }

        /// <summary>
        /// Reads the entry parameters, sets the filter flags and starts the first load. Setting
        /// Unpaid to true here also runs Refresh through its setter, a forced reload, in addition
        /// to the load that PopulateVisitsBasedOnFilters starts further down.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            _startDate = parameters.GetValue<string>("Start");
            _endDate = parameters.GetValue<string>("End");
            // Convert.ToDateTime on a null string returns DateTime.MinValue, so a missing Start or
            // End still parses. The empty _startDate is what later selects the query without a
            // date range.
            _start = Convert.ToDateTime(_startDate);
            _end = Convert.ToDateTime(_endDate);
            _status = parameters.GetValue<VisitStatuses>("Status");
            // These setters fire FilterVisits when a value changes. That happens before the
            // category and job-card flags below are assigned, so it sees their earlier values, and
            // PopulateVisitsBasedOnFilters filters again once they are in place.
            CashOnly = parameters.GetValue<bool>("ShowCashPayments");
            UpiOnly = parameters.GetValue<bool>("ShowUpiPayments");
            CardOnly = parameters.GetValue<bool>("ShowCardPayments");
            NetBankingOnly = parameters.GetValue<bool>("ShowNetBankingPayments");
            // Built from the parsed entry dates, so the selector label matches the range the first
            // query uses.
            SelectedDateRange = $"{_start.GetLocalDateString()} - {_end.GetLocalDateString()}";
            MaxDate = Utils.GetStartDate();
            // Fixed by business category. It drives the sort key, the extra search fields, the
            // filter options and the job-card routing in Refresh.
            IsAutoMobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;
            BasedOnJobcardStatus = parameters.GetValue<bool>("BasedOnJobcardStatus");
            Unpaid = parameters.GetValue<bool>("CheckUnpaid");
            _myJobcards = parameters.GetValue<bool>("MyJobcards");
            DeliveryDue = parameters.GetValue<bool>("Delayed");
            _pass = parameters.GetValue<CustomerViewModel>("Customer");
            // "All" is forced for businesses that are not automobile. For automobile businesses it
            // is set only when no job-card filter was requested on entry.
            All = !IsAutoMobile || (!DeliveryDue && !BasedOnJobcardStatus && !_myJobcards);
            // Emptied here so rows from an earlier Initialize are not shown while the new load
            // runs.
            Visits.Clear();
            ShowOdometerReadings = false;
            // Status indication needs the automobile category plus both the Jobcard and
            // JobcardStatusIndication modules enabled. A null module list counts as disabled.
            JobcardStatusIndication = IsAutoMobile && App.BusinessEntityConfiguration.EnabledModules?.Any(x => x.Key == "Jobcard") == true && App.BusinessEntityConfiguration.EnabledModules?.Any(x => x.Key == "JobcardStatusIndication") == true;
            // PopulateVisitsBasedOnFilters is async void and is not awaited, so the lines after it
            // run while the visits are still loading.
            PopulateVisitsBasedOnFilters();
            // A mask value of 1 asks the receipt page to hide customer details. Only non-admin
            // users whose profile has MaskCustomerDetails set get it.
            _mask = App.Admin || LocalSettings.User?.MaskCustomerDetails != true ? 0 : 1;
            SendNotification = JobcardStatusIndication;
            // Uses the same admin-or-restaurant-staff rule as the split-invoice choice in Invoice.
            ShowProfit = App.Admin || LocalSettings.User.Role == UserRoles.RestaurantStaff;
            // Preferences.Get returns true when no SendInvoice value has been stored on the
            // device.
            SendInvoice = Preferences.Get("SendInvoice", true);
            ShowOtherPayments = App.Branch.IsOtherPayments();

            base.Initialize(parameters);
        }

        /// <summary>
        /// Shared by OnNavigatedTo and OnNavigatedFrom, which both pass the current _startDate.
        /// _visitIds is replaced from the parameters each time and becomes null when they carry no
        /// VisitIds.
        /// </summary>
        private void RefreshData(INavigationParameters parameters, string startDate)
        {
            _visitIds = parameters.GetValue<List<string>>("VisitIds");
            // A reload happens only when there is something to scope it: a customer, an explicit
            // set of visit ids, or a date range.
            if (_pass != null || _visitIds != null || startDate != null)
            {
                BusinessName = App.BusinessEntityConfiguration.CompanyName;
                Refresh();
            }
        }

        /// <summary>
        /// Two kinds of return are handled: a PaymentCompletedVisit parameter, checked first, and a
        /// RefreshVisits flag. With neither, the list is left as it was.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);
            // After a payment, only the returned visit is swapped into the list, with no full
            // reload. It goes to the end of the list, not back to its old position, and a visit
            // not shown is ignored.
            var visit = parameters.GetValue<CustomerVisit>("PaymentCompletedVisit");
            if (visit != null)
            {
                var oldVisit = Visits.FirstOrDefault(v => v.Id == visit.Id);
                if (oldVisit != null)
                {
                    Visits.Remove(oldVisit);
                    // Only Visits changes. _allVisits keeps its earlier copy of this visit until
                    // the next reload replaces the cache.
                    oldVisit = new CustomerVisitViewModel(visit);
                    Visits.Add(oldVisit);
                }
            }
            else if (parameters.GetValue<bool>("RefreshVisits"))
                RefreshData(parameters, _startDate);
        }

        /// <summary>
        /// Reloads the list as the page is left, when the outgoing parameters carry
        /// TabletCustomerVisitsView.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);
            if (parameters.GetValue<bool>("TabletCustomerVisitsView"))
                RefreshData(parameters, _startDate);
        }

        /// <summary>
        /// Returns to the unfiltered list, leaving _status, DeliveryDue, SearchText and the payment
        /// flags as they were. With an empty SearchText, Refresh reloads and the list ends up in
        /// DisplayAll, since All is true.
        /// </summary>
        private void ClearFilter()
        {
            BasedOnJobcardStatus = _myJobcards = ClearFilterVisibility = false;
            All = true;
            FilterVisibility = IsAutoMobile;
            Refresh();
        }

        private async void VisitDetails(CustomerVisitViewModel customerVisitViewModel)
        {
            // CanNavigate stays false for the whole navigation, which disables every command and
            // prevents a double tap from navigating twice.
            CanNavigate = false;
            // Closed or cancelled automobile job cards open the read-only details page. Open ones
            // go to the check-in page, in the phone or tablet layout, and all other visits use the
            // generic details page.
            var autoMobileApp = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile && customerVisitViewModel.VisitType == VisitType.Jobcard;
            // Example: in an automobile business, a job card with Status "Closed" goes to
            // JobcardDetailsPage and one with Status "Open" goes to a check-in page. A checkout
            // visit in the same business goes to VisitDetailsPage.
            var jobcardApp = autoMobileApp && (customerVisitViewModel.Status == VisitStatuses.Cancelled.ToString() || customerVisitViewModel.Status == VisitStatuses.Closed.ToString());
            if (jobcardApp)
            {
                await NavigationService.NavigateAsync("JobcardDetailsPage", new NavigationParameters
                {
                    { "Visit", customerVisitViewModel },
                    { "IsProfitVisible", IsProfitVisible }
                });
            }
            else if (!jobcardApp && autoMobileApp)
            {
                // Every idiom other than Phone, such as tablet or desktop, gets the tab layout.
                if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                {
                    await NavigationService.NavigateAsync("AutomobileCheckInPage", new NavigationParameters
                    {
                        { "Visit", customerVisitViewModel }
                    });
                }
                else
                {
                    await NavigationService.NavigateAsync("AutomobileCheckInPageTab", new NavigationParameters
                    {
                        { "Visit", customerVisitViewModel }
                    });
                }
            }
            else
            {
                await NavigationService.NavigateAsync("VisitDetailsPage", new NavigationParameters
                {
                    { "Visit", customerVisitViewModel },
                    { "IsProfitVisible", IsProfitVisible }
                });
            }
            CanNavigate = true;
        }

        private void PopulateCashCardOrUpiPayments(List<CustomerVisit> visits)
        {
            // Rows keep the order of the input list. No sort, no Unpaid rule and no checked-out
            // rule is applied on this path.
            Visits.Clear();
            // With no payment-type flag set, every visit with any payment or marked Paid is shown.
            // Each flag alone matches only paid visits settled entirely by that single method.
            if (!CardOnly && !CashOnly && !UpiOnly && !NetBankingOnly)
            {
                foreach (var c in visits.Where(v => v.CardPayment > 0 || v.CashPayment > 0 || v.UpiPayment > 0 || v.NetBankingPayment > 0 || v.Paid))
                {
                    Visits.Add(new CustomerVisitViewModel(c));
                }
            }
            else
            {
                // The flags are checked one after another and are not exclusive. With several
                // flags set, the list is built from each method's matches in turn.
                if (CashOnly)
                {
                    // Example: a visit paid 40 in cash and 60 by card is listed when no flag is
                    // set, but under no single flag, because each flag needs the other three
                    // amounts to be zero.
                    foreach (var c in visits.Where(v => v.CashPayment > 0 && v.Paid && v.UpiPayment == 0 && v.CardPayment == 0 && v.NetBankingPayment == 0))
                    {
                        Visits.Add(new CustomerVisitViewModel(c));
                    }
                }
                // Because each flag's test needs the other three amounts to be zero, a visit
                // matches at most one flag and is not added twice when several flags are set.
                if (UpiOnly)
                {
                    foreach (var c in visits.Where(v => v.UpiPayment > 0 && v.CashPayment == 0 && v.CardPayment == 0 && v.NetBankingPayment == 0 && v.Paid))
                    {
                        Visits.Add(new CustomerVisitViewModel(c));
                    }
                }
                if (CardOnly)
                {
                    foreach (var c in visits.Where(v => v.CardPayment > 0 && v.CashPayment == 0 && v.UpiPayment == 0 && v.NetBankingPayment == 0 && v.Paid))
                    {
                        Visits.Add(new CustomerVisitViewModel(c));
                    }
                }
                if (NetBankingOnly)
                {
                    foreach (var c in visits.Where(v => v.NetBankingPayment > 0 && v.CardPayment == 0 && v.CashPayment == 0 && v.UpiPayment == 0 && v.Paid))
                    {
                        Visits.Add(new CustomerVisitViewModel(c));
                    }
                }
            }
        }

        /// <summary>
        /// Picks the first view of the cache after Initialize or a new date range. It awaits the
        /// fetch only when the cache is empty, and being async void, its callers carry on before it
        /// finishes.
        /// </summary>
        private async void PopulateVisitsBasedOnFilters()
        {
            // Only fetches when nothing is cached, so entering the page does not reload data that
            // DateSelected has just fetched.
            if (_allVisits == null || !_allVisits.Any())
                await GetCustomerVisits(false);
            // The branches are checked in order, so a payment or delivery-due filter takes
            // precedence over job-card status, which takes precedence over "my jobcards".
            if (DeliveryDue || UpiOnly || CashOnly || CardOnly || NetBankingOnly)
            {
                // On the payment and delivery-due path, the filter options follow the business
                // category. The two job-card paths below hide them and raise ClearFilterVisibility
                // instead, and ClearFilter restores the pair.
                FilterVisibility = IsAutoMobile;
                FilterVisits();
            }
            else if (BasedOnJobcardStatus)
            {
                FilterVisibility = false;
                ClearFilterVisibility = true;
                FilterVisits();
            }
            else if (_myJobcards)
            {
                FilterVisibility = false;
                ClearFilterVisibility = true;
                // The search box is filled with the user's name so the list reads as filtered to
                // them. The list itself comes from the technician query, not from a text search.
                SearchText = LocalSettings.User.UserName;
                PopulateMyJobcards();
            }
            else
            {
                FilterVisibility = IsAutoMobile;
                // DisplayAll shows the whole cache under the shared visibility rule and the
                // payment flags.
                DisplayAll();
            }
        }

        /// <summary>
        /// Opens the range selector with neither end picked, so the next two taps go through
        /// DateSelected as a fresh range.
        /// </summary>
        private void DisplayDateSelector()
        {
            // Both ends are reset so the next tap in DateSelected is treated as a new start date.
            _start = _end = default;
            ClearDateRange?.Invoke();
            ShowDateSelector = true;
        }

        /// <summary>
        /// Discards a half-picked range and hides the selector. _startDate and _endDate keep the
        /// last applied range for later reloads.
        /// </summary>
        private void CloseDateSelector()
        {
            _start = _end = default;
            ShowDateSelector = false;
        }

        /// <summary>
        /// Called once per tapped date, so two taps make a range. CanNavigate stays lowered for the
        /// whole step, including the fetch, and is restored on both exits.
        /// </summary>
        private async void DateSelected()
        {
            CanNavigate = false;
            // The first tap, or a tap earlier than the current start, sets the start. A second,
            // later tap sets the end, as the day after the picked date at midnight so the picked
            // day is included.
            if (_start == default || SelectedDate.Date < _start)
            {
                // When an earlier date replaces the start, the old start becomes the end: one
                // minute before midnight at the close of that day.
                if (_start != default)
                    _end = _start.AddDays(1).AddMinutes(-1);
                // Example: with a start on the 12th, a tap on the 10th makes the 10th the new
                // start and 23:59 on the 12th the end.
                _start = SelectedDate.Date.ToUniversalTime();
            }
            else
            {
                // Example: taps on the 10th and then the 12th give a start at midnight on the 10th
                // and an end at midnight on the 13th, both local midnights converted to UTC.
                _end = SelectedDate.Date.AddDays(1).ToUniversalTime();
            }
            // Days counts whole days between the calendar dates of the two UTC values, so a span
            // of exactly 180 days passes and 181 is rejected. After a rejection both ends stay
            // set, and the next tap is judged against the kept start.
            if (_start != default && _end != default)
            {
                // Ranges over 180 days are rejected and the selector stays open, so the user can
                // pick again.
                if ((_end.Date - _start.Date).Days > 180)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorCalendarDays, AppResources.StringError, AppResources.StringOK);
                    CanNavigate = true;
                    return;
                }
            }
            // A first tap leaves _end at default, so this block is skipped and the selector stays
            // open for the second tap.
            if (_start != default && _end != default)
            {
                ShowDateSelector = false;
                SelectedDateRange = $"{_start.GetLocalDateString()} - {_end.GetLocalDateString()}";
                // The query strings are rebuilt in this format because GetCustomerVisits passes
                // _startDate and _endDate straight to the storage query for the period.
                _startDate = _start.GetDateString("yyyy-MM-ddTHH:mm:ss");
                _endDate = _end.GetDateString("yyyy-MM-ddTHH:mm:ss");
                // The forced fetch refills the cache for the new period first, so
                // PopulateVisitsBasedOnFilters finds it filled and only reapplies the filters.
                await GetCustomerVisits(true);
                PopulateVisitsBasedOnFilters();
            }
            CanNavigate = true;
        }


        /// <summary>
        /// Shows the receipt as a page hosted by the service, opened in the system browser. The URL
        /// carries the culture, the business, customer and visit ids, and the _mask value.
        /// </summary>
        private async void Receipt(CustomerVisitViewModel customerVisitViewModel)
        {
            try
            {
                CanNavigate = false;
                // The culture is looked up from the branch country code, not from the device
                // setting.
                var culture = CountryHelper.GetCulture(App.Branch.CountryCode);
                await Browser.OpenAsync($"{Utils.GetServiceUrl()}/home/receipt?culture={culture}&bid={customerVisitViewModel.BusinessId}&cid={customerVisitViewModel.CustomerId}&vid={customerVisitViewModel.Id}&m={_mask}");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// The out-odometer field appears only when completing and only if the branch requires the
        /// readings.
        /// </summary>
        private void StatusChanged() => ShowOdometerReadings = Completed && App.Branch.IsOdometerReadingsMandatory;

        /// <summary>
        /// Opens the status popup preset to the visit's current status. The four flags are set from
        /// exact name matches, so at most one is true, and none is true for other statuses such as
        /// Closed or Cancelled.
        /// </summary>
        private void Status(CustomerVisitViewModel customerVisitViewModel)
        {
            Open = customerVisitViewModel.Status == VisitStatuses.Open.ToString();
            Assigned = customerVisitViewModel.Status == VisitStatuses.Assigned.ToString();
            WorkInProgress = customerVisitViewModel.Status == VisitStatuses.WorkInProgress.ToString();
            Completed = customerVisitViewModel.Status == VisitStatuses.Completed.ToString();
            // Cleared for each popup, so a reading typed for another visit is not carried over.
            OdometerOut = string.Empty;
            SendNotificationDescription = AppResources.StringSendNotification + " to Customer(" + customerVisitViewModel.CustomerName + ")";
            ShowStatusPopup = true;
            _visitStatus = customerVisitViewModel;
            // VehicleDetails is assumed non-null for any visit whose status can be changed.
            OdometerIn = _visitStatus.VehicleDetails.KmDriven.ToString();
            // Runs StatusChanged so the out-odometer field matches the preset status before the
            // user changes anything.
            StatusChanged();
        }

        /// <summary>
        /// Works on _visitStatus from Status, not on its parameter, and on whichever status flag
        /// the popup left true.
        /// </summary>
        private async void SelectStatus(CustomerVisitViewModel customerVisitViewModel)
        {
            try
            {
                CanNavigate = false;
                // Any state beyond Open needs a technician assigned first.
                if ((Assigned || WorkInProgress || Completed) && string.IsNullOrWhiteSpace(_visitStatus.VehicleServiceDetails.TechnicianName))
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorAssignTechnician, AppResources.StringError, AppResources.StringOK);
                    return;
                }
                // A value that does not parse is read as 0. With mandatory readings that fails the
                // check against the check-in reading whenever that reading is positive.
                int.TryParse(OdometerOut, out var kmDrivenOut);
                // Example: with a check-in reading of 12000, an out value of "11950" is rejected
                // and "12000" or more passes. The check runs only when completing on a branch that
                // requires readings.
                if (App.Branch.IsOdometerReadingsMandatory && Completed && kmDrivenOut < _visitStatus.VehicleDetails.KmDriven)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorValidOdometerReading, AppResources.StringError, AppResources.StringOK);
                    return;
                }
                // A null ServiceItems list passes this check. Only an empty list blocks
                // completion.
                if (Completed && _visitStatus.ServiceItems?.Any() == false)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcardProceedings, AppResources.StringError, AppResources.StringOK);
                    return;
                }
                UserDialogs.Instance.ShowLoading();
                // The status sent follows a fixed precedence: Assigned, then Completed, then Open,
                // else WorkInProgress. With no flag set, the request therefore asks for
                // WorkInProgress. KmDrivenOut is sent only for Completed.
                var result = await ServiceClient.PostAsync<UpdateVisitStatusRequest, string>(MethodOperations.Post, "Post", "{0}/Payment/UpdateVisitStatus", new UpdateVisitStatusRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    VisitId = _visitStatus.Id,
                    VisitStatus = Assigned ? VisitStatuses.Assigned.ToString() : Completed ? VisitStatuses.Completed.ToString() : Open ? VisitStatuses.Open.ToString() : VisitStatuses.WorkInProgress.ToString(),
                    KmDrivenOut = Completed ? kmDrivenOut : 0,
                    SendNotification = SendNotification
                }, LocalSettings.DeviceInfo.Token);
                // An empty result means success. Any other text is the server's error message,
                // shown as is.
                if (string.IsNullOrWhiteSpace(result))
                {
                    // The popup closes only on success. When the server returns a message, the
                    // popup stays open with the entered values.
                    ShowStatusPopup = false;
                    UserDialogs.Instance.HideLoading();
                    Refresh();
                }
                else
                {
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(result, AppResources.StringError, AppResources.StringOK);
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // Failures are told apart by connectivity. With internet access, the exception is
                // reported to App Center and its message is shown. Without it, a fixed offline
                // message appears and nothing is reported. The other network actions below follow
                // the same pattern.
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
                // Also runs after the early validation returns, so a failed check re-enables the
                // commands.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Closes the status popup and drops _visitStatus. The status flags keep their values until
        /// Status presets them again.
        /// </summary>
        private void CancelStatus(CustomerVisitViewModel customerVisitViewModel)
        {
            ShowStatusPopup = false;
            ShowOdometerReadings = false;
            _visitStatus = null;
        }

        /// <summary>
        /// Opens the service-hosted invoice in the system browser. It is a regular invoice unless a
        /// split one is chosen below.
        /// </summary>
        private async void Invoice(CustomerVisitViewModel customerVisitViewModel)
        {
            try
            {
                CanNavigate = false;
                bool split = false;
                var culture = CountryHelper.GetCulture(App.Branch.CountryCode);
                // Only admins and restaurant staff choose split or regular invoices, and parking
                // businesses never do. Everyone else gets a regular one.
                if (App.Admin || LocalSettings.User.Role == UserRoles.RestaurantStaff)
                {
                    if (App.BusinessEntityConfiguration.Category != BusinessCategories.Parking)
                    {
                        // ConfirmAsync returns true for the Split button, so dismissing the dialog
                        // or choosing Regular leaves split false.
                        if (await UserDialogs.Instance.ConfirmAsync(AppMessages.SplitInvoice, AppResources.StringConfirm, AppResources.StringSplitInvoice, AppResources.StringRegularInvoice))
                        {
                            split = true;
                        }
                    }
                }
                // The bool is interpolated as "True" or "False" in the split query value.
                await Browser.OpenAsync($"{Utils.GetServiceUrl()}/home/invoice?culture={culture}&bid={customerVisitViewModel.BusinessId}&cid={customerVisitViewModel.CustomerId}&vid={customerVisitViewModel.Id}&split={split}");
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Voids the visit's payment on the server after the user confirms.
        /// </summary>
        private async void Void(CustomerVisitViewModel customerVisitViewModel)
        {
            try
            {
                CanNavigate = false;
                // Returning here still runs the finally block, so declining the confirmation
                // re-enables the commands.
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmVoid, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                    return;
                UserDialogs.Instance.ShowLoading();
                var result = await ServiceClient.PostAsync<BookPaymentRequest, string>(MethodOperations.Post, "Post", "{0}/Payment/Cancel", new BookPaymentRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    VisitId = customerVisitViewModel.Id
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                // Uses the same reply convention as SelectStatus, where an empty result means
                // success.
                if (string.IsNullOrWhiteSpace(result))
                {
                    // The voided visit is dropped from the cache before Refresh, although Refresh
                    // reloads when no search text is set.
                    _allVisits.RemoveAll(c => c.Id == customerVisitViewModel.Id);
                    Refresh();
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(result, AppResources.StringError, AppResources.StringOK);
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

        private void Refund(CustomerVisitViewModel customerVisitViewModel)
        {
            // The refund popup opens only while something is left to refund. A fully refunded
            // visit gives no feedback here.
            if (customerVisitViewModel.PaidAmount - customerVisitViewModel.RefundAmount > 0)
            {
                // The title pairs the refund label with the invoice number. RefundReason is
                // blanked so a reason typed for an earlier refund is not reused.
                RefundTitle = AppResources.StringRefund + " - " + customerVisitViewModel.InvoiceNumber;
                RefundReason = string.Empty;
                _refundVisit = customerVisitViewModel;
                // Rows from an earlier refund are removed before this visit's items are added in
                // Sequence order, each selected by default.
                ServiceItems.Clear();
                foreach (var s in _refundVisit.ServiceItems.OrderBy(c => c.Sequence))
                {
                    // Example: price 100, earlier refunds 20, discount 10 and tax 9 give a
                    // refundable 79, or 70 when the visit is tax free.
                    var serviceItemSelectionViewModel = new ServiceItemSelectionViewModel(s)
                    {
                        RefundDiscountTotal = s.DiscountTotal,
                        RefundTotal = (s.TotalPrice - s.RefundTotal - s.DiscountTotal) + (_refundVisit.TaxFree ? 0 : s.TaxAmount),
                        Selected = true
                    };
                    ServiceItems.Add(serviceItemSelectionViewModel);
                }
                // A tip is added as a synthetic line flagged IsTip so it can be toggled like an
                // item, but ProcessRefund sends it as the separate Tip amount and leaves it out of
                // ServiceItems.
                if (_refundVisit.Tip > 0)
                {
                    var serviceItem = new ServiceItemSelectionViewModel(new ServiceItem()
                    {
                        Description = "Tip",
                        Quantity = 1,
                        RefundTotal = _refundVisit.Tip
                    })
                    {
                        IsTip = true,
                        Selected = true
                    };
                    ServiceItems.Add(serviceItem);
                }
                // The opening refund total is capped at PaidAmount. For example, items 60 + 50
                // plus tip 10 on a visit with 100 paid gives 100, not 120.
                RefundAmount = Math.Min(ServiceItems.Where(c => c.Selected).Select(c => c.RefundTotal).Sum(), _refundVisit.PaidAmount);
                StringRefund = $"{AppResources.StringRefund} {RefundAmount:C2}";
                ConfirmRefund = true;
            }
        }

        /// <summary>
        /// Only closes the popup and unbinds the visit. ServiceItems and RefundAmount stay until
        /// Refund resets them on the next open.
        /// </summary>
        private void CancelRefund()
        {
            _refundVisit = null;
            ConfirmRefund = false;
        }

        /// <summary>
        /// Validates the reason and the amount, asks for confirmation, then posts the refund for
        /// _refundVisit.
        /// </summary>
        private async void ProcessRefund()
        {
            try
            {
                CanNavigate = false;
                if (string.IsNullOrWhiteSpace(RefundReason))
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.RefundReasonRequired, AppResources.StringError, AppResources.StringOK);
                    return;
                }
                // Deselecting every row makes RefundAmount 0, which stops here.
                if (RefundAmount <= 0)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.RefundAmountInvalid, AppResources.StringError, AppResources.StringOK);
                    return;
                }
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmRefund, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                    return;
                UserDialogs.Instance.ShowLoading();
                // Example for Amount: paid 100, with 30 refunded earlier and a selected total of
                // 90, sends 70. Tip is the RefundTotal of the selected tip row, or 0 when that row
                // is deselected or absent. PointsEarnRatio is 0 when no customer was passed in.
                var result = await ServiceClient.PostAsync<PaymentRefundRequest, PaymentRefundResponse>(MethodOperations.Post, "Post", "{0}/Payment/RefundPayment", new PaymentRefundRequest
                {
                    Amount = Math.Min(RefundAmount, _refundVisit.PaidAmount - _refundVisit.RefundAmount),
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    PointsEarnRatio = _pass?.PointsEarnRatio ?? 0,
                    CompanyName = App.BusinessEntityConfiguration.CompanyName,
                    Country = App.Branch.Country,
                    Reason = RefundReason,
                    ServiceItems = ServiceItems.Where(c => c.Selected && !c.IsTip).ToList<ServiceItem>() ?? new List<ServiceItem>(),
                    Tip = ServiceItems.FirstOrDefault(c => c.Selected && c.IsTip)?.RefundTotal ?? 0,
                    VisitId = _refundVisit.Id
                }, LocalSettings.DeviceInfo.Token);
                // A null response leaves the popup open and the list unchanged. The server's
                // updated visit replaces the cached one before Refresh rebuilds the list from the
                // cache.
                if (result != null)
                {
                    _allVisits?.RemoveAll(c => c.Id == _refundVisit.Id);
                    _allVisits.Add(result.Visit);
                    Refresh();
                    // Setting ConfirmRefund false closes the popup. _refundVisit stays set until
                    // the next Refund or CancelRefund.
                    ConfirmRefund = false;
                }
                UserDialogs.Instance.HideLoading();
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
        /// Reloads the data and rebuilds the list. A non-empty SearchText hands the work to Search,
        /// which fetches on its own. Otherwise the cache is reloaded before the list is rebuilt.
        /// </summary>
        private async void Refresh()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                await GetCustomerVisits(true);
                // For automobile businesses, any active job-card filter goes through FilterVisits.
                // Every other case uses DisplayAll, which still honours the payment flags and
                // Unpaid.
                if (IsAutoMobile && (BasedOnJobcardStatus || JobCardsOnly || CheckoutsOnly || DeliveryDue || _myJobcards))
                {
                    FilterVisits();
                }
                else
                {
                    DisplayAll();
                }
            }
            else
            {
                Search();
            }
            // Runs before the async reloads above have rebuilt the list, so profit visibility is
            // set on the current items.
            foreach (var visit in Visits)
            {
                visit.ShowProfit = IsProfitVisible;
            }
        }

        private async Task GetCustomerVisits(bool reload)
        {
            // Raised on entry. The finally below lowers it after a fetch attempt.
            IsRefreshing = true;
            // The cache is reused unless a reload is forced or it is empty, so callers that pass
            // false avoid a second fetch on entry.
            if (reload || _allVisits == null || !_allVisits.Any())
            {
                try
                {
                    // "My jobcards" takes priority over any date range. Without dates, the query
                    // switches between one customer's visits and the whole business, depending on
                    // whether a customer was passed in.
                    if (_myJobcards)
                    {
                        _allVisits?.Clear();
                        // The keys are the business, the branch and the signed-in user's id.
                        var temp = await StorageClient.GetListAsync<CustomerVisit>("JobcardsByTechnician", new List<string>() { App.BusinessEntityConfiguration.Id, App.Branch.BranchId, LocalSettings.User.Id });
                        _allVisits = temp.ToList();
                    }
                    else if (string.IsNullOrWhiteSpace(_startDate) || string.IsNullOrWhiteSpace(_endDate))
                    {
                        _allVisits?.Clear();
                        // The third key is the customer id, or an empty string for the
                        // business-wide query.
                        var temp = await StorageClient.GetListAsync<CustomerVisit>((_pass != null ? "AllVisitsForCustomer" : "AllVisitsForBusiness"), new List<string>() { App.BusinessEntityConfiguration.Id, App.Branch.BranchId, _pass?.CustomerId ?? string.Empty });
                        _allVisits = temp.ToList();
                    }
                    else
                    {
                        _allVisits?.Clear();
                        // The period query receives the date strings as stored in the fields, so
                        // their format comes from Initialize's parameters or from DateSelected.
                        var temp = await StorageClient.GetListAsync<CustomerVisit>("AllVisitsForPeriod", new List<string>() { App.BusinessEntityConfiguration.Id, App.Branch.BranchId, _startDate, _endDate });
                        _allVisits = temp.ToList();
                    }
                }
                catch (Exception ex)
                {
                    // On failure _allVisits keeps whatever it held before. That may already be
                    // cleared, so an empty list is shown and no data from an old range appears.
                    IsRefreshing = false;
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
                    IsRefreshing = false;
                }
            }
        }

        /// <summary>
        /// Shows the technician query's result as it came: no sort, no Unpaid rule and no
        /// checked-out rule.
        /// </summary>
        private void PopulateMyJobcards()
        {
            Visits.Clear();
            foreach (var c in _allVisits)
            {
                Visits.Add(new CustomerVisitViewModel(c));
            }
        }

        /// <summary>
        /// Applies the job-card, delivery and payment filters to the cache. It runs from Refresh,
        /// PopulateVisitsBasedOnFilters, Search, CommandFilterChanged and the payment flag setters.
        /// Being async void, its callers do not wait for it.
        /// </summary>
        private async void FilterVisits()
        {
            // If the cache is still empty after the reload, the early return below clears the list.
            if (!_allVisits.Any())
                await GetCustomerVisits(true);

            // Clearing the search text makes a later Refresh go through the filters instead of
            // Search.
            SearchText = string.Empty;

            // allVisits starts empty, so a branch that matches nothing, or no filter set at all,
            // yields an empty subset.
            var allVisits = new List<CustomerVisit>();

            // With All set, the job-card filters are skipped and DisplayAll shows the whole cache.
            if (!All)
            {
                if (!_allVisits.Any())
                {
                    Visits.Clear();
                    IsRefreshing = false;
                    return;
                }
                if (BasedOnJobcardStatus)
                {
                    // A status with no case leaves allVisits empty, so nothing is listed.
                    switch (_status)
                    {
                        case VisitStatuses.Open:
                            allVisits = _allVisits.Where(v => v.VisitType == VisitType.Jobcard && v.Status == VisitStatuses.Open.ToString()).ToList();
                            break;
                        case VisitStatuses.Assigned:
                            allVisits = _allVisits.Where(v => v.VisitType == VisitType.Jobcard && v.Status == VisitStatuses.Assigned.ToString()).ToList();
                            break;
                        case VisitStatuses.WorkInProgress:
                            allVisits = _allVisits.Where(v => v.VisitType == VisitType.Jobcard && v.Status == VisitStatuses.WorkInProgress.ToString()).ToList();
                            break;
                        case VisitStatuses.Completed:
                            allVisits = _allVisits.Where(v => v.VisitType == VisitType.Jobcard && v.Status == VisitStatuses.Completed.ToString()).ToList();
                            break;
                        case VisitStatuses.Cancelled:
                            allVisits = _allVisits.Where(v => v.VisitType == VisitType.Jobcard && v.Status == VisitStatuses.Cancelled.ToString()).ToList();
                            break;
                    }
                }
                else
                {
                    // These checks are not exclusive. When several are set, the last one that
                    // matches wins: delivery due over checkouts over job cards.
                    if (JobCardsOnly)
                    {
                        // Example: with JobCardsOnly and DeliveryDue both set, only delivery-due
                        // visits are kept. That filter does not check VisitType, so checkouts past
                        // their promised time can appear.
                        allVisits = _allVisits.Where(v => v.VisitType == VisitType.Jobcard).ToList();
                    }
                    if (CheckoutsOnly)
                    {
                        allVisits = _allVisits.Where(v => v.VisitType == VisitType.Checkout).ToList();
                    }
                    if (DeliveryDue)
                    {
                        // Delivery due means open or in-progress work past its promised time,
                        // compared in UTC.
                        allVisits = _allVisits.Where(v => (v.Status == VisitStatuses.Open.ToString() || v.Status == VisitStatuses.WorkInProgress.ToString()) && DateTime.UtcNow > v.VehicleServiceDetails.PromisedDateTime).ToList();
                    }
                }
                // With a payment flag set, the subset goes to PopulateCashCardOrUpiPayments, which
                // skips the Unpaid and checked-out rules applied in the other branch.
                if (UpiOnly || CashOnly || CardOnly || NetBankingOnly)
                {
                    PopulateCashCardOrUpiPayments(allVisits);
                }
                else
                {
                    Visits.Clear();
                    foreach (var c in allVisits.Where(c =>
                    {
                        // This is the shared visibility rule. Unpaid keeps only partly paid
                        // visits, and only checked-out or cancelled reservations are listed.
                        // Newest appear first, by job-card number for automobile businesses and by
                        // invoice number otherwise.
                        if (!Unpaid || c.PaidAmount < c.PaymentAmount)
                        {
                            if (c.CheckOut != default || c.ReservationCanceledDT != default)
                                if (!UpiOnly || c.UpiPayment > 0)
                                    if (!CashOnly || c.CashPayment > 0)
                                        if (!CardOnly || c.CardPayment > 0)
                                            return !NetBankingOnly || c.NetBankingPayment > 0;
                        }
                        return false;
                    }).OrderByDescending(e => IsAutoMobile ? e.JobcardNumber : e.InvoiceNumber))
                    {
                        Visits.Add(new CustomerVisitViewModel(c));
                    }
                }
            }
            else
            {
                DisplayAll();
            }
        }

        /// <summary>
        /// Shows the whole cache without the job-card filters.
        /// </summary>
        private void DisplayAll()
        {
            // With an empty cache the list is cleared and nothing more is shown.
            if (!_allVisits.Any())
            {
                Visits.Clear();
                IsRefreshing = false;
                return;
            }
            if (CashOnly || UpiOnly || CardOnly || NetBankingOnly)
            {
                PopulateCashCardOrUpiPayments(_allVisits);
            }
            else
            {
                Visits.Clear();
                foreach (var c in _allVisits.Where(c =>
                {
                    // Example: in a business that is not automobile, a checked-out visit with
                    // PaidAmount 50 of PaymentAmount 80 is listed when Unpaid is set, and one paid
                    // 80 of 80 is not. A visit with neither CheckOut nor ReservationCanceledDT set
                    // is not listed at all. Rows are sorted by InvoiceNumber, highest first.
                    if (!Unpaid || c.PaidAmount < c.PaymentAmount)
                    {
                        if (c.CheckOut != default || c.ReservationCanceledDT != default)
                            if (!UpiOnly || c.UpiPayment > 0)
                                if (!CashOnly || c.CashPayment > 0)
                                    if (!CardOnly || c.CardPayment > 0)
                                        return !NetBankingOnly || c.NetBankingPayment > 0;
                    }
                    return false;
                }).OrderByDescending(e => IsAutoMobile ? e.JobcardNumber : e.InvoiceNumber))
                {
                    Visits.Add(new CustomerVisitViewModel(c));
                }
            }
        }

        /// <summary>
        /// Text search over visits, either on the server or against the cached period, as
        /// SearchWithoutDateRange selects. An empty SearchText falls back to FilterVisits.
        /// </summary>
        private async void Search()
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                FilterVisits();
            }
            else
            {
                // The list is emptied before any await, so it stays blank while results load.
                Visits.Clear();
                // Searching without a date range asks the server to match the text, then applies
                // only the shared visibility rule on the device. The results replace the cached
                // period data.
                if (SearchWithoutDateRange)
                {
                    IsRefreshing = true;
                    try
                    {
                        var temp = await ServiceClient.PostAsync<CustomerVisitSearchRequest, List<CustomerVisit>>(MethodOperations.Post, "Post", "{0}/Customer/SearchVisit", new CustomerVisitSearchRequest
                        {
                            BusinessId = App.BusinessEntityConfiguration.Id,
                            SearchText = SearchText
                        }, LocalSettings.DeviceInfo.Token);
                        // A null response keeps the previous cache, so old visits may be listed
                        // under the new search.
                        if (temp != null)
                            _allVisits = temp;
                        if (_allVisits == null)
                            return;
                        foreach (var c in _allVisits.Where(c =>
                        {
                            if (!Unpaid || c.PaidAmount < c.PaymentAmount)
                            {
                                if (c.CheckOut != default || c.ReservationCanceledDT != default)
                                    if (!UpiOnly || c.UpiPayment > 0)
                                        if (!CashOnly || c.CashPayment > 0)
                                            if (!CardOnly || c.CardPayment > 0)
                                                return !NetBankingOnly || c.NetBankingPayment > 0;
                            }
                            return false;
                        }).OrderByDescending(e => IsAutoMobile ? e.JobcardNumber : e.InvoiceNumber))
                        {
                            Visits.Add(new CustomerVisitViewModel(c));
                        }
                    }
                    catch (Exception ex)
                    {
                        IsRefreshing = false;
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
                        IsRefreshing = false;
                    }
                }
                else
                {
                    // The local branch reloads the current period and matches the text on the
                    // device.
                    await GetCustomerVisits(true);
                    if (_allVisits == null)
                        return;
                    // Raised again after the reload has lowered it, and kept up during the
                    // matching pass below.
                    IsRefreshing = true;
                    foreach (var c in _allVisits.Where(c =>
                    {
                        if (!Unpaid || c.PaidAmount < c.PaymentAmount)
                        {
                            // When visit ids were passed in, the search is limited to those ids. A
                            // null or empty list means no limit.
                            if (_visitIds == null || !_visitIds.Any() || _visitIds.Any(d => d == c.Id))
                            {
                                // Example: a fragment of a vehicle number matches only in
                                // automobile businesses, while the same text in ServiceDesc or an
                                // invoice number matches in any category.
                                if (c.CheckOut != default || c.ReservationCanceledDT != default)
                                {
                                    if (!string.IsNullOrWhiteSpace(SearchText))
                                    {
                                        // Text matches any of these fields without regard to case.
                                        // For automobile businesses it also matches vehicle and
                                        // technician fields and the check-out, reservation and
                                        // check-in dates as "MMM dd, yyyy".
                                        if (c.ServiceDesc?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.ReceiptCustomerName?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.ReceiptEmailId?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.ReceiptMobileNumber?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.CustomerName?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.CustomerKey?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.CustomerMobileNumber?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.CustomerId?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.InvoiceNumber?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.JobcardNumber?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.InvoiceLabelDescription?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.CheckOutUsername?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.CheckOutUser?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || c.CheckOutTerminalId?.ToString().Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                            || (App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile
                                                    && (c.VehicleDetails?.Number?.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                                        || c.VehicleServiceDetails?.TechnicianId?.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                                        || c.VehicleServiceDetails?.Technicians?.Any(t => t.Id.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase)) == true
                                                        || c.VehicleServiceDetails?.Technicians?.Any(t => t.Name.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase)) == true
                                                        || c.VehicleServiceDetails?.TechnicianName?.Contains(SearchText, StringComparison.InvariantCultureIgnoreCase) == true
                                                    )
                                                )
                                            || c.CheckOut.GetLocalDateString("MMM dd, yyyy").Contains(SearchText, StringComparison.InvariantCultureIgnoreCase)
                                            || c.ReservationDT.GetLocalDateString("MMM dd, yyyy").Contains(SearchText, StringComparison.InvariantCultureIgnoreCase)
                                            || c.CheckIn.GetLocalDateString("MMM dd, yyyy").Contains(SearchText, StringComparison.InvariantCultureIgnoreCase)
                                        )
                                            if (!UpiOnly || c.UpiPayment > 0)
                                                if (!CashOnly || c.CashPayment > 0)
                                                    if (!CardOnly || c.CardPayment > 0)
                                                        return !NetBankingOnly || c.NetBankingPayment > 0;
                                    }
                                }
                            }
                        }
                        // A visit that fails any of the nested tests above, including the id
                        // limit, ends up here.
                        return false;
                    }).OrderByDescending(e => IsAutoMobile ? e.JobcardNumber : e.InvoiceNumber))
                    {
                        Visits.Add(new CustomerVisitViewModel(c));
                    }
                    IsRefreshing = false;
                }
            }
        }

        /// <summary>
        /// Hides the pay-later popup. The QR view is kept for reuse on the next ViewPayLater.
        /// </summary>
        private void ClosePayLater() => ShowPayLater = false;

        private void ViewPayLater(CustomerVisitViewModel customerVisitViewModel)
        {
            // The pay-later link carries the whole payment request, as JSON that is compressed and
            // then URL-encoded, in the data query value.
            var url = Utils.GetServiceUrl() + "/home/paylater?data=" + GetQRCodePayload(customerVisitViewModel);
            // One image view is reused and only its value changes, so the bound popup keeps the
            // same element.
            if (PayLaterQRCode == null)
            {
                PayLaterQRCode = new ZXingBarcodeImageView
                {
                    BarcodeFormat = BarcodeFormat.QR_CODE,
                    BarcodeOptions = new QrCodeEncodingOptions { Height = 450, Width = 450 },
                    BarcodeValue = url,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand
                };
            }
            else
            {
                PayLaterQRCode.BarcodeValue = url;
            }
            // The size requests are set on every show, so they match the 450 by 450 encoding
            // options.
            PayLaterQRCode.WidthRequest = 450;
            PayLaterQRCode.HeightRequest = 450;
            ShowPayLater = true;
        }

        /// <summary>
        /// Serializes, then compresses, then URL-encodes, so the reading side has to undo these
        /// steps in reverse order to get the WalletPayRequest back.
        /// </summary>
        private string GetQRCodePayload(CustomerVisitViewModel customerVisitViewModel) => HttpUtility.UrlEncode(Utils.Compress(JsonConvert.SerializeObject(GetWalletPayRequest(customerVisitViewModel))));

        /// <summary>
        /// Builds the pay-later request from the visit itself. PaymentTotal comes from
        /// PaymentAmount, the currency is lower-cased, the checkout user and terminal are copied as
        /// UserId, Username and TerminalId, and the whole view model is sent as Visit.
        /// </summary>
        private WalletPayRequest GetWalletPayRequest(CustomerVisitViewModel customerVisitViewModel) => new WalletPayRequest
        {
            AcceptPayLater = true,
            BookingRef = customerVisitViewModel.BookingRef,
            BusinessId = customerVisitViewModel.BusinessId,
            BranchId = customerVisitViewModel.BranchId,
            Comments = customerVisitViewModel.Comments,
            Comps = customerVisitViewModel.Comps.ToList(),
            Country = App.Branch.Country,
            Currency = App.BusinessEntityConfiguration.Currency.ToLower(),
            CustomerId = customerVisitViewModel.CustomerId,
            FeeMethod = customerVisitViewModel.FeeMethod,
            IncludeFees = customerVisitViewModel.IncludeFees,
            MessagingId = App.Branch.MessagingId,
            Offers = customerVisitViewModel.Offers,
            PaymentTotal = customerVisitViewModel.PaymentAmount,
            PointsRedemption = GetPointsToRedeem(customerVisitViewModel),
            ServiceItems = customerVisitViewModel.ServiceItems,
            TaxFree = customerVisitViewModel.TaxFree,
            TerminalId = customerVisitViewModel.CheckOutTerminalId,
            Tip = customerVisitViewModel.Tip,
            UserId = customerVisitViewModel.CheckOutUser,
            Username = customerVisitViewModel.CheckOutUsername,
            Visit = customerVisitViewModel
        };

        private Discount GetPointsToRedeem(CustomerVisitViewModel customerVisitViewModel)
        {
            var pointsRedemption = new Discount();
            // Points redemption applies only to visits that are not business visits. It uses the
            // first offer marked for points, or an empty Discount when there is none.
            if (!customerVisitViewModel.IsBusiness)
            {
                // Copies only the discount fields of the first offer marked for points and forces
                // PointsRedemption true. Example: with offers whose points flags are false, true
                // and true, the second offer is used.
                pointsRedemption = customerVisitViewModel.Offers.Where(c => c.PointsRedemption).Select(d => new Discount
                {
                    CampaignId = d.CampaignId,
                    CampaignType = d.CampaignType,
                    Description = d.Description,
                    DescriptionDetail = d.DescriptionDetail,
                    DiscountTotal = d.DiscountTotal,
                    DiscountType = d.DiscountType,
                    DiscountValue = d.DiscountValue,
                    PointsRedemption = true
                }).FirstOrDefault() ?? new Discount();
            }
            return pointsRedemption;
        }

        /// <summary>
        /// Prepares the resend popup for one visit and fills the contact fields from that visit.
        /// </summary>
        private void Resend(CustomerVisitViewModel customerVisitViewModel)
        {
            CanNavigate = false;
            _selectedVisit = null;
            // Going through the setters clears _smsSent and _emailSent, so opening the popup for
            // any visit allows one send of each again.
            MobileNumber = string.Empty;
            EmailId = string.Empty;
            _selectedVisit = customerVisitViewModel;
            MobileNumber = customerVisitViewModel.CustomerMobileNumber;
            EmailId = customerVisitViewModel.CustomerEmailId;
            ShowReceiptOptions = true;
            CanNavigate = true;
        }

        private async void SMSReceipt()
        {
            try
            {
                CanNavigate = false;
                // Setting SendInvoice here also overrides the stored preference that was loaded
                // for this send.
                SendInvoice = true;
                // When Mask is set, the number is checked and sent from the passed customer, not
                // from the field. The field must still be non-empty, and one successful send
                // blocks repeats until the number is edited.
                if (await IsMobileNumberValid(Mask ? _pass?.MobileNumber : MobileNumber) && !string.IsNullOrWhiteSpace(MobileNumber) && !_smsSent)
                {
                    // MobileNumbers splits on commas, so a field holding two numbers separated by
                    // a comma becomes a two-entry list.
                    UserDialogs.Instance.ShowLoading();
                    // Indian branches get the invoice by SMS. All other branches get the receipt.
                    var result = await ServiceClient.PostAsync<SendSMSRequest, SendSMSResponse>(MethodOperations.Post, "Post", (App.Branch.Country == "IN" ? "{0}/Customer/SMSInvoice" : "{0}/Customer/SMSReceipt"), new SendSMSRequest
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        CompanyName = App.BusinessEntityConfiguration.CompanyName,
                        CountryCode = App.Branch.CountryCode,
                        CustomerId = _pass?.CustomerId ?? string.Empty,
                        MobileNumbers = !Mask ? MobileNumber.Split(',').ToList() : _pass?.MobileNumber.Split(',').ToList(),
                        ServiceUrl = Utils.GetServiceUrl(),
                        VisitId = _selectedVisit.Id,
						InvoiceNumber = _selectedVisit.InvoiceNumber,
						SendInvoice = SendInvoice
					}, LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    // A null response shows nothing and leaves _smsSent false, so the user can try
                    // again.
                    if (result != null)
                    {
                        _smsSent = true;
                        await UserDialogs.Instance.AlertAsync(AppMessages.SMSSent, AppResources.StringInfo, AppResources.StringOK);
                    }
                }
                // The popup closes after the attempt, whether or not anything was sent.
                ShowReceiptOptions = false;
                CanNavigate = true;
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
                ShowReceiptOptions = false;
                CanNavigate = true;
            }
        }

        private async void EmailReceipt()
        {
            try
            {
                CanNavigate = false;
                // One successful send blocks repeats until the address is edited. With Mask set,
                // the passed customer's addresses are used.
                if (!string.IsNullOrWhiteSpace(EmailId) && !_emailSent)
                {
                    UserDialogs.Instance.ShowLoading();
                    // The e-mail request carries the visit as a one-entry VisitIds list. Unlike
                    // the SMS request, it has no CustomerId, CountryCode or SendInvoice.
                    var result = await ServiceClient.PostAsync<SendEmailRequest, SendEmailResponse>(MethodOperations.Post, "Post", (App.Branch.Country == "IN" ? "{0}/Customer/EmailInvoice" : "{0}/Customer/EmailReceipt"), new SendEmailRequest
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        CompanyName = App.BusinessEntityConfiguration.CompanyName,
                        EmailIds = !Mask ? EmailId.Split(',').ToList() : _pass?.EmailId.Split(',').ToList(),
                        ServiceUrl = Utils.GetServiceUrl(),
                        VisitIds = new List<string>() { _selectedVisit.Id }
                    }, LocalSettings.DeviceInfo.Token);
                    UserDialogs.Instance.HideLoading();
                    // As with SMS, a null response shows nothing and leaves _emailSent false for
                    // another try.
                    if (result != null)
                    {
                        _emailSent = true;
                        await UserDialogs.Instance.AlertAsync(AppMessages.EmailSent, AppResources.StringInfo, AppResources.StringOK);
                    }
                }
                ShowReceiptOptions = false;
                CanNavigate = true;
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
                ShowReceiptOptions = false;
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Closes the resend popup and forgets the chosen visit.
        /// </summary>
        private void CloseReceipt()
        {
            CanNavigate = false;
            _selectedVisit = null;
            ShowReceiptOptions = false;
            CanNavigate = true;
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public bool Unpaid
        {
            get { return _unpaid; }
            // Toggling Unpaid reloads and refilters the list straight away.
            set { SetProperty(ref _unpaid, value, Refresh); }
        }

        public bool ConfirmRefund
        {
            get { return _confirmRefund; }
            set { SetProperty(ref _confirmRefund, value); }
        }

        public bool ShowPayLater
        {
            get { return _showPayLater; }
            set { SetProperty(ref _showPayLater, value); }
        }

        /// <summary>
        /// Setting it does not search by itself. Search and Refresh read it, and FilterVisits
        /// clears it.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        public string BusinessName
        {
            get { return _businessName; }
            set { SetProperty(ref _businessName, value); }
        }

        public decimal RefundAmount
        {
            get { return _refundAmount; }
            set { SetProperty(ref _refundAmount, value); }
        }

        public string RefundReason
        {
            get { return _refundReason; }
            set { SetProperty(ref _refundReason, value); }
        }

        public string RefundTitle
        {
            get { return _refundTitle; }
            set { SetProperty(ref _refundTitle, value); }
        }

        public string StringRefund
        {
            get { return _stringRefund; }
            set { SetProperty(ref _stringRefund, value); }
        }

        public ZXingBarcodeImageView PayLaterQRCode
        {
            get { return _payLaterQRCode; }
            set { SetProperty(ref _payLaterQRCode, value); }
        }

        /// <summary>
        /// The filtering methods clear and refill this same collection instead of assigning a new
        /// one, so the page keeps one bound instance.
        /// </summary>
        public ObservableCollection<CustomerVisitViewModel> Visits
        {
            get { return _visits; }
            set { SetProperty(ref _visits, value); }
        }

        /// <summary>
        /// Like Visits, it is refilled in place, here by Refund.
        /// </summary>
        public ObservableCollection<ServiceItemSelectionViewModel> ServiceItems
        {
            get { return _serviceItems; }
            set { SetProperty(ref _serviceItems, value); }
        }

        public bool ShowStatusPopup
        {
            get { return _showStatusPopup; }
            set { SetProperty(ref _showStatusPopup, value); }
        }

        public bool ShowStatusButton
        {
            get { return _showStatusButton; }
            set { SetProperty(ref _showStatusButton, value); }
        }

        public VisitStatuses SelectedStatus
        {
            get { return _selectedStatus; }
            set { SetProperty(ref _selectedStatus, value); }
        }

        /// <summary>
        /// Open, Assigned, WorkInProgress and Completed act as one status choice in the popup.
        /// Status presets them, and SelectStatus maps them to the status string it posts.
        /// </summary>
        public bool Open
        {
            get { return _open; }
            set { SetProperty(ref _open, value); }
        }

        public bool WorkInProgress
        {
            get { return _workInProgress; }
            set { SetProperty(ref _workInProgress, value); }
        }

        /// <summary>
        /// Changing Completed alone does not update the odometer field. CommandStatusChanged runs
        /// StatusChanged for that.
        /// </summary>
        public bool Completed
        {
            get { return _completed; }
            set { SetProperty(ref _completed, value); }
        }

        /// <summary>
        /// Plain setter: changing it does not refilter until Refresh or FilterVisits runs.
        /// </summary>
        public bool BasedOnJobcardStatus
        {
            get { return _basedOnJobcardStatus; }
            set { SetProperty(ref _basedOnJobcardStatus, value); }
        }

        public bool IsAutoMobile
        {
            get { return _isAutoMobile; }
            set { SetProperty(ref _isAutoMobile, value); }
        }

        public bool JobCardsOnly
        {
            get { return _jobCardsOnly; }
            set { SetProperty(ref _jobCardsOnly, value); }
        }

        public bool CheckoutsOnly
        {
            get { return _checkoutsOnly; }
            set { SetProperty(ref _checkoutsOnly, value); }
        }

        /// <summary>
        /// Plain setter read by FilterVisits. Initialize and ClearFilter are the places that set
        /// it.
        /// </summary>
        public bool All
        {
            get { return _all; }
            set { SetProperty(ref _all, value); }
        }

        public bool FilterVisibility
        {
            get { return _filterVisibility; }
            set { SetProperty(ref _filterVisibility, value); }
        }

        public bool ClearFilterVisibility
        {
            get { return _clearFilterVisibility; }
            set { SetProperty(ref _clearFilterVisibility, value); }
        }

        public bool ShowOdometerReadings
        {
            get { return _showOdometer; }
            set { SetProperty(ref _showOdometer, value); }
        }

        /// <summary>
        /// Text field. SelectStatus parses it and sends the number only when completing.
        /// </summary>
        public string OdometerOut
        {
            get { return _odometerOut; }
            set { SetProperty(ref _odometerOut, value); }
        }

        /// <summary>
        /// Shows the check-in reading, which Status fills from the vehicle details.
        /// </summary>
        public string OdometerIn
        {
            get { return _odometerIn; }
            set { SetProperty(ref _odometerIn, value); }
        }

        public bool DeliveryDue
        {
            get { return _deliveryDue; }
            set { SetProperty(ref _deliveryDue, value); }
        }

        public bool SendNotification
        {
            get { return _sendNotification; }
            set { SetProperty(ref _sendNotification, value); }
        }

        public string SendNotificationDescription
        {
            get { return _sendNotificationDescription; }
            set { SetProperty(ref _sendNotificationDescription, value); }
        }

        public bool Assigned
        {
            get { return _assigned; }
            set { SetProperty(ref _assigned, value); }
        }

        public bool JobcardStatusIndication
        {
            get { return _jobcardStatusIndication; }
            set { SetProperty(ref _jobcardStatusIndication, value); }
        }

        /// <summary>
        /// Plain setter. DateSelected reads it when CommandDateSelected runs.
        /// </summary>
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }

        public bool ShowDateSelector
        {
            get { return _showDateSelector; }
            set { SetProperty(ref _showDateSelector, value); }
        }

        public string SelectedDateRange
        {
            get { return _selectedDateRange; }
            set { SetProperty(ref _selectedDateRange, value); }
        }

        public DateTime MaxDate
        {
            get { return _maxDate; }
            set { SetProperty(ref _maxDate, value); }
        }

        /// <summary>
        /// Chooses between the server search and the local search over the cached period.
        /// </summary>
        public bool SearchWithoutDateRange
        {
            get { return _searchWithoutDateRange; }
            set { SetProperty(ref _searchWithoutDateRange, value); }
        }

        public bool IsProfitVisible
        {
            get { return _isProfitVisible; }
            // Toggling profit reloads the list so each row picks up the new visibility.
            set { SetProperty(ref _isProfitVisible, value, Refresh); }
        }

        /// <summary>
        /// Fixed in Initialize from the role. IsProfitVisible is the separate flag that Refresh
        /// copies onto rows and VisitDetails passes to the detail pages.
        /// </summary>
        public bool ShowProfit
        {
            get { return _showProfit; }
            set { SetProperty(ref _showProfit, value); }
        }

        public bool UpiOnly
        {
            get { return _upi; }
            // Each payment flag refilters as soon as it is set, including during Initialize,
            // before the visits are loaded.
            set { SetProperty(ref _upi, value, FilterVisits); }
        }

        public bool CashOnly
        {
            get { return _cash; }
            set { SetProperty(ref _cash, value, FilterVisits); }
        }

        public bool CardOnly
        {
            get { return _card; }
            set { SetProperty(ref _card, value, FilterVisits); }
        }

        public bool NetBankingOnly
        {
            get { return _netBankingOnly; }
            set { SetProperty(ref _netBankingOnly, value, FilterVisits); }
        }

        public bool SendInvoice
        {
            get { return _sendInvoice; }
            set { SetProperty(ref _sendInvoice, value); }
        }

        public string MobileNumber
        {
            get { return _mobileNumber; }
            set
            {
                SetProperty(ref _mobileNumber, value);
                // Editing the number allows another SMS send.
                _smsSent = false;
            }
        }

        /// <summary>
        /// Unlike MobileNumber and EmailId, changing Mask leaves the sent flags alone.
        /// </summary>
        public bool Mask
        {
            get { return _masking; }
            set
            {
                SetProperty(ref _masking, value);
            }
        }

        public string EmailId
        {
            get { return _emailId; }
            set
            {
                SetProperty(ref _emailId, value);
                // Editing the address allows another e-mail send.
                _emailSent = false;
            }
        }

        public bool ShowReceiptOptions
        {
            get { return _showReceiptOptions; }
            set { SetProperty(ref _showReceiptOptions, value); }
        }

        /// <summary>
        /// Set once in Initialize from the branch.
        /// </summary>
        public bool ShowOtherPayments
        {
            get { return _showOtherPayments; }
            set { SetProperty(ref _showOtherPayments, value); }
        }
    }
}
