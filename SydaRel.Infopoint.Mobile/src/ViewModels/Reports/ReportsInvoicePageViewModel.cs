/*
 * Drives a page that lists invoices (customer visits) for a chosen date range and lets the user
 * filter, search, select, open, print or email them. Picking a range in DateSelected loads visits
 * from storage into _visitList. FilterInvoiceBasedOnInvoiceLabel then narrows them by invoice
 * label, and FilterInvoice narrows them by the tax flags into _filteredVisits. Search applies
 * SearchText and refills Visits, newest checkout first. Changes to SearchText or SelectedLabel
 * rerun parts of this chain through SetProperty callbacks. The commands built in the constructor
 * share CanNavigate as a busy gate, and print and email act only on rows in Visits marked
 * Selected.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class ReportsInvoicePageViewModel : ViewModelBase
    {
        #region Fields Declaration

        private bool _showDateSelector;
        private bool _selectAll;
        /// <summary>
        /// Tax filter flags read by FilterInvoice; Initialize turns on All, and their setters do
        /// not refilter, so CommandFilterInvoice must run to apply a change.
        /// </summary>
        private bool _gstInvoices;
        private bool _all;
        private bool _nonGSTInvoices;
        private bool _filterByInvoiceLabelEnabled;
        private bool _canFilterByInvoiceLabel;
        private bool _showInvoiceOptions;
        /// <summary>
        /// Text shown for the range; it is built separately from _start and _end, so the two can
        /// differ in format.
        /// </summary>
        private string _selectedDateRange;
        private string _searchText;
        private string _emailId;
        private string _selectedLabel;
        private ObservableCollection<string> _invoiceLabels = new ObservableCollection<string>();
        /// <summary>
        /// A default DateTime in _start or _end means "not yet picked"; DateSelected relies on this
        /// to tell the first tap of a range from the second.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        private DateTime _selectedDate;
        private DateTime _maxDate;
        private ObservableCollection<CustomerVisitViewModel> _visits = new ObservableCollection<CustomerVisitViewModel>();
        /// <summary>
        /// Unfiltered result of the last fetch; it stays null until a range is picked, which makes
        /// FilterByCategory a no-op.
        /// </summary>
        private List<CustomerVisit> _visitList;
        /// <summary>
        /// Result after the label and tax filters but before the text search, so typing can
        /// re-search without refetching.
        /// </summary>
        private List<CustomerVisit> _filteredVisits;
        private readonly IPrintService _printService;

        #endregion Fields Declaration

        #region Commands

        /// <summary>
        /// Set by the view so the calendar can be reset; it is invoked null-safely, so the page
        /// works without it.
        /// </summary>
        public Action ClearDateRange { get; set; }

        public DelegateCommand CommandEmail { get; private set; }

        public DelegateCommand CommandPrint { get; private set; }
        
        public DelegateCommand CommandDateSelected { get; private set; }

        public DelegateCommand CommandCloseDateSelector { get; private set; }

        public DelegateCommand CommandDisplayDateSelector { get; private set; }

        public DelegateCommand<CustomerVisitViewModel> CommandView { get; private set; }

        public DelegateCommand CommandFilterInvoice { get; private set; }

        public DelegateCommand CommandFilterByInvoiceLabel { get; private set; }

        #endregion Commands

        #region Constructor Block

        public ReportsInvoicePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IPrintService printService) : base(navigationService, serviceClient, storageClient)
        {
            _printService = printService;
            // Each command is disabled while CanNavigate is false, which the async handlers set
            // during work so that repeated taps are blocked.
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandView = new DelegateCommand<CustomerVisitViewModel>(Invoice).ObservesCanExecute(() => CanNavigate);
            CommandEmail = new DelegateCommand(SendEmail).ObservesCanExecute(() => CanNavigate);
            CommandPrint = new DelegateCommand(Print).ObservesCanExecute(() => CanNavigate);
            CommandFilterInvoice = new DelegateCommand(FilterByCategory).ObservesCanExecute(() => CanNavigate);
        }

        #endregion Constructor Block

        #region Navigation

        public override void Initialize(INavigationParameters parameters)
        {
            // The default range runs from 1 January of the local year until now, but nothing is
            // fetched here; the list stays empty until the user picks a range.
            _start = new DateTime(DateTime.UtcNow.ToLocalTime().Year, 1, 1);
            _end = DateTime.UtcNow;
            All = true;
            SelectedDateRange = $"01/01/{DateTime.Now.Year} - {DateTime.Now.GetDateString()}";
            MaxDate = Utils.GetStartDate();
            EmailId = LocalSettings.User.EmailId;

            if (App.Branch.InvoiceLabels != null && App.Branch.InvoiceLabels.Any())
            {
                foreach (var invoiceLabel in App.Branch.InvoiceLabels)
                {
                    InvoiceLabels.Add(invoiceLabel.Description);
                }
            }

            // Label filtering is offered only for India or UAE branches that have at least one
            // label.
            CanFilterByInvoiceLabel = (App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE()) && InvoiceLabels.Any();

            // The invoice option controls are shown only for India; elsewhere they keep their
            // default false.
            if (App.Branch.IsBusinessCountryIndia())
            {
                ShowInvoiceOptions = true;
            }

            base.Initialize(parameters);
        }

        #endregion Navigation

        #region Private Methods

        /// <summary>
        /// Opens one invoice in the system browser. The split choice is asked only outside the
        /// Store category and only for admins or employees, and split stays false otherwise.
        /// Culture comes from the branch country code, and business, customer and visit ids go in
        /// the query string.
        /// </summary>
        private async void Invoice(CustomerVisitViewModel customerVisitViewModel)
        {
            try
            {
                CanNavigate = false;
                var split = false;
                var culture = CountryHelper.GetCulture(App.Branch.CountryCode);
                if (App.BusinessEntityConfiguration.Category != BusinessCategories.Store)
                {
                    if (App.Admin || LocalSettings.User.Role == UserRoles.Employee)
                    {
                        var response = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppMessages.SplitInvoice, AppResources.StringConfirm, AppResources.StringSplitInvoice, AppResources.StringRegularInvoice);
                        if (response)
                        {
                            split = true;
                        }
                    }
                }
                await Browser.OpenAsync($"{Utils.GetServiceUrl()}/home/invoice?culture={culture}&bid={customerVisitViewModel.BusinessId}&cid={customerVisitViewModel.CustomerId}&vid={customerVisitViewModel.Id}&split={split}");
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                await UserDialogs.Instance.AlertAsync(e.Message);
            }
            finally
            {
                // Runs on success, on failure and after the dialog, so the page never stays
                // locked.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Clearing both ends makes the next DateSelected tap count as the start of a new range.
        /// </summary>
        private void DisplayDateSelector()
        {
            _start = new DateTime();
            _end = new DateTime();
            ClearDateRange?.Invoke();
            ShowDateSelector = true;
        }

        /// <summary>
        /// Clears the partial range so that reopening the selector starts fresh.
        /// </summary>
        private void CloseDateSelector()
        {
            _start = new DateTime();
            _end = new DateTime();
            ShowDateSelector = false;
        }

        /// <summary>
        /// Builds a range from two taps. The first tap sets _start. A later or equal date sets _end
        /// to 23:59 of that day. An earlier date swaps roles: with a first tap on 10 March and a
        /// second on 5 March, _end becomes 10 March 23:59 and _start becomes 5 March 00:00. The
        /// fetch runs only once both ends are set.
        /// </summary>
        private async void DateSelected()
        {
            CanNavigate = false;
            try
            {
                // Clearing SelectAll untoggles rows through ToggleSelectAll, but only if it was
                // true, since the SetProperty callback fires only on change.
                SelectAll = false;
                if (_start == new DateTime() || SelectedDate.Date < _start)
                {
                    if (_start != new DateTime())
                    {
                        _end = _start.Date.AddDays(1).AddMinutes(-1);
                    }
                    _start = SelectedDate.Date;
                }
                else
                {
                    _end = SelectedDate.Date.AddDays(1).AddMinutes(-1);
                }

                if (_start != new DateTime() && _end != new DateTime())
                {
                    ShowDateSelector = false;
                    SelectedDateRange = _start.GetDateString() + " - " + _end.GetDateString();
                    UserDialogs.Instance.ShowLoading();

                    // Named query arguments: entity id, branch id, then both bounds as
                    // second-precision timestamps.
                    var list = await StorageClient.GetListAsync<CustomerVisit>("AllInvoicesForPeriod", new List<string> {
                        App.BusinessEntityConfiguration.Id,
                        App.Branch.BranchId,
                        _start.GetDateString("yyyy-MM-ddTHH:mm:ss"),
                        _end.GetDateString("yyyy-MM-ddTHH:mm:ss") });

                    // A null result becomes an empty list, so the filters downstream get a list
                    // and the old rows are replaced rather than left shown.
                    _visitList = list?.ToList() ?? new List<CustomerVisit>();
                    FilterInvoiceBasedOnInvoiceLabel();
                }
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                // Connectivity decides the message: with internet the error is reported to Crashes
                // and shown; without it only an offline alert appears.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Turning the label filter off clears SelectedLabel, whose setter reruns the filters so
        /// all labels show again.
        /// </summary>
        private void ToggleFilterByInvoiceLabel()
        {
            if (!FilterByInvoiceLabelEnabled)
            {
                SelectedLabel = string.Empty;
            }
        }

        /// <summary>
        /// A blank label means no label filter. Otherwise the label must equal
        /// InvoiceLabelDescription exactly. A null _visitList passes through as null, and Search
        /// ignores it.
        /// </summary>
        private void FilterInvoiceBasedOnInvoiceLabel()
        {
            if (string.IsNullOrWhiteSpace(SelectedLabel))
            {
                FilterInvoice(_visitList);
            }
            else
            {
                var filteredVisits = _visitList?.Where(x => x.InvoiceLabelDescription == SelectedLabel).ToList();
                FilterInvoice(filteredVisits);
            }
        }

        /// <summary>
        /// Each flag is checked on its own: All keeps every visit, GSTInvoices keeps Tax &gt; 0 and
        /// NonGSTInvoices keeps Tax == 0. If several are true, the last match sets _filteredVisits;
        /// if none is true, nothing is refreshed.
        /// </summary>
        private void FilterInvoice(List<CustomerVisit> visits)
        {
            if (All)
            {
                _filteredVisits = visits;
                Search();
            }

            if (GSTInvoices)
            {
                _filteredVisits = visits?.Where(v => v.Tax > decimal.Zero).ToList();
                Search();
            }

            if (NonGSTInvoices)
            {
                _filteredVisits = visits?.Where(v => v.Tax == decimal.Zero).ToList();
                Search();
            }
        }

        /// <summary>
        /// Reapplies the label and tax filters to the loaded list; before any fetch it does
        /// nothing.
        /// </summary>
        private void FilterByCategory()
        {
            CanNavigate = false;
            if (_visitList == null)
            {
                CanNavigate = true;
                return;
            }
            FilterInvoiceBasedOnInvoiceLabel();
            CanNavigate = true;
        }

        /// <summary>
        /// Does nothing before the first filter pass. Otherwise it rebuilds Visits with new
        /// wrappers for matching visits, newest CheckOut first. The match is a case-insensitive
        /// substring test on invoice number, customer id or customer name; a null field never
        /// matches because of the == true comparison.
        /// </summary>
        private void Search()
        {
            if (_filteredVisits == null)
            {
                return;
            }
            Visits.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var visit in _filteredVisits.OrderByDescending(c => c.CheckOut))
                {
                    Visits.Add(new CustomerVisitViewModel(visit));
                }
            }
            else
            {
                foreach (var visit in _filteredVisits.Where(c => c.InvoiceNumber?.ToUpper().Contains(SearchText?.ToUpper()) == true
                    || c.CustomerId?.ToUpper().Contains(SearchText?.ToUpper()) == true
                    || c.CustomerName?.ToUpper().Contains(SearchText?.ToUpper()) == true).OrderByDescending(c => c.CheckOut))
                {
                    Visits.Add(new CustomerVisitViewModel(visit));
                }
            }
        }

        /// <summary>
        /// Builds one HTML document from every selected row, in list order. For each row it loads
        /// the customer's pass, keyed by entity id plus customer id, and renders it with
        /// InvoiceTemplateUS. The combined HTML is handed to the print service in a web view.
        /// </summary>
        private async void Print()
        {
            if (!await IsInvoiceSelected())
            {
                return;
            }

            try
            {
            var data = string.Empty;
            UserDialogs.Instance.ShowLoading();
            foreach (var visit in Visits.Where(c => c.Selected == true))
            {
                var cutomerPass = await StorageClient.GetAsync<CustomerPass>(App.BusinessEntityConfiguration.Id + visit.CustomerId, App.BusinessEntityConfiguration.Id);
                var template = new InvoiceTemplateUS
                {
                    Model = new InvoiceViewModel(App.BusinessEntityConfiguration, cutomerPass, visit)
                };
                data += template.GenerateString();
            }
            var webView = new CustomWebView
            {
                Source = new HtmlWebViewSource
                {
                    Html = data
                }
            };
            _printService.Print(webView);
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                Crashes.TrackError(e);
                await UserDialogs.Instance.AlertAsync(e.Message);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Emails the selected invoices to EmailId in one request. With no address it returns
        /// silently. CanNavigate is restored in finally even on the early returns, and the success
        /// alert appears only when the response is not null.
        /// </summary>
        private async void SendEmail()
        {
            try
            {
                CanNavigate = false;
                if (string.IsNullOrWhiteSpace(EmailId))
                {
                    return;
                }

                if (!await IsInvoiceSelected())
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();
                // Only visit ids are sent, so the invoices are built by the service and not on the
                // device.
                var sendEmailResponse = await ServiceClient.PostAsync<SendEmailRequest, SendEmailResponse>(MethodOperations.Post, "Post", "{0}/Customer/EmailInvoice", new SendEmailRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    CompanyName = App.BusinessEntityConfiguration.CompanyName,
                    EmailIds = new List<string> { EmailId },
                    VisitIds = Visits.Where(c => c.Selected == true).Select(c => c.Id).ToList()
                }, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                if (sendEmailResponse != null)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.EmailSent, AppResources.StringInfo, AppResources.StringOK);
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
        /// Shared by print and email: it alerts and returns false when no visible row is selected.
        /// </summary>
        private async Task<bool> IsInvoiceSelected()
        {
            if (!Visits.Any(v => v.Selected))
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorSelectAtleastOneInvoice, AppResources.StringInfo, AppResources.StringOK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the SelectAll value to rows now in Visits only; visits hidden by the search text
        /// are not touched.
        /// </summary>
        private void ToggleSelectAll()
        {
            foreach (var visit in Visits)
            {
                visit.Selected = SelectAll;
            }
        }

        #endregion Private Methods

        #region Binding Properties

        public bool SelectAll { get => _selectAll; set => SetProperty(ref _selectAll, value, ToggleSelectAll); }

        public bool ShowDateSelector { get => _showDateSelector; set => SetProperty(ref _showDateSelector, value); }

        public string SelectedDateRange { get => _selectedDateRange; set => SetProperty(ref _selectedDateRange, value); }

        /// <summary>
        /// Every change reruns Search on the cached _filteredVisits, so typing never triggers a
        /// fetch.
        /// </summary>
        public string SearchText { get => _searchText; set => SetProperty(ref _searchText, value, Search); }

        public string EmailId { get => _emailId; set => SetProperty(ref _emailId, value); }

        public DateTime MaxDate { get => _maxDate; set => SetProperty(ref _maxDate, value); }

        public DateTime SelectedDate { get => _selectedDate; set => SetProperty(ref _selectedDate, value); }

        public ObservableCollection<CustomerVisitViewModel> Visits { get => _visits; set => SetProperty(ref _visits, value); }

        public bool GSTInvoices { get => _gstInvoices; set => SetProperty(ref _gstInvoices, value); }

        public bool All { get => _all; set => SetProperty(ref _all, value); }

        public bool NonGSTInvoices { get => _nonGSTInvoices; set => SetProperty(ref _nonGSTInvoices, value); }

        public bool CanFilterByInvoiceLabel { get => _canFilterByInvoiceLabel; set => SetProperty(ref _canFilterByInvoiceLabel, value); }

        public ObservableCollection<string> InvoiceLabels { get => _invoiceLabels; set => SetProperty(ref _invoiceLabels, value); }
        /// <summary>
        /// A new label reruns both the label and tax filters on the loaded list.
        /// </summary>
        public string SelectedLabel { get => _selectedLabel; set => SetProperty(ref _selectedLabel, value, FilterInvoiceBasedOnInvoiceLabel); }
        /// <summary>
        /// The ToggleFilterByInvoiceLabel callback runs only when the value changes.
        /// </summary>
        public bool FilterByInvoiceLabelEnabled { get => _filterByInvoiceLabelEnabled; set => SetProperty(ref _filterByInvoiceLabelEnabled, value, ToggleFilterByInvoiceLabel); }
        public bool ShowInvoiceOptions { get => _showInvoiceOptions; set => SetProperty(ref _showInvoiceOptions, value); }

        #endregion Binding Properties
    }
}
