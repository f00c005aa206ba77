/*
 * Lets the user pick a date range and open the current branch's sales statement in the browser,
 * either as a transaction listing or as a summary. The range is picked as in the staff report:
 * DisplayDateSelector saves the last complete range and clears _start and _end, DateSelected taps
 * fill the start and then the end, and CloseDateSelector restores the saved range if the pick is
 * unfinished. ViewStatement then builds the report URLs from _start and _end.
 */
using System;
using System.Globalization;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class StatementPageViewModel : ViewModelBase
    {
        #region -- Public properties --

        /// <summary>
        /// Set by the view and called when the selector opens, so the calendar clears its
        /// highlighted range.
        /// </summary>
        public Action ClearDateRange { get; set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand CommandViewStatement { get; private set; }

        #endregion
        #region -- Private helpers --

        private bool _showDateSelector;
        private bool _isTransactional;
        private bool _isSummary;

        private string _selectedDateRange;

        /// <summary>
        /// default(DateTime) in _start or _end means that end of the range is not picked yet.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        private DateTime _selectedDate;
        private DateTime _maxDate;
        /// <summary>
        /// The last complete range, restored when the selector closes with a range half picked.
        /// </summary>
        private DateTime _previousStart;
        private DateTime _previousEnd;
        #endregion
        #region -- Constructor --
        public StatementPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandViewStatement = new DelegateCommand(ViewStatement).ObservesCanExecute(() => CanNavigate);
        }
        #endregion
        #region -- Overrides --
        /// <summary>
        /// Starts with a one-day range from Utils.GetStartDate to one second before the next
        /// midnight. Calendar picks instead end at 23:59, a minute earlier.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            _start = Utils.GetStartDate();
            _end = _start.Date.AddDays(1).AddSeconds(-1);
            SelectedDateRange = $"{_start.GetDateString()} - {_end.GetDateString()}";

            MaxDate = Utils.GetStartDate();

            // The transaction listing is the default statement; IsSummary stays false.
            IsTransactional = true;

            base.Initialize(parameters);
        }
        #endregion
        #region -- Private helpers --

        /// <summary>
        /// Both URLs share one token. With both flags set, two pages open in turn; with neither,
        /// nothing opens.
        /// </summary>
        private async void ViewStatement()
        {
            var token = Utils.BuildToken($"{string.Format("{0:yyyyMMdd-hhmmss.fffff}", DateTime.UtcNow)}-INFOPOINT", 10);
            if (IsTransactional)
            {
                // The branch is always App.Branch, and both dates go out as UTC with milliseconds.
                await Browser.OpenAsync($"{Utils.GetServiceUrl()}/reports/GetSalesTransaction?businessId={App.BusinessEntityConfiguration.BusinessId}&branchId={App.Branch.BranchId}&startDate={_start.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&endDate={_end.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&token={token}&culture={CultureInfo.CurrentCulture.IetfLanguageTag}");
            }

            if (IsSummary)
            {
                await Browser.OpenAsync($"{Utils.GetServiceUrl()}/reports/GetSalesSummary?businessId={App.BusinessEntityConfiguration.BusinessId}&branchId={App.Branch.BranchId}&startDate={_start.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&endDate={_end.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fff")}&token={token}&culture={CultureInfo.CurrentCulture.IetfLanguageTag}");
            }
        }

        /// <summary>
        /// Resets the range so the next DateSelected tap starts a new one.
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
        /// A pick left without an end, or with no tap at all, is replaced by the saved range.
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
        /// The first tap sets _start to midnight of its day. A tap on or after _start sets _end to
        /// 23:59 of its day. A tap before _start makes the old start day the end and the tapped day
        /// the start. For example, tapping the 12th and then the 3rd gives the 3rd at 00:00 to the
        /// 12th at 23:59.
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
                    // The loading dialog is hidden again by the finally block as this method ends.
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
        /// <summary>
        /// IsTransactional and IsSummary are separate flags, so ViewStatement opens each report
        /// whose own flag is true.
        /// </summary>
        public bool IsTransactional
        {
            get { return _isTransactional; }
            set { SetProperty(ref _isTransactional, value); }
        }
        public bool IsSummary
        {
            get { return _isSummary; }
            set { SetProperty(ref _isSummary, value); }
        }
        #endregion
    }
}
