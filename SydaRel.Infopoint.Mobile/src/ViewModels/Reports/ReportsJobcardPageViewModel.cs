/*
 * Drives a jobcard report screen: the user picks a date range with a two-tap selector, chooses
 * summary or detailed output and a branch, and then either loads the report HTML into a web view
 * or opens the same report in the system browser. The range is held in _startTime and _endTime and
 * shared by every step. DisplayDateSelector clears it, DateSelected fills it tap by tap, and
 * CloseDateSelector puts back the last complete range if the selection was left unfinished.
 * GetReport and OpenInBrowser both read that range together with Summary, Detailed and
 * SelectedBranch, and each request carries a fresh token from GetToken. All five commands are
 * disabled while CanNavigate is false.
 */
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
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class ReportsJobcardPageViewModel:ViewModelBase
    {
        DateTime _startTime;
        DateTime _endTime;
        DateTime _previousStartTime;
        DateTime _previousEndTime;
        DateTime _maxDate;
        DateTime _selectedDate;
        string _selectedDateRange;
        string _webContent;

        bool _showDateSelector;
        bool _summary;
        bool _detailed;
        bool _isAdmin;
        bool _isWebviewVisible;
        BranchLocation _selectedBranch;
        /// <summary>
        /// Branches and BranchNames are filled together in Initialize in configuration order, so
        /// index i of one matches index i of the other.
        /// </summary>
        ObservableCollection<BranchLocation> _branches = new ObservableCollection<BranchLocation>();
        ObservableCollection<string> _branchNames = new ObservableCollection<string>();
        /// <summary>
        /// Callback invoked when the selector opens, letting whoever assigned it clear its
        /// displayed range; if it is left null, the call is skipped.
        /// </summary>
        public Action ClearDateRange { get; set; }
        public DelegateCommand CommandDateSelected { get;  set; }
        public DelegateCommand CommandDisplayDateSelector { get; set; }
        public DelegateCommand CommandCloseDateSelector { get; set; }
        public DelegateCommand CommandGetReport { get; set; }
        public DelegateCommand CommandOpenExternal { get; set; }

        public ReportsJobcardPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService,serviceClient,storageClient)
        {
            // ObservesCanExecute ties every command to CanNavigate, so a handler that sets
            // CanNavigate to false disables all five commands until it is set back.
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandGetReport = new DelegateCommand(GetReport).ObservesCanExecute(() => CanNavigate);
            CommandOpenExternal = new DelegateCommand(OpenInBrowser).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // MaxDate and the range start both come from Utils.GetStartDate, and the end comes
            // from Utils.GetEndDate, so a usable range exists before any selection.
            MaxDate = Utils.GetStartDate();
            _startTime = Utils.GetStartDate();
            _endTime = Utils.GetEndDate();
            // The label shows today's date on both sides; it is built from DateTime.Now, not from
            // _startTime and _endTime.
            SelectedDateRange = $"{$"{DateTime.Now.GetDateString()} - {DateTime.Now.GetDateString()}"}";
            ShowDateSelector = false;
            // A user counts as admin when the app flag is set or the stored user has the Admin
            // role; the null check means a missing user falls back to the app flag alone.
            IsAdmin = App.Admin || (LocalSettings.User != null && LocalSettings.User.Role == UserRoles.Admin);
            IsWebviewVisible = false;
            // Items are appended to the existing collections, not replaced.
            foreach (var b in App.BusinessEntityConfiguration.BranchLocations)
            {
                Branches.Add(b);
                BranchNames.Add(b.BranchName);
            }
            base.Initialize(parameters);
        }

        void DisplayDateSelector()
        {
            // Resetting both ends to default DateTime makes the next DateSelected treat its date
            // as a fresh start. Only a complete range is kept to restore, so opening the selector
            // again while it is open keeps the one in use.
            if (_startTime != new DateTime() && _endTime != new DateTime())
            {
                _previousStartTime = _startTime;
                _previousEndTime = _endTime;
            }
            _startTime = new DateTime();
            _endTime = new DateTime();
            ClearDateRange?.Invoke();
            ShowDateSelector = true;
        }

        /// <summary>
        /// Closing after zero or one tap leaves a default end, so the range saved by
        /// DisplayDateSelector is put back; a range completed by DateSelected is kept.
        /// </summary>
        void CloseDateSelector()
        {
            if (_startTime == new DateTime() || _endTime == new DateTime())
            {
                _startTime = _previousStartTime;
                _endTime = _previousEndTime;
            }
            ShowDateSelector = false;
        }

        /// <summary>
        /// Builds the range from successive taps on SelectedDate. The first tap after the selector
        /// opens sets only the start, so the selector stays open. A tap on or after the start sets
        /// the end to 23:59 of that day. A tap before the start moves the old start day to the end,
        /// at 23:59, and makes the tapped day the start. For example, tapping a day and then the
        /// day three earlier gives start = earlier day 00:00 and end = first day 23:59.
        /// </summary>
        private async void DateSelected()
        {
            CanNavigate = false;
            try
            {
                if (_startTime == new DateTime() || SelectedDate.Date < _startTime)
                {
                    if(_startTime!=new DateTime())
                        _endTime = _startTime.Date.AddDays(1).AddMinutes(-1);
                    _startTime = SelectedDate.Date;
                } 
                else
                {
                    _endTime = SelectedDate.Date.AddDays(1).AddMinutes(-1);
                }
                // The selector closes and the label updates only once both ends are set.
                if (_startTime != new DateTime() && _endTime != new DateTime())
                {
                    ShowDateSelector = false;
                    SelectedDateRange = $"{$"{_startTime.GetDateString()} - {_endTime.GetDateString()}"}";
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // Online failures are reported to App Center Crashes and shown with their message;
                // offline failures get the fixed no-internet alert instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Each call stamps the current UTC time into the string passed to Utils.BuildToken, so
        /// every request gets its own token.
        /// </summary>
        string GetToken()
        {
            var token = Utils.BuildToken($"{DateTime.UtcNow:yyyyMMdd-hhmmss.fffff}-INFOPOINT");
            return token;
        }

        async void OpenInBrowser()
        {
            try
            {
                // Nothing opens unless at least one report type is chosen.
                if(Summary || Detailed)
                {
                    // A selected branch takes priority. Otherwise a non-admin uses App.Branch and
                    // an admin sends an empty branchId. GetWebContent applies the same rule.
                    var branch = SelectedBranch != null ? SelectedBranch.BranchId : (!IsAdmin) ? App.Branch.BranchId : string.Empty;
                    // The range is sent as UTC strings. Summary is sent as the bool's text, True
                    // or False, so choosing Detailed alone requests the non-summary report. The
                    // current culture's IETF tag is passed along.
                    await Browser.OpenAsync($"{Utils.GetServiceUrl()}/reports/GetJobcardReport?businessId={App.BusinessEntityConfiguration.BusinessId}&branchId={branch}&startDate={_startTime.GetUTCDateTimeString()}&endDate={_endTime.GetUTCDateTimeString()}&summary={Summary}&token={GetToken()}&culture={CultureInfo.CurrentCulture.IetfLanguageTag}", BrowserLaunchMode.SystemPreferred);
                }               
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync($"Unable to Open Browser. Please try again. {ex.Message}", AppResources.StringError, AppResources.StringOK);
            }

        }
        /// <summary>
        /// Summary takes precedence, so the summary report is fetched when both flags are set. The
        /// web view is shown only for non-blank HTML, so a failed or empty fetch hides it.
        /// </summary>
        async void GetReport()
        {
            CanNavigate = false;
            if (Summary || Detailed)
            {
                WebContent = await GetWebContent(Summary);
                IsWebviewVisible = !string.IsNullOrWhiteSpace(WebContent);
            }
            CanNavigate = true;
        }

        /// <summary>
        /// Returns the report HTML, or an empty string when the service returns blank text or any
        /// exception is caught. Errors are reported here, so callers need no try block.
        /// </summary>
        private async Task<string> GetWebContent(bool isSummary)
        {
            string webcontent = string.Empty;
            try
            {
                UserDialogs.Instance.ShowLoading();
                // The range is converted with ToUniversalTime before sending, and the same branch
                // rule as OpenInBrowser applies.
                var request = new GetJobcardReportRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    BranchId = SelectedBranch != null ? SelectedBranch.BranchId : (!IsAdmin) ? App.Branch.BranchId : string.Empty,
                    StartDT = _startTime.ToUniversalTime(),
                    EndDT = _endTime.ToUniversalTime(),
                    Summary = isSummary,
                    Token = GetToken(),
                };
                // The call carries the device token from LocalSettings.
                var report = await ServiceClient.PostAsync<GetJobcardReportRequest, string>(MethodOperations.Post, "Post", "{0}/Reports/GetJobcardReport", request, LocalSettings.DeviceInfo.Token);
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrWhiteSpace(report))
                {
                    webcontent = report;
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
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }finally
            {

                // This re-enables the commands before GetReport's own reset runs.
                CanNavigate = true;

            }
            return webcontent;
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }

        public DateTime MaxDate
        {
            get { return _maxDate; }
            set { SetProperty(ref _maxDate, value); }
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
        public ObservableCollection<BranchLocation> Branches 
        {
            get { return _branches; }
            set { SetProperty(ref _branches, value); }
        }
        public ObservableCollection<string> BranchNames 
        {
            get { return _branchNames; }
            set { SetProperty(ref _branchNames, value); }
        }
        /// <summary>
        /// Either Summary or Detailed enables the report commands; Summary also decides which
        /// report GetWebContent asks for.
        /// </summary>
        public bool Summary
        {
            get { return _summary; }
            set { SetProperty(ref _summary, value); }
        }
        public bool Detailed
        {
            get { return _detailed; }
            set { SetProperty(ref _detailed, value); }
        }
        public BranchLocation SelectedBranch
        { 
            get { return _selectedBranch; } 
            set { SetProperty(ref _selectedBranch, value); }
        }

        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { SetProperty(ref _isAdmin, value); }
        }
        public bool IsWebviewVisible
        {
            get { return _isWebviewVisible; }
            set { SetProperty(ref _isWebviewVisible, value); }
        }

        /// <summary>
        /// Report HTML; GetReport sets IsWebviewVisible according to whether it is non-blank.
        /// </summary>
        public string WebContent
        {
            get { return _webContent; }
            set { SetProperty(ref _webContent, value); }
        }
    }
}
