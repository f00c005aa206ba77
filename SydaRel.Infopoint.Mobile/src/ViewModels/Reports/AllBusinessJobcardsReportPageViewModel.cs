/*
 * Backs a report page that shows job cards for a chosen date range, either as report HTML in an
 * in-page web view or as the same report opened in the device browser. A date range is picked with
 * two taps in a selector: DisplayDateSelector clears the range, DateSelected builds it, and
 * CloseDateSelector restores the last complete range if the user leaves early. Once both ends are
 * set, GenerateAllJobcardsReport picks a visit status from the All, PaymentPending and InProgress
 * flags and fetches the HTML through GetWebContent. Each command is gated on CanNavigate, which
 * the async methods turn off while they work.
 */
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
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reports
{
    public class AllBusinessJobcardsReportPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Range bounds sent with each report request; the default DateTime value marks an end as
        /// not yet picked.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// Last complete range, kept so CloseDateSelector can put it back when the selector closes
        /// with only one end picked.
        /// </summary>
        private DateTime _previousStart;
        private DateTime _previousEnd;
        private DateTime _maxDate;
        private DateTime _selectedDate;
        private string _selectedDateRange;
        private string _webContent;
        private bool _isWebviewVisible;
        private bool _showDateSelector;
        /// <summary>
        /// Report filters, checked in the order All, PaymentPending, InProgress by
        /// GenerateAllJobcardsReport and OpenInBrowser.
        /// </summary>
        private bool _all;
        private bool _paymentPending;
        private bool _inProgress;

        /// <summary>
        /// Set by the view so it can reset its own selector display; it is invoked only if
        /// something has been assigned.
        /// </summary>
        public Action ClearDateRange { get; set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand CommandDisplayReport { get; private set; }
        public DelegateCommand CommandOpenBrowser { get; set; }

        public AllBusinessJobcardsReportPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Every command is disabled while CanNavigate is false, which stops a second tap while
            // a report is loading.
            CommandDateSelected = new DelegateCommand(DateSelected).ObservesCanExecute(() => CanNavigate);
            CommandCloseDateSelector = new DelegateCommand(CloseDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayDateSelector = new DelegateCommand(DisplayDateSelector).ObservesCanExecute(() => CanNavigate);
            CommandDisplayReport = new DelegateCommand(GenerateAllJobcardsReport).ObservesCanExecute(() => CanNavigate);
            CommandOpenBrowser = new DelegateCommand(OpenInBrowser).ObservesCanExecute(() => CanNavigate);
        }

        public string SelectedDateRange
        {
            get { return _selectedDateRange; }
            set { SetProperty(ref _selectedDateRange, value, nameof(SelectedDateRange)); }
        }
        public string WebContent
        {
            get { return _webContent; }
            set { SetProperty(ref _webContent, value, nameof(WebContent)); }
        }

        public bool IsWebviewVisible
        {
            get { return _isWebviewVisible; }
            set { SetProperty(ref _isWebviewVisible, value, nameof(IsWebviewVisible)); }
        }

        public DateTime SelectedDate
        {
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value, nameof(SelectedDate)); }
        }

        public DateTime MaxDate
        {
            get { return _maxDate; }
            set { SetProperty(ref _maxDate, value, nameof(MaxDate)); }
        }

        public bool ShowDateSelector
        {
            get { return _showDateSelector; }
            set { SetProperty(ref _showDateSelector, value, nameof(ShowDateSelector)); }
        }

        public bool All
        {
            get { return _all; }
            set { SetProperty(ref _all, value, nameof(All)); }
        }

        public bool PaymentPending
        {
            get { return _paymentPending; }
            set { SetProperty(ref _paymentPending, value, nameof(PaymentPending)); }
        }

        public bool InProgress
        {
            get { return _inProgress; }
            set { SetProperty(ref _inProgress, value, nameof(InProgress)); }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The starting range comes from Utils, while the label below shows today's date at
            // both ends.
            _start = Utils.GetStartDate();
            _end = Utils.GetEndDate();
            SelectedDateRange = $"{DateTime.Now.GetDateString()} - {DateTime.Now.GetDateString()}";
            ShowDateSelector = false;
            MaxDate = Utils.GetStartDate();
            // All starts on, so the first report asks for every status.
            All = true;

            base.Initialize(parameters);
        }

        private void DisplayDateSelector()
        {
            // Only a complete range is kept to restore, so opening the selector again while it
            // is open keeps the one in use.
            if (_start != new DateTime() && _end != new DateTime())
            {
                _previousStart = _start;
                _previousEnd = _end;
            }
            // Both ends are cleared so the next two taps in DateSelected build a new range from
            // scratch.
            _start = new DateTime();
            _end = new DateTime();
            ClearDateRange?.Invoke();
            ShowDateSelector = true;
        }

        private void CloseDateSelector()
        {
            // Only one end picked means the range is incomplete, so the previous complete range
            // comes back rather than a half-set one.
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
                // The first tap, or any tap earlier than the current start, sets the start; a
                // later tap sets the end.
                if (_start == new DateTime() || SelectedDate.Date < _start)
                {
                    // When the earlier day comes second, the first pick becomes the end at 23:59
                    // of its day: picking the 10th then the 7th gives 7th 00:00 to 10th 23:59.
                    if(_start != new DateTime())
                        _end = _start.Date.AddDays(1).AddMinutes(-1);

                    _start = SelectedDate.Date;
                }
                else
                {
                    // The end is the last minute of the chosen day, so that whole day falls inside
                    // the range.
                    _end = SelectedDate.Date.AddDays(1).AddMinutes(-1);
                }

                // The selector closes and the report loads only once both ends are set; after a
                // single tap the selector stays open.
                if (_start != new DateTime())
                {
                    if (_end != new DateTime())
                    {
                        ShowDateSelector = false;
                        SelectedDateRange = $"{_start.GetDateString()} - {_end.GetDateString()}";
                        GenerateAllJobcardsReport();
                    }
                }

            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                // The crash is reported and its message shown only when the device is online;
                // offline, a generic no-internet alert is shown.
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

        private String GetToken()
        {
            // A new token is built from the current UTC time on every call, so each request and
            // browser link carries its own value.
            return Utils.BuildToken($"{DateTime.UtcNow:yyyyMMdd-hhmmss.fffff}-INFOPOINT", 10);
        }

        private async void OpenInBrowser()
        {
            try
            {
                // An empty status asks for all job cards. When All is off, anything other than
                // InProgress falls to Completed, the same status the PaymentPending filter
                // uses.
                var status = All ? string.Empty : InProgress ? VisitStatuses.WorkInProgress.ToString() : VisitStatuses.Completed.ToString();
                // The browser link carries the same enterprise, range and token values as
                // GetWebContent, plus a status string and a flag asking for the download option.
                await Browser.OpenAsync($"{Utils.GetServiceUrl()}/reports/AllJobcardsReport?enterpriseId={App.BusinessEntityConfiguration.EnterpriseId}&enterpriseCode={App.BusinessEntityConfiguration.EnterpriseCode}&startDate={_start.GetUTCDateTimeString()}&endDate={_end.GetUTCDateTimeString()}&token={GetToken()}&visitStatus={status}&isDownloadVisible=true");
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync("Unable to Open Browser. Please try again. " + ex.Message, AppResources.StringError, AppResources.StringOK);
            }
        }

        private async void GenerateAllJobcardsReport()
        {
            CanNavigate = false;

            // All takes priority over the other flags; the first flag that is set decides the
            // request, and the method returns after it.
            if (All)
            {
                WebContent = await GetWebContent();
                CanNavigate = true;
                return;
            }

            // PaymentPending asks the service for Completed job cards.
            if (PaymentPending)
            {
                WebContent = await GetWebContent(VisitStatuses.Completed.ToString());
                CanNavigate = true;
                return;
            }

            if (InProgress)
            {
                WebContent = await GetWebContent(VisitStatuses.WorkInProgress.ToString());
                CanNavigate = true;
                return;
            }

            // With no flag set, no request is made and WebContent keeps its previous report.
            CanNavigate = true;
        }

        #region Network calls

        private async Task<string> GetWebContent(string status = null)
        {

            // Stays empty when the service returns blank text or the call fails, so the web view
            // is then given an empty string.
            var webcontent = string.Empty;
            try
            {
                UserDialogs.Instance.ShowLoading();

                // The doubled braces leave a literal {0} placeholder in the string passed to
                // PostAsync.
                string endpoint = $"{{0}}/Reports/AllJobcardsReport";
                // A null status, the default for the All case, goes into the request as is; both
                // range ends are converted to UTC first.
                var request = new AllJobcardsReportRequest { EnterpriseId = App.BusinessEntityConfiguration.EnterpriseId, EnterpriseCode = App.BusinessEntityConfiguration.EnterpriseCode, Status = status, StartDT = _start.ToUniversalTime(), EndDT = _end.ToUniversalTime(), Token = GetToken() };

                var result = await ServiceClient.PostAsync<AllJobcardsReportRequest, string>(MethodOperations.Post, "Post", endpoint, request, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (!string.IsNullOrWhiteSpace(result))
                {
                    webcontent = result;
                }

            }
            catch (Exception e)
            {
                // The loading indicator is hidden here too, because a failure skips the
                // HideLoading call in the try block.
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
                // CanNavigate is turned back on even after a failure, so the commands work again.
                CanNavigate = true;
            }

            return webcontent;
        }

        #endregion Network calls
    }
}
