/*
 * Drives an expense report page: the user picks a date range, a report kind (summary or detailed)
 * and optionally a branch, then opens the report in a web view or goes to an email popup. The
 * constructor fills the branch lists from the business configuration, and Initialize sets the
 * default dates, the admin flag and the filter state. DisplayDateSelector, DateSelected and
 * CloseDateSelector share _start, _end and the saved previous pair: opening clears the range, taps
 * fill start and then end, and closing restores the saved range if no full range was picked.
 * ViewExpense and SelectEmail read the range, report kind and branch filter to build their
 * navigation parameters.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class ReportsExpensePageViewModel : ViewModelBase
    {
        /// <summary>
        /// Optional callback run when the date selector opens, so whoever assigns it can clear a
        /// range shown in the view; it may be null because it is called with ?.Invoke.
        /// </summary>
        public Action ClearDateRange { get; set; }

        public DelegateCommand CommandEmail { get; private set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand CommandShowExpense { get; private set; }
        public DelegateCommand CommandSelectEmail { get; private set; }

        private bool _showDateSelector;
        private bool _isDetailed;
        private bool _isSummary;
        private bool _isAdmin;
        private bool _isFilterSelected;
        private bool _isDetailsFilled;
        private bool _isAdminBranchSelected;

        private string _selectedDateRange;

        private List<string> _branchName = new List<string>();
        private List<BranchLocation> _branches = new List<BranchLocation>();
        private BranchLocation _selectedBranch;

        /// <summary>
        /// A default DateTime in _start or _end means that end of the range is not chosen yet;
        /// _previousStart and _previousEnd hold the last complete range so an unfinished selection
        /// can be undone.
        /// </summary>
        private DateTime _start, _end, _selectedDate, _maxDate, _previousStart, _previousEnd;

        public ReportsExpensePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Each command observes CanNavigate, so while an action has set it false the bound
            // controls are disabled and a second tap cannot start the same action again.
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandShowExpense = new DelegateCommand(ViewExpense).ObservesCanExecute(() => CanNavigate);
            CommandSelectEmail = new DelegateCommand(SelectEmail).ObservesCanExecute(() => CanNavigate);

            foreach (BranchLocation branch in App.BusinessEntityConfiguration.BranchLocations)
            {
                BranchName.Add(branch.BranchName);
                Branches.Add(branch);
            }

            // Only the name list is sorted; Branches keeps configuration order, so a position in
            // one list need not match the same position in the other.
            BranchName.Sort();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            _start = Utils.GetStartDate();
            _end = Utils.GetEndDate();

            IsAdmin = LocalSettings.User.Role == UserRoles.Admin || App.Admin;

            // The shown text is today's date at both ends, built from DateTime.Now rather than
            // from _start and _end.
            SelectedDateRange = DateTimeExtensions.GetDateString(DateTime.Now) + " - " + DateTimeExtensions.GetDateString(DateTime.Now);

            ShowDateSelector = false;
            MaxDate = Utils.GetStartDate();

            IsFilterSelected = false;
            base.Initialize(parameters);
        }

        async void SelectEmail()
        {
            CanNavigate = false;

            // The chosen branch is sent only when the filter is on and a branch is picked;
            // otherwise the app's current branch is used.
            string branchId = IsFilterSelected && SelectedBranch != null ? SelectedBranch.BranchId : App.Branch.BranchId;
            // True only for an admin who has not turned on the branch filter.
            IsAdminBranchSelected = IsAdmin && !IsFilterSelected;

            // Both range ends are converted to UTC before they go to the popup.
            await NavigationService.NavigateAsync("EmailPopupPage", new NavigationParameters
            {
                { "IsDetailed", IsDetailed },
                { "BranchId", branchId },
                { "StartDate", _start.ToUniversalTime() },
                { "EndDate", _end.ToUniversalTime() },
                { "IsAdminBranchSelected", IsAdminBranchSelected }
            });

            CanNavigate = true;
        }

        async void ViewExpense()
        {
            try
            {
                CanNavigate = false;
                UserDialogs.Instance.ShowLoading();

                // Only calendar days count. From 1 Jan to 31 Jan 23:59 the difference is 30 days
                // and is allowed, but ending on 1 Feb gives 31 and is rejected. The return still
                // passes through finally, which hides the loading dialog and re-enables
                // navigation.
                if ((_end.Date - _start.Date).Days >= 31)
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ExpenseDateRange, AppResources.StringError, AppResources.StringOK);
                    return;
                }

                string url = string.Empty;
                IsAdminBranchSelected = IsAdmin && !IsFilterSelected;
                // Users with the User role are held to their own app branch; other roles send an
                // empty branch id when no branch filter applies.
                string branchId = (LocalSettings.User.Role == UserRoles.User) ? App.Branch.BranchId : string.Empty;

                // The token is built from the current UTC time written as a text stamp, with 10
                // passed to BuildToken as its second argument.
                var token = Utils.BuildToken(string.Format("{0:yyyyMMdd-hhmmss.fffff}-INFOPOINT", DateTime.UtcNow), 10);

                // The detailed block runs after this one, so if both kinds are set the detailed
                // URL replaces this one. If neither is set, url stays empty and is still passed to
                // WebViewPage.
                if (IsSummary)
                {
                    // Same rule as for the branch: the picked branch wins only when the filter is
                    // on; otherwise the role-based branchId from above is used.
                    if(SelectedBranch != null && IsFilterSelected)
                    {
                        url = string.Format("{0}/reports/GetExpenseSummary?businessId={1}&branchId={2}&startDate={3}&endDate={4}&isAdmin={5}&token={6}&culture={7}",
                        Utils.GetServiceUrl(), App.BusinessEntityConfiguration.BusinessId,
                        SelectedBranch.BranchId,
                        _start.GetUTCDateTimeString(), _end.GetUTCDateTimeString(),
                        IsAdminBranchSelected,
                        token,
             CultureInfo.CurrentCulture.IetfLanguageTag);
                    }
                    else
                    {
                        url = string.Format("{0}/reports/GetExpenseSummary?businessId={1}&branchId={2}&startDate={3}&endDate={4}&isAdmin={5}&token={6}&culture={7}",
                        Utils.GetServiceUrl(), App.BusinessEntityConfiguration.BusinessId,
                        branchId,
                        _start.GetUTCDateTimeString(), _end.GetUTCDateTimeString(),
                        IsAdminBranchSelected,
                        token,
             CultureInfo.CurrentCulture.IetfLanguageTag);
                    }
                    
                }

                if (IsDetailed)
                {
                    if (SelectedBranch != null && IsFilterSelected)
                    {
                        url = string.Format("{0}/reports/GetExpenseDetailed?businessId={1}&branchId={2}&startDate={3}&endDate={4}&isAdmin={5}&token={6}&culture={7}",
                        Utils.GetServiceUrl(), App.BusinessEntityConfiguration.BusinessId,
                        SelectedBranch.BranchId,
                        _start.GetUTCDateTimeString(), _end.GetUTCDateTimeString(),
                        IsAdminBranchSelected,
                        token,
             CultureInfo.CurrentCulture.IetfLanguageTag);
                    }
                    else
                    {
                        url = string.Format("{0}/reports/GetExpenseDetailed?businessId={1}&branchId={2}&startDate={3}&endDate={4}&isAdmin={5}&token={6}&culture={7}",
                            Utils.GetServiceUrl(), App.BusinessEntityConfiguration.BusinessId,
                            branchId, _start.GetUTCDateTimeString(), _end.GetUTCDateTimeString(),
                            IsAdminBranchSelected,
                            token,
                            CultureInfo.CurrentCulture.IetfLanguageTag);
                    }
                }

                // The Summary flag travels with the URL so the web view page knows which kind of
                // report it shows.
                await NavigationService.NavigateAsync("WebViewPage", new NavigationParameters
                {
                    { "Url", url },
                    { "Summary", IsSummary }
                });
            }
            catch (Exception ex)
            {
                // The loading dialog is hidden before the alert so it does not cover the message;
                // finally hides it again, which is harmless.
                UserDialogs.Instance.HideLoading();

                // When online, the error is logged to App Center Crashes and its message is shown.
                // When offline, a fixed no-internet alert is shown instead.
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
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        void DisplayDateSelector()
        {
            // Opening the selector discards the old range, so the next tap always starts a new
            // range through the default-start branch of DateSelected. Only a complete range is
            // kept to restore, so opening the selector again while it is open keeps the one in use.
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

        void CloseDateSelector()
        {
            // Closing without finishing brings back the range in place before the selector
            // opened, so the dates sent stay with the last SelectedDateRange text.
            if (_start == new DateTime() || _end == new DateTime())
            {
                _start = _previousStart;
                _end = _previousEnd;
            }

            ShowDateSelector = false;
        }

        async void DateSelected()
        {
            CanNavigate = false;

            try
            {
                // A tap starts a new range when no start is set or the date is before the start.
                // Example: after opening, tap 10 Mar sets _start to 10 Mar 00:00 and the selector
                // stays open. A tap on 15 Mar then sets _end to 15 Mar 23:59. If the second tap
                // were 5 Mar instead, the old start becomes the end (10 Mar 23:59) and 5 Mar
                // becomes the start.
                if (_start == new DateTime() || SelectedDate.Date < _start)
                {
                    if (_start != new DateTime())
                        _end = _start.Date.AddDays(1).AddMinutes(-1);

                    _start = SelectedDate.Date;
                }
                else
                {
                    _end = SelectedDate.Date.AddDays(1).AddMinutes(-1);
                }

                // The selector closes and the text updates only when both ends are set; after the
                // first tap of a new range it stays open.
                if (_start != new DateTime())
                {
                    if (_end != new DateTime())
                    {
                        ShowDateSelector = false;
                        SelectedDateRange = DateTimeExtensions.GetDateString(_start) + " - " + DateTimeExtensions.GetDateString(_end);

                        // The finally block hides this loading dialog right after it is shown.
                        UserDialogs.Instance.ShowLoading();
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
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Runs through the SetProperty callback of IsDetailed and IsSummary, so IsDetailsFilled is
        /// true whenever at least one report kind is chosen.
        /// </summary>
        void CheckDetailsFilled()
        {
            IsDetailsFilled = IsDetailed || IsSummary;
        }

        #region Properties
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

        /// <summary>
        /// DateSelected uses only the date part of this value and compares it with _start.
        /// </summary>
        public DateTime SelectedDate
        {
            get => _selectedDate;
            set => SetProperty(ref _selectedDate, value);
        }

        public bool IsDetailed
        {
            get => _isDetailed;
            // The callback runs only when the value actually changes, keeping IsDetailsFilled in
            // step.
            set => SetProperty(ref _isDetailed, value, CheckDetailsFilled);
        }

        public bool IsSummary
        {
            get => _isSummary;
            set => SetProperty(ref _isSummary, value, CheckDetailsFilled);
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

        public List<BranchLocation> Branches
        {
            get => _branches;
            set => SetProperty(ref _branches, value);
        }

        /// <summary>
        /// Reset to false in Initialize. When it is true and a branch is selected, both ViewExpense
        /// and SelectEmail use SelectedBranch, and admins are then no longer flagged as
        /// admin-branch requests.
        /// </summary>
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

        /// <summary>
        /// Ignored unless IsFilterSelected is true; a null value falls back to the default branch
        /// id in both actions.
        /// </summary>
        public BranchLocation SelectedBranch
        {
            get => _selectedBranch;
            set => SetProperty(ref _selectedBranch, value);
        }

        #endregion
    }
}
