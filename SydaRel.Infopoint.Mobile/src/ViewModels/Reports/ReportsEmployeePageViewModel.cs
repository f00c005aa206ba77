/*
 * Drives an employee report screen. The user picks a date range on an inline calendar, and
 * optionally a branch and a technician, then either loads the report HTML into WebContent or opens
 * the same report in the system browser. Two-tap range selection is split across
 * DisplayDateSelector, DateSelected and CloseDateSelector, which share _start, _end and the
 * _previous pair used to restore an abandoned selection. ViewEmployeeReport checks the range
 * length before GetWebContent posts it, while OpenInBrowser puts the same filters into a URL
 * query. Branch lists are filled from configuration in the constructor, and technicians come from
 * the server in Initialize.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Microsoft.AppCenter.Crashes;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class ReportsEmployeePageViewModel : ViewModels.Base.ViewModelBase
    {
        #region Members

        private bool _showDateSelector;
        private bool _isAdmin;
        private bool _isFilterSelected;
        private bool _isDetailsFilled;
        private bool _isDownloadVisible = true;
        private bool _isAdminBranchSelected;
        private bool _isTechnicianSelected;
        private string _selectedDateRange;
        private string _webContent;
        private List<string> _branchName = new List<string>();
        private List<BranchLocation> _branches = new List<BranchLocation>();
        private ObservableCollection<UserProfile> _technicians = new ObservableCollection<UserProfile>();
        private BranchLocation _selectedBranch;
        /// <summary>
        /// The view sets this. It is invoked when the selector opens, right after _start and _end
        /// are reset. It may be null, in which case nothing is called.
        /// </summary>
        public Action ClearDateRange { get; set; }
        /// <summary>
        /// For _start and _end, the default DateTime means "not chosen yet". _previousStart and
        /// _previousEnd hold the last complete range so it can be restored.
        /// </summary>
        private DateTime _start, _end, _selectedDate, _maxDate, _previousStart, _previousEnd;
        private UserProfile _selectedTechnician;

        #endregion

        #region Commands

        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand CommandShowEmployeeReport { get; private set; }
        public DelegateCommand CommandOpenBrowser { get; set; }

        #endregion

        #region Constructor

        public ReportsEmployeePageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandShowEmployeeReport = new DelegateCommand(ViewEmployeeReport).ObservesCanExecute(() => CanNavigate);
            CommandOpenBrowser = new DelegateCommand(OpenInBrowser).ObservesCanExecute(() => CanNavigate);

            // BranchName is sorted afterwards but Branches keeps configuration order, so an index
            // in one list does not point to the same branch in the other.
            foreach (var branch in App.BusinessEntityConfiguration.BranchLocations)
            {
                BranchName.Add(branch.BranchName);
                Branches.Add(branch);
            }
            BranchName.Sort();
        }

        #endregion

        #region Event Handlers

        public override async void Initialize(INavigationParameters parameters)
        {
            _start = Utils.GetStartDate();
            _end = Utils.GetEndDate();
            // Admin is granted by either the stored user role or the app-wide App.Admin flag.
            IsAdmin = (LocalSettings.User.Role == UserRoles.Admin || App.Admin);
            // The label starts as today to today. It is built from the clock, not from _start and
            // _end.
            SelectedDateRange = DateTimeExtensions.GetDateString(System.DateTime.Now) + " - " + DateTimeExtensions.GetDateString(System.DateTime.Now);
            ShowDateSelector = false;
            MaxDate = Utils.GetStartDate();
            IsFilterSelected = false;

            // GetTechnicians has already cleared the collection. A failed call yields an empty
            // list, so nothing is added.
            var result = await GetTechnicians();
            if (result != null)
            {
                foreach (var technician in result)
                {
                    Technicians.Add(technician);
                }
            }

            base.Initialize(parameters);
        }

        #endregion

        #region Methods

        private void DisplayDateSelector()
        {
            // Only a complete range is kept to restore, so opening the selector again while it
            // is open keeps the one in use.
            if (_start != new DateTime() && _end != new DateTime())
            {
                _previousStart = _start;
                _previousEnd = _end;
            }
            // Both ends are reset so the next tap in DateSelected always starts a new range.
            _start = new DateTime();
            _end = new DateTime();
            ClearDateRange?.Invoke();

            ShowDateSelector = true;
        }

        private void CloseDateSelector()
        {
            // An incomplete selection, with only the first tap or no tap made, is discarded in
            // favour of the saved range. A complete selection is kept.
            if (_start == new DateTime() || _end == new DateTime())
            {
                _start = _previousStart;
                _end = _previousEnd;
            }

            ShowDateSelector = false;
        }

        private async void DateSelected()
        {
            CanNavigate = false;
            try
            {
                // The first tap, or any tap before the current start, makes the tapped day the
                // start. For example, tapping day 10 and then day 5 makes the second tap set _end
                // to day 10 at 23:59 and _start to day 5 at 00:00.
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
                    // A tap on or after the start closes the range at the last minute of the
                    // tapped day. For example, start day 10 and tap day 12, and _end becomes day
                    // 12 at 23:59.
                    _end = SelectedDate.Date.AddDays(1).AddMinutes(-1);
                }

                // The selector closes and the label updates only once both ends are set. After a
                // single tap it stays open.
                if (_start != new DateTime())
                {
                    if (_end != new DateTime())
                    {
                        ShowDateSelector = false;
                        SelectedDateRange = DateTimeExtensions.GetDateString(_start) + " - " + DateTimeExtensions.GetDateString(_end);
                        // Nothing is awaited between this call and the finally block, so the
                        // indicator is hidden again at once.
                        UserDialogs.Instance.ShowLoading();
                    }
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
                    await UserDialogs.Instance.AlertAsync(
                        AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        private async void ViewEmployeeReport()
        {
            try
            {
                CanNavigate = false;

                UserDialogs.Instance.ShowLoading();
                // The dates are compared by Date, so the 23:59 end time does not count. Start day
                // 1 and end day 61 give 60 days and pass, while end day 62 gives 61 days and is
                // rejected.
                var dateDiff = _end.Date - _start.Date;

                if (dateDiff.Days >= 61)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.EmployeeDateRange, AppResources.StringError, AppResources.StringOK);
                    // Returning inside try still runs finally, which hides the loader and restores
                    // CanNavigate.
                    return;
                }

                // GetWebContent returns an empty string when the call fails or the response is
                // blank, so WebContent is cleared rather than keeping the earlier report. Its own
                // finally also re-enables CanNavigate before this method's finally does.
                WebContent = await this.GetWebContent();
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
                    await UserDialogs.Instance.AlertAsync(
                        AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        private string GetToken()
        {
            // The token input is built from the current UTC time plus a fixed suffix, so every
            // call produces fresh input. Utils.BuildToken then turns it into the token sent in the
            // request or the URL.
            string baseDateTicks = $"{System.DateTime.UtcNow:yyyyMMdd-hhmmss.fffff}-INFOPOINT";

            return Utils.BuildToken(baseDateTicks, 10);
        }

        private async void OpenInBrowser()
        {
            try
            {
                // The branch and user filters are sent only when their switch is on and an item is
                // picked. Otherwise an empty string goes into the query.
                var branchid = IsAdminBranchSelected && SelectedBranch != null ? SelectedBranch.BranchId : string.Empty;
                var userId = IsTechnicianSelected && SelectedTechnician != null ? SelectedTechnician.Id : string.Empty;
                var downloadVisible = IsDownloadVisible;

                // Both range ends go out as UTC strings in the same pattern. If no range was ever
                // picked, they keep whatever Initialize set.
                string url = $"{Utils.GetServiceUrl()}/reports/EmployeeReport?businessId={App.BusinessEntityConfiguration.BusinessId}&branchId={branchid}&startDate={_start.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&endDate={_end.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&userId={userId}&token={GetToken()}&isDownloadVisible={downloadVisible}";
                await Browser.OpenAsync(url, Xamarin.Essentials.BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // Failures here are only shown to the user. Unlike the other handlers, nothing is
                // sent to App Center and no connectivity check is made.
                await UserDialogs.Instance.AlertAsync($"Unable to Open Browser. Please try again. " + ex.Message, AppResources.StringError, AppResources.StringOK);
            }
        }

        /// <summary>
        /// Posts the current filters and returns the response text, or an empty string when the
        /// call fails or comes back blank. Errors are shown here and not rethrown, so callers never
        /// receive an exception from the request.
        /// </summary>
        private async Task<string> GetWebContent()
        {
            string webcontent = string.Empty;

            try
            {
                UserDialogs.Instance.ShowLoading();
                // StartDT and EndDT are converted with ToUniversalTime, which treats values of
                // unspecified kind as local time. The branch and user rules match those in
                // OnOpenInBrowser's URL.
                var apiWebContent = await ServiceClient.PostAsync<EmployeeReportRequest, string>(
                    MethodOperations.Post,
                    "Post",
                    "{0}/Reports/EmployeeReport",
                    new EmployeeReportRequest
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        BranchId = IsAdminBranchSelected && SelectedBranch != null ? SelectedBranch.BranchId : string.Empty,
                        StartDT = _start.ToUniversalTime(),
                        EndDT = _end.ToUniversalTime(),
                        UserId = IsTechnicianSelected && SelectedTechnician != null ? SelectedTechnician.Id : string.Empty,
                        Token = GetToken(),
                    },
                    LocalSettings.DeviceInfo.Token,
                    string.Empty);
                UserDialogs.Instance.HideLoading();

                if (!string.IsNullOrWhiteSpace(apiWebContent))
                {
                    webcontent = apiWebContent;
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
                    await UserDialogs.Instance.AlertAsync(
                        AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }
            finally
            {
                // This restores CanNavigate whichever command called it, before the caller's own
                // finally runs.
                CanNavigate = true;
            }

            return webcontent;
        }

        /// <summary>
        /// Clears the bound collection first so Initialize can append without creating duplicates.
        /// It returns an empty list on error, or whatever UserProfiles holds on success, which may
        /// be null.
        /// </summary>
        private async Task<List<UserProfile>> GetTechnicians()
        {
            Technicians?.Clear();
            List<UserProfile> technicians = new List<UserProfile>();
            try
            {
                var result = await ServiceClient.PostAsync<GetUserRequest, GetUserResponse>(
                    MethodOperations.Post,
                    "Post",
                    "{0}/Account/GetUsers",
                    new GetUserRequest
                    {
                        Role = UserRoles.Technician,
                    },
                    LocalSettings.DeviceInfo.Token,
                    string.Empty);
                if (result != null)
                {
                    // This replaces the empty list with the server's list. A response whose
                    // UserProfiles is null makes the method return null, which Initialize checks
                    // for.
                    technicians = result.UserProfiles;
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
                    await UserDialogs.Instance.AlertAsync(
                        AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline,
                        AppResources.StringOK);
                }
            }

            return technicians;
        }

        #endregion

        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        public bool ShowDateSelector
        {
            get => _showDateSelector;
            set => SetProperty(ref _showDateSelector, value);
        }

        public string SelectedDateRange
        {
            get => _selectedDateRange;
            set => SetProperty(ref _selectedDateRange, value);
        }

        public DateTime MaxDate
        {
            get => _maxDate;
            set => SetProperty(ref _maxDate, value);
        }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        public bool IsAdmin
        {
            get => _isAdmin;
            set => SetProperty(ref _isAdmin, value);
        }

        public List<string> BranchName
        {
            get => _branchName;
            set => SetProperty(ref _branchName, value);
        }

        /// <summary>
        /// This collection is filled in place by Initialize and cleared by GetTechnicians, so
        /// bindings see the items change without the instance being replaced.
        /// </summary>
        public ObservableCollection<UserProfile> Technicians
        {
            get => _technicians;
            set => SetProperty(ref _technicians, value);
        }

        public UserProfile SelectedTechnician
        {
            get => _selectedTechnician;
            set => SetProperty(ref _selectedTechnician, value);
        }

        public List<BranchLocation> Branches
        {
            get => _branches;
            set => SetProperty(ref _branches, value);
        }

        public bool IsFilterSelected
        {
            get => _isFilterSelected;
            set => SetProperty(ref _isFilterSelected, value);
        }

        public bool IsAdminBranchSelected
        {
            get => _isAdminBranchSelected;
            set => SetProperty(ref _isAdminBranchSelected, value);
        }

        public BranchLocation SelectedBranch
        {
            get => _selectedBranch;
            set => SetProperty(ref _selectedBranch, value);
        }

        public bool IsTechnicianSelected
        {
            get => _isTechnicianSelected;
            set => SetProperty(ref _isTechnicianSelected, value);
        }

        /// <summary>
        /// Bound to the report view. It holds an empty string after a failed or blank load.
        /// </summary>
        public string WebContent
        {
            get => _webContent;
            set => SetProperty(ref _webContent, value);
        }

        /// <summary>
        /// Defaults to true and is passed unchanged as isDownloadVisible in the browser URL. The
        /// in-app report request does not send it.
        /// </summary>
        public bool IsDownloadVisible
        {
            get => _isDownloadVisible;
            set => SetProperty(ref _isDownloadVisible, value);
        }
    }
}
