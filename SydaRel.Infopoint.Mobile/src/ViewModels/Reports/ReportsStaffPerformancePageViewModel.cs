/*
 * Builds a staff performance report for a chosen date range, optionally narrowed to one branch and
 * one of its staff, either fetched as HTML into WebContent or opened as a report URL in the
 * browser. The range is picked on a calendar: DisplayDateSelector saves the last complete range
 * and clears _start and _end, each DateSelected tap fills the start and then the end, and
 * CloseDateSelector restores the saved range if the pick is left unfinished. Turning on the branch
 * toggle or changing the branch runs StaffChecked, which filters the staff list loaded once in
 * Initialize down to that branch. Every command is disabled while CanNavigate is false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class ReportsStaffPerformancePageViewModel : ViewModelBase
    {
        #region -- Public properties --

        /// <summary>
        /// Set by the view. DisplayDateSelector calls it so the calendar drops its highlighted
        /// range each time the selector opens, and a null value is skipped.
        /// </summary>
        public Action ClearDateRange { get; set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand CommandShowStaffReport { get; private set; }
        public DelegateCommand CommandOpenBrowser { get; set; }

        #endregion
        #region -- Private helpers --

        private bool _showDateSelector;
        private bool _isAdmin;
        private bool _isDetailed;
        private bool _isAdminBranchSelected;
        private bool _isStaffSelected;
        private bool _showStaffSelector;

        private string _selectedDateRange;
        private string _webContent;

        private BranchLocation _selectedBranch;

        /// <summary>
        /// _start and _end hold the range sent with a report. default(DateTime) in either one means
        /// that end has not been picked yet, which DateSelected and CloseDateSelector test for.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// The last complete range, saved when the selector opens and put back if the selector
        /// closes with a range half picked.
        /// </summary>
        private DateTime _previousStart;
        private DateTime _previousEnd;
        private DateTime _selectedDate;
        private DateTime _maxDate;

        private UserProfile _selectedStaff;

        /// <summary>
        /// Summary is the default choice. IsSummary and IsDetailed are separate flags; when both
        /// are true the detailed report wins, because OpenInBrowser and GetWebContent check it
        /// second.
        /// </summary>
        private bool _isSummary = true;

        private List<BranchLocation> _branches = new List<BranchLocation>();
        /// <summary>
        /// Every service staff member, loaded once in Initialize. StaffChecked copies the ones for
        /// the selected branch into _branchStaffs.
        /// </summary>
        private List<UserProfile> _serviceStaffs = new List<UserProfile>();
        /// <summary>
        /// Refilled in place rather than replaced, so a bound list sees each change through the
        /// collection's own notifications.
        /// </summary>
        private ObservableCollection<UserProfile> _branchStaffs = new ObservableCollection<UserProfile>();
        #endregion
        #region -- Constructor --
        public ReportsStaffPerformancePageViewModel(INavigationService navigationService,
            IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Each command observes CanNavigate, so all of them turn off while a date pick or
            // report request has set it false.
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandShowStaffReport = new DelegateCommand(ViewStaffReport).ObservesCanExecute(() => CanNavigate);
            CommandOpenBrowser = new DelegateCommand(OpenInBrowser).ObservesCanExecute(() => CanNavigate);

            // Branches come from the app's business configuration, sorted by name, and are ready
            // before Initialize runs.
            foreach (var branch in App.BusinessEntityConfiguration.BranchLocations.OrderBy(b => b.BranchName))
            {
                Branches.Add(branch);
            }
        }
        #endregion
        #region -- Overrides --
        /// <summary>
        /// Being async void, this returns to its caller at the first await. base.Initialize runs
        /// only after the staff list has been fetched, including after a failed fetch that showed
        /// an alert.
        /// </summary>
        public async override void Initialize(INavigationParameters parameters)
        {
            _start = Utils.GetStartDate();
            _end = Utils.GetEndDate();
            // Managers and app admins both count as admin.
            IsAdmin = LocalSettings.User.Role == UserRoles.Manager || App.Admin;
            // The label shows today's date at both ends until a range is picked.
            SelectedDateRange = $"{DateTime.Now.GetDateString()} - {DateTime.Now.GetDateString()}";
            ShowDateSelector = false;
            MaxDate = Utils.GetStartDate();
            // GetServiceStaffs empties ServiceStaffs before fetching and returns a separate list.
            // The null check covers a response whose UserProfiles is null.
            var staffs = await GetServiceStaffs();
            if (staffs != null)
            {
                foreach (var staff in staffs)
                {
                    ServiceStaffs.Add(staff);
                }
            }

            base.Initialize(parameters);
        }
        #endregion
        #region -- Private helpers --
        /// <summary>
        /// Resets the range to unpicked so the next DateSelected tap starts a new one.
        /// </summary>
        private void DisplayDateSelector()
        {
            // Only a complete range is kept to restore, so opening the selector again while it
            // is open keeps the one in use.
            if (_start != new DateTime() && _end != new DateTime())
            {
                _previousStart = _start;
                _previousEnd = _end;
            }
            _start = new DateTime();
            _end = new DateTime();
            ClearDateRange?.Invoke();
            ShowDateSelector = true;
        }

        /// <summary>
        /// Closing after no tap, or after only the start tap, leaves a half range, so the saved
        /// range is restored. A completed pick is kept as it is.
        /// </summary>
        private void CloseDateSelector()
        {
            if (_start == new DateTime() || _end == new DateTime())
            {
                _start = _previousStart;
                _end = _previousEnd;
            }

            ShowDateSelector = false;
        }

        /// <summary>
        /// Takes the range the calendar completed: from the first day's start to the last day's
        /// end, shown as the selected range.
        /// </summary>
        public void DateApplied(DateTime start, DateTime end)
        {
            _start = start.Date;
            // Stretches the last day to 23:59 of that day, so it is covered to its last minute.
            // For example, an end of 14:30 on a day becomes 23:59 on the same day.
            _end = end.Date.AddDays(1).AddMinutes(-1);
            SelectedDateRange = $"{_start.GetDateString()} - {_end.GetDateString()}";
        }

        /// <summary>
        /// Forgets the day last tapped on the calendar once its range is applied.
        /// </summary>
        public void RemoveDay()
        {
            SelectedDate = default;
        }

        /// <summary>
        /// Two taps make a range. The first tap, while _start is unpicked, sets _start to midnight
        /// of the tapped day and leaves the selector open. A later tap on or after _start sets _end
        /// to 23:59 of that day, so tapping the same day twice gives one whole day. A tap before
        /// _start swaps roles: the old start day becomes the end and the tapped day becomes the
        /// start. Tapping the 10th and then the 7th gives the 7th at 00:00 to the 10th at 23:59.
        /// </summary>
        private async void DateSelected()
        {
            CanNavigate = false;
            try
            {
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
                    SelectedDateRange = $"{_start.GetDateString()} - {_end.GetDateString()}";
                    // The loading dialog shown here is hidden again in the finally block as soon
                    // as this method ends.
                    UserDialogs.Instance.ShowLoading();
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
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Checks the range length, then loads the report HTML into WebContent. Returning early
        /// still runs the finally block, which hides the loading dialog and turns the commands back
        /// on.
        /// </summary>
        private async void ViewStaffReport()
        {
            try
            {
                CanNavigate = false;
                UserDialogs.Instance.ShowLoading();
                // Only whole days between the two dates count, so dates up to 60 days apart pass.
                // A range from the 1st to the 61st day of a span is 60 days apart and allowed; one
                // more day is refused.
                if ((_end.Date - _start.Date).Days >= 61)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.EmployeeDateRange, AppResources.StringError, AppResources.StringOK);
                    return;
                }

                // GetWebContent catches its own errors and returns an empty string, so a failed
                // load leaves WebContent empty rather than reaching the catch below.
                WebContent = await GetWebContent();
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
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Builds a fresh token for each request from the current UTC time, passed to
        /// Utils.BuildToken with 10.
        /// </summary>
        private string GetToken()
        {
            return Utils.BuildToken($"{string.Format("{0:yyyyMMdd-hhmmss.fffff}", DateTime.UtcNow)}-INFOPOINT", 10);
        }

        /// <summary>
        /// Opens the report as a URL with the same range, branch, staff and report choice that
        /// GetWebContent posts, so both paths ask for the same report.
        /// </summary>
        private async void OpenInBrowser()
        {
            try
            {
                // Branch and staff ids are sent only when their toggle is on and something is
                // selected; otherwise the parameter goes out empty.
                var branchId = IsAdminBranchSelected && SelectedBranch != null ? SelectedBranch.BranchId : string.Empty;
                var staffId = IsStaffSelected && SelectedStaff != null ? SelectedStaff.Id : string.Empty;
                // If neither report flag is set, the path stays empty and the query is appended
                // straight to the service URL.
                var attr = string.Empty;
                if (IsSummary)
                {
                    attr = "/Reports/GetStaffSummaryReport";
                }

                if (IsDetailed)
                {
                    attr = "/Reports/GetStaffDetailedReport";
                }
                // Both dates go out as UTC with milliseconds, and the device's IETF language tag
                // is passed as the culture.
                await Browser.OpenAsync($"{Utils.GetServiceUrl()}{attr}?businessId={App.BusinessEntityConfiguration.BusinessId}&branchId={branchId}&startDate={_start.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&endDate={_end.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&staffId={staffId}&token={GetToken()}&culture={CultureInfo.CurrentCulture.IetfLanguageTag}");
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync($"Unable to Open Browser. Please try again. {ex.Message}", AppResources.StringError, AppResources.StringOK);
            }
        }

        /// <summary>
        /// Posts the report request to the chosen report path and returns the response HTML. It
        /// returns an empty string when the response is blank, or when the call fails after an
        /// alert.
        /// </summary>
        private async Task<string> GetWebContent()
        {
            string webcontent = string.Empty;
            try
            {
                UserDialogs.Instance.ShowLoading();
                var template = string.Empty;
                if (IsSummary)
                {
                    template = "{0}/Reports/StaffSummaryReport";
                }

                if (IsDetailed)
                {
                    template = "{0}/Reports/StaffDetailedReport";
                }

                // The range is converted from local time to UTC here, and the business id comes
                // from the configuration's Id.
                var res = await ServiceClient.PostAsync<StaffReportRequest, string>(MethodOperations.Login, "Post", template, new StaffReportRequest { BusinessId = App.BusinessEntityConfiguration.Id, BranchId = IsAdminBranchSelected && SelectedBranch != null ? SelectedBranch.BranchId : string.Empty, StartDate = _start.ToUniversalTime(), EndDate = _end.ToUniversalTime(), StaffId = IsStaffSelected && SelectedStaff != null ? SelectedStaff.Id : string.Empty, Token = GetToken() }, LocalSettings.DeviceInfo.Token, string.Empty, null, string.Empty, false);
                UserDialogs.Instance.HideLoading();
                if (!string.IsNullOrWhiteSpace(res))
                {
                    // Rewrites relative image paths in the HTML to point at the service, so images
                    // load when the HTML is shown away from the service's own address.
                    var imageToLoad = Utils.GetServiceUrl() + "/images/";
                    webcontent = res.Replace("/images/", imageToLoad);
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
                // Turns the commands back on; ViewStaffReport's finally block does the same.
                CanNavigate = true;
            }

            return webcontent;
        }

        /// <summary>
        /// Fetches users with ServiceStaff set. On failure it shows an alert and returns an empty
        /// list.
        /// </summary>
        private async Task<List<UserProfile>> GetServiceStaffs()
        {
            // Clearing first keeps a repeated load from adding the same staff twice.
            ServiceStaffs?.Clear();
            List<UserProfile> serviceStaffs = new List<UserProfile>();
            try
            {
                var res = await ServiceClient.PostAsync<GetUserRequest, GetUserResponse>(MethodOperations.Login, "Post", "{0}/Account/GetUsers", new GetUserRequest { ServiceStaff = true }, LocalSettings.DeviceInfo.Token, string.Empty, null, string.Empty, false);
                if (res != null)
                {
                    serviceStaffs = res.UserProfiles;
                }
            }
            catch (Exception ex)
            {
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

            return serviceStaffs;
        }

        /// <summary>
        /// Runs whenever IsAdminBranchSelected or SelectedBranch changes value, through their
        /// SetProperty callbacks.
        /// </summary>
        private void StaffChecked()
        {
            // The staff selector is shown only when the branch toggle is on and a branch is
            // chosen.
            if (IsAdminBranchSelected && SelectedBranch != null)
            {
                ShowStaffSelector = true;
                // With no staff loaded, BranchStaffs keeps whatever it held before.
                if (ServiceStaffs.Any())
                {
                    // Keeps the staff whose BranchId matches the selected branch, ordered by user
                    // name.
                    var staffList = ServiceStaffs.Where(s => s.BranchId == SelectedBranch.BranchId).OrderBy(s => s.UserName).ToList();
                    BranchStaffs.Clear();
                    foreach (var staff in staffList)
                    {
                        BranchStaffs.Add(staff);
                    }
                }
            }
            else
            {
                ShowStaffSelector = false;
            }
        }

        #endregion
        #region -- Public properties --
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
        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }
        public bool IsAdmin
        {
            get { return _isAdmin; }
            set { SetProperty(ref _isAdmin, value); }
        }
        public List<UserProfile> ServiceStaffs
        {
            get { return _serviceStaffs; }
            set { SetProperty(ref _serviceStaffs, value); }
        }
        public UserProfile SelectedStaff
        {
            get { return _selectedStaff; }
            set { SetProperty(ref _selectedStaff, value); }
        }
        public List<BranchLocation> Branches
        {
            get { return _branches; }
            set { SetProperty(ref _branches, value); }
        }
        public bool IsAdminBranchSelected
        {
            get { return _isAdminBranchSelected; }
            // SetProperty runs StaffChecked only when the value actually changes, after the new
            // value is stored.
            set { SetProperty(ref _isAdminBranchSelected, value, StaffChecked); }
        }
        public BranchLocation SelectedBranch
        {
            get { return _selectedBranch; }
            // The same callback applies here, so picking another branch refills BranchStaffs.
            set { SetProperty(ref _selectedBranch, value, StaffChecked); }
        }
        public bool IsStaffSelected
        {
            get { return _isStaffSelected; }
            set { SetProperty(ref _isStaffSelected, value); }
        }
        public string WebContent
        {
            get { return _webContent; }
            set { SetProperty(ref _webContent, value); }
        }
        public bool IsDetailed
        {
            get { return _isDetailed; }
            set { SetProperty(ref _isDetailed, value); }
        }
        public bool IsSummary
        {
            get { return _isSummary; }
            set { SetProperty(ref _isSummary, value); }
        }
        public ObservableCollection<UserProfile> BranchStaffs
        {
            get { return _branchStaffs; }
            set { SetProperty(ref _branchStaffs, value); }
        }
        public bool ShowStaffSelector
        {
            get { return _showStaffSelector; }
            set { SetProperty(ref _showStaffSelector, value); }
        }
        #endregion
    }
}
