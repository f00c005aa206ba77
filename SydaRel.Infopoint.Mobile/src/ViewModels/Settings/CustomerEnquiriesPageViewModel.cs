/*
 * A Prism view model that lists customer enquiries for a date range fetched from the business
 * service, and lets the user choose a new range with two taps on a date selector. Initialize sets
 * the starting range, and OnNavigatedTo and the refresh command both load through
 * PopulateCustomerEnquiries, which sends the current _rangeStart/_rangeEnd. DateSelected collects
 * taps into _start and _end, and once both are set copies them into the range fields and reloads.
 * Every command observes CanNavigate, which DateSelected clears while it runs.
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
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class CustomerEnquiriesPageViewModel : Base.ViewModelBase
    {
        private bool _showDateSelector;
        private bool _isRefreshing;
        private string _selectedDateRange;
        /// <summary>
        /// _start and _end hold the selection being built; default(DateTime) means that end has not
        /// been picked yet.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// _rangeStart and _rangeEnd are the bounds actually sent to the service; they change only
        /// in Initialize and when a selection completes.
        /// </summary>
        private DateTime _rangeStart;
        private DateTime _rangeEnd;
        private DateTime _selectedDate;
        private DateTime _maxDate;
        private ObservableCollection<CustomerEnquiry> _enquiries;

        /// <summary>
        /// Supplied from outside and invoked with a null check when the selector opens, so leaving
        /// it unset is harmless.
        /// </summary>
        public Action ClearDateRange { get; set; }
        public DelegateCommand CommandDateSelected { get; private set; }
        public DelegateCommand CommandCloseDateSelector { get; private set; }
        public DelegateCommand CommandDisplayDateSelector { get; private set; }
        public DelegateCommand<CustomerEnquiry> ViewEnquiryCommand { get; private set; }
        public DelegateCommand RefreshEnquiries { get; private set; }

        public CustomerEnquiriesPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute links each command to CanNavigate, so DateSelected setting it
            // false disables all of them until its finally block runs.
            this.CommandDateSelected = new DelegateCommand(this.DateSelected).ObservesCanExecute(() => this.CanNavigate);
            this.CommandCloseDateSelector = new DelegateCommand(this.CloseDateSelector).ObservesCanExecute(() => this.CanNavigate);
            this.CommandDisplayDateSelector = new DelegateCommand(this.DisplayDateSelector).ObservesCanExecute(() => this.CanNavigate);
            this.ViewEnquiryCommand = new DelegateCommand<CustomerEnquiry>(ViewEnquiry).ObservesCanExecute(() => this.CanNavigate);

            _enquiries = new ObservableCollection<CustomerEnquiry>();
            RefreshEnquiries = new DelegateCommand(RefreshEnquiriesData).ObservesCanExecute(() => this.CanNavigate);
        }

        /// <summary>
        /// async void because DelegateCommand needs a void handler; exceptions are caught here so they do not escape.
        /// </summary>
        private async void RefreshEnquiriesData()
        {
            try
            {
                await PopulateCustomerEnquiries();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null);
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
        }

        /// <summary>
        /// A null enquiry is ignored; otherwise it is passed to the detail page under the
        /// "CustomerEnquiry" key.
        /// </summary>
        private async void ViewEnquiry(CustomerEnquiry enquiry)
        {
            if (enquiry != null)
            {
                await NavigationService.NavigateAsync("ViewCustomerEnquiryPage", new NavigationParameters { { "CustomerEnquiry", enquiry } });
            }
        }

        /// <summary>
        /// Loads before calling the base handler; as an async void override, failures are logged
        /// and shown here because they cannot reach a caller.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            try
            {
                await PopulateCustomerEnquiries();
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null);
                await UserDialogs.Instance.AlertAsync(ex.Message);
            }
            base.OnNavigatedTo(parameters);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // _start becomes 1 January of the current local year, but DisplayDateSelector resets
            // it before any selection is made.
            this._start = DateTime.UtcNow;
            this._start = this._start.ToLocalTime();
            this._start = new DateTime(this._start.Year, 1, 1);
            this._end = DateTime.UtcNow;
            // Until a range is picked, the list shows the last week.
            this._rangeStart = Utils.GetStartDate().AddDays(-7).AddMinutes(-1);
            // If Utils.GetStartDate() returns midnight on 10 March, the range runs from 23:59 on 2
            // March to 23:59 on 10 March.
            this._rangeEnd = Utils.GetStartDate().AddDays(1).AddMinutes(-1);
            // This label is built from the current year and today, separately from the range
            // fields.
            this.SelectedDateRange = String.Format("01/01/{0} - {1}", DateTime.Now.Year, DateTime.Now.GetDateString());
            MaxDate = Utils.GetStartDate();
            base.Initialize(parameters);
        }

        /// <summary>
        /// Exceptions are not caught here, so each caller handles them, while the finally block
        /// clears the spinner and IsRefreshing even on failure. A null response leaves Enquiries
        /// unchanged, and a successful one replaces the whole collection through the property
        /// setter.
        /// </summary>
        private async Task PopulateCustomerEnquiries()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                IsRefreshing = true;

                CustomerEnquiryResponse enquiry = await this.ServiceClient.PostAsync<GetCustomerEnquiryRequest, CustomerEnquiryResponse>(
                            MethodOperations.Business,
                            "Post",
                            "{0}/Business/GetCustomerEnquiry",
                            new GetCustomerEnquiryRequest
                            {
                                EndDate = this._rangeEnd,
                                StartDate = this._rangeStart
                            },
                            LocalSettings.DeviceInfo.Token);

                if (enquiry != null)
                {
                    ObservableCollection<CustomerEnquiry> enquiries = new ObservableCollection<CustomerEnquiry>();
                    foreach (var q in enquiry.CustomerEnquiries)
                    {
                        enquiries.Add(q);
                    }
                    Enquiries = enquiries;
                }
            }
            finally
            {
                IsRefreshing = false;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Clearing both ends makes the next tap start a new range.
        /// </summary>
        private void DisplayDateSelector()
        {
            this._start = default(DateTime);
            this._end = default(DateTime);
            this.ClearDateRange?.Invoke();
            this.ShowDateSelector = true;
        }

        /// <summary>
        /// Discards a half-built selection; the range fields are untouched, so the list keeps its
        /// last range.
        /// </summary>
        private void CloseDateSelector()
        {
            this._start = default(DateTime);
            this._end = default(DateTime);
            this.ShowDateSelector = false;
        }

        private async void DateSelected()
        {
            this.CanNavigate = false;
            try
            {
                // A first tap sets only _start. On a second tap earlier than _start, the first
                // date becomes the end at 23:59 and the new tap becomes the start: tapping the
                // 10th and then the 5th gives 5th 00:00 to 10th 23:59.
                if (_start == default(DateTime) || SelectedDate.Date < _start)
                {
                    if (_start != default(DateTime))
                        this._end = this._start.Date.AddDays(1).AddMinutes(-1);

                    this._start = SelectedDate.Date;
                }
                else
                {
                    // A second tap on or after _start ends the range at 23:59 on the tapped day,
                    // so tapping the 5th and then the 10th gives 5th 00:00 to 10th 23:59.
                    this._end = SelectedDate.Date.AddDays(1).AddMinutes(-1);
                }

                // After only one tap _end is still default, so nothing loads and the selector
                // stays open.
                if (_start != default(DateTime) && _end != default(DateTime))
                {
                    this.ShowDateSelector = false;
                    this.SelectedDateRange = $"{_start.GetDateString()} - {_end.GetDateString()}";
                    UserDialogs.Instance.ShowLoading();
                    this._rangeStart = this._start;
                    this._rangeEnd = this._end;
                    await PopulateCustomerEnquiries();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // Errors are logged and their message shown only when internet access is reported;
                // otherwise a generic offline alert is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, null);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    //no internet access
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                // Re-enables every command that observes CanNavigate, whether or not the load
                // succeeded.
                this.CanNavigate = true;
            }
        }


        #region GetSet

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
            get { return _selectedDate; }
            set { SetProperty(ref _selectedDate, value); }
        }

        public ObservableCollection<CustomerEnquiry> Enquiries
        {
            get => _enquiries;
            set => SetProperty(ref _enquiries, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        #endregion
    }
}
