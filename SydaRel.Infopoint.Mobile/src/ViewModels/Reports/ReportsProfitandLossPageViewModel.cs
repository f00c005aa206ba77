/*
 * Drives a profit and loss report screen. A two-tap date selector sets _start and _end, and each
 * completed range immediately fetches the report HTML for a web view. ViewIncome sends the same
 * request and can instead email the report. SelectEmail navigates to EmailPopupPage, and
 * OnNavigatedTo sends an email only when it receives an address plus both the SendEmail and
 * BackToProfitandLoss flags. The branch sent depends on IsFilterSelected, SelectedBranch and the
 * user's role, and ranges of 365 days or more are refused before any request. The commands created
 * in the constructor are disabled while CanNavigate is false.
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
using System.Collections.Generic;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class ReportsProfitandLossPageViewModel : ViewModelBase
    {
        public DateTime _start;
        public DateTime _end;
        public DateTime _selectedDate;
        public DateTime _maxDate;
        DateTime _previousStart;
        DateTime _previousEnd;
        bool _showDateSelector;
        bool _isAdmin;
        bool _isFilterSelected;
        bool _isAdminBranchSelected;
        /// <summary>
        /// _email, _sendEmail and _fromEmailPopup hold the email request taken from navigation
        /// parameters.
        /// </summary>
        bool _sendEmail;
        bool _fromEmailPopup;
        bool _isWebviewVisible;
        string _selectedDateRange;
        string _email;
        string _htmlString;

        BranchLocation _selectedBranch;

        /// <summary>
        /// BranchName is sorted after filling while Branches keeps configuration order, so
        /// positions in the two lists need not line up.
        /// </summary>
        private List<string> _branchName = new List<string>();
        private List<BranchLocation> _branches = new List<BranchLocation>();
        /// <summary>
        /// Callback invoked when the selector opens so its assigner can clear the shown range; if
        /// it is null, the call is skipped.
        /// </summary>
        public Action ClearDateRange { get; set; }
        public DelegateCommand CommandEmail { get; private set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand CommandSelectEmail { get; private set; }

        public ReportsProfitandLossPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService,serviceClient,storageClient)
        {
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandSelectEmail = new DelegateCommand(SelectEmail).ObservesCanExecute(() => CanNavigate);

            // The branch lists are filled once, in the constructor, from the business
            // configuration.
            foreach(var b in App.BusinessEntityConfiguration.BranchLocations)
            {
                BranchName.Add(b.BranchName);
                Branches.Add(b);
            }
            BranchName.Sort();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            IsWebviewVisible = false;
            _start = Utils.GetStartDate();
            _end = Utils.GetEndDate();
            // LocalSettings.User is dereferenced before App.Admin is checked, so Initialize needs
            // a stored user.
            IsAdmin = LocalSettings.User.Role == UserRoles.Admin || App.Admin;

            // The label starts as today's day, month and year numbers, unpadded, followed by
            // today's GetDateString text; it is not derived from _start and _end.
            SelectedDateRange = $"{DateTime.Now.Day}-{DateTime.Now.Month}-{DateTime.Now.Year} - {$"{DateTime.Now.GetDateString()}"}"; 
            MaxDate = Utils.GetStartDate();
            IsFilterSelected = false;
            base.Initialize(parameters);
        }

        /// <summary>
        /// Missing parameters come back from GetValue as null or false. Only a navigation carrying
        /// a non-blank EmailId with both flags true triggers an emailed report over the current
        /// range.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _email = parameters.GetValue<string>("EmailId");
            _sendEmail = parameters.GetValue<bool>("SendEmail");
            _fromEmailPopup = parameters.GetValue<bool>("BackToProfitandLoss");

            if(!string.IsNullOrWhiteSpace(_email) && _sendEmail && _fromEmailPopup)
            {
                ViewIncome(_sendEmail, _email);
            }
            base.Initialize(parameters);
        }
        /// <summary>
        /// Works on the current _start and _end. Commands stay disabled until the finally block,
        /// which also runs after the early return for an overlong range.
        /// </summary>
        async void ViewIncome(bool isSendEmail, string emailId)
        {
            try
            {
                CanNavigate = false;
                // This is the whole-day difference of the two dates. A start on day 1 and an end
                // 365 days later gives 365 and is refused, while 364 passes.
                var TimeSpan = (_end.Date - _start.Date).Days;
                if (TimeSpan >= 365)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ProfitandLossDateRange, AppResources.StringError, AppResources.StringOK);
                    return;
                }
                // The request is marked admin-wide only for an admin who has not turned on the
                // branch filter.
                IsAdminBranchSelected = IsAdmin && !IsFilterSelected;

                var token = Utils.BuildToken(string.Format("{0:yyyyMMdd-hhmmss.fffff}-INFOPOINT", DateTime.UtcNow));

                // The default branch is a Business-role user's own branch, or empty otherwise.
                // SelectedBranch replaces it only while IsFilterSelected is true.
                string branchId = LocalSettings.User.Role == UserRoles.Business? App.Branch.BranchId : string.Empty;
                UserDialogs.Instance.ShowLoading();
                // LocalDate carries the device's local time, while the range is sent in UTC.
                var report = await ServiceClient.PostAsync<ProfitandLossRequest, ProfitandLossResponse>(MethodOperations.Post, "Post", "{0}/Reports/ProfitandLossReport", new ProfitandLossRequest { BusinessId = App.BusinessEntityConfiguration.Id, CompanyName = App.BusinessEntityConfiguration.CompanyName, StartDate = _start.ToUniversalTime(), EndDate = _end.ToUniversalTime(), EmailId = emailId, IsSendEmail = isSendEmail, IsAdmin = IsAdminBranchSelected, Token = token, UserProfile = LocalSettings.User, BranchId = SelectedBranch != null && IsFilterSelected? SelectedBranch.BranchId : branchId, LocalDate = DateTime.Now }, LocalSettings.DeviceInfo.Token);
                // A null response changes nothing, and only the finally block hides the loading
                // dialog.
                if (report != null)
                {
                    // Branches on the parameter, so a view request is never treated as an email
                    // send.
                    if (!isSendEmail)
                    {
                        UserDialogs.Instance.HideLoading();
                        IsWebviewVisible = !string.IsNullOrWhiteSpace(report.WebContent);
                        HtmlString = report.WebContent;
                    }
                    else
                    {
                        // The email state is cleared only when the service confirms sending, so a
                        // failed send is not reset.
                        if (report.EmailSent)
                        {
                            UserDialogs.Instance.HideLoading();
                            _email = string.Empty;
                            _sendEmail = false;
                            _fromEmailPopup = false;
                            await UserDialogs.Instance.AlertAsync(AppMessages.EmailSent, AppResources.StringInfo, AppResources.StringOK);
                        }
                        else
                        {
                            // On a failed send the email fields stay set, and the finally block
                            // hides the loading dialog.
                            await UserDialogs.Instance.AlertAsync(AppResources.StringError);
                        }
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
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);

            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }

        }
        /// <summary>
        /// Commands are disabled only until the navigation call completes.
        /// </summary>
        async void SelectEmail()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync("EmailPopupPage", new NavigationParameters { { "FromReportProfitAndLoss", true } });
            CanNavigate = true;
        }

        void DisplayDateSelector()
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
        /// Restores the saved range when the selector is closed before two taps.
        /// </summary>
        void CloseDateSelector()
        {
            if (_start == new DateTime() || _end == new DateTime())
            {
                _start = _previousStart;
                _end = _previousEnd;
            }
            ShowDateSelector = false;
        }
        /// <summary>
        /// Follows the same two-tap rule as the jobcard selector. The first tap sets the start, and
        /// a later tap sets the end to that day's 23:59. An earlier tap makes the old start day the
        /// end, at 23:59, and the tapped day the start.
        /// </summary>
        private async void DateSelected()
        {
            CanNavigate = false;
            try
            {
                if (_start == new DateTime() || SelectedDate.Date < _start)
                {
                    if (_start != new DateTime())
                        _end = _start.Date.AddDays(1).AddMinutes(-1);
                    _start = SelectedDate.Date;
                }

                else
                    _end = SelectedDate.Date.AddDays(1).AddMinutes(-1);

                // A completed range hides the old report and fetches a new one at once; ViewIncome
                // is not awaited and handles its own errors.
                if (_start != new DateTime() && _end != new DateTime())
                {
                    IsWebviewVisible = false;
                    ShowDateSelector = false;
                    SelectedDateRange = $"{$"{_start.GetDateString()} - {_end.GetDateString()}"}";
                    ViewIncome(false, string.Empty);
                }
            }
            catch (Exception ex)
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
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
        public List<string> BranchName
        {
            get { return _branchName; }
            set { SetProperty(ref _branchName, value); }
        }
        public List<BranchLocation> Branches
        {
            get { return _branches; } 
            set { SetProperty(ref _branches, value); }
        }
        /// <summary>
        /// When true, SelectedBranch is sent as the branch and the request is not marked
        /// admin-wide.
        /// </summary>
        public bool IsFilterSelected
        {
            get { return _isFilterSelected; }
            set { SetProperty(ref _isFilterSelected, value); }
        }

        public bool IsAdminBranchSelected
        {
            get { return _isAdminBranchSelected; }
            set { SetProperty(ref _isAdminBranchSelected, value); }
        }

        public BranchLocation SelectedBranch
        {
            get { return _selectedBranch; }
            set { SetProperty(ref _selectedBranch, value); }
        }
        /// <summary>
        /// Report HTML from the last view request; IsWebviewVisible follows whether it is
        /// non-blank.
        /// </summary>
        public string HtmlString
        {
             get { return _htmlString; }
            set { SetProperty(ref _htmlString, value); }
        }

        public bool IsWebviewVisible
        {
            get { return _isWebviewVisible; }
            set { SetProperty(ref _isWebviewVisible, value); }
        }
    }
}
