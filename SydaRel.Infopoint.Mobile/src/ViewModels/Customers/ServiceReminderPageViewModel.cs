/*
 * Searches for customer visits whose next service date falls in a chosen range and lists them.
 * Each listed visit can open its details or dial the customer. Both dates start at the current
 * time. Submit checks the range, posts it with the device token to the service reminder endpoint,
 * and replaces the list with the wrapped results. Every command is bound to CanNavigate, which the
 * search and the detail navigation clear while busy. A failed search is logged and shown when the
 * device has internet; otherwise it only shows an offline message.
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
using Xamarin.Essentials;
using Xamarin.Forms;


namespace SydaRel.Infopoint.Mobile.ViewModels.Customers
{
    public class ServiceReminderPageViewModel : ViewModelBase
    {
        DateTime _fromDate;
        DateTime _toDate;
        /// <summary>
        /// Filled with CustomerVisitViewModel wrappers, and a new collection is assigned on every
        /// non-null search result.
        /// </summary>
        ObservableCollection<CustomerVisit> _customerVisits;


        public ServiceReminderPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base (navigationService, serviceClient, storageClient)
        {
            CommandSubmit = new DelegateCommand(DisplayServiceReminder)
                .ObservesCanExecute(() => CanNavigate);

            CommandOpenPhoneDialer = new DelegateCommand<Base.CustomerVisitViewModel>(OpenPhoneDialer)
                .ObservesCanExecute(() => CanNavigate);

            CommandSelected = new DelegateCommand<Base.CustomerVisitViewModel>(VisitDetails)
                .ObservesCanExecute(() => CanNavigate);
        }


        public DateTime FromDate
        {
            get => _fromDate;
            set => SetProperty(ref _fromDate, value);
        }

        public DateTime ToDate
        {
            get => _toDate;
            set => SetProperty(ref _toDate, value);
        }

        public ObservableCollection<CustomerVisit> CustomerVisits
        {
            get => _customerVisits;
            set => SetProperty(ref _customerVisits, value);
        }

        public DelegateCommand CommandSubmit { get; set; }
        public DelegateCommand<CustomerVisitViewModel> CommandOpenPhoneDialer { get; private set; }
        public DelegateCommand<CustomerVisitViewModel> CommandSelected { get; private set; }


        public override void Initialize(INavigationParameters parameters)
        {
            // Only the Date parts are sent to the server, so the time of day set here does not
            // matter.
            FromDate = DateTime.Now;
            ToDate = DateTime.Now;
            base.Initialize(parameters);
        }

        async void DisplayServiceReminder()
        {
            CanNavigate = false;

            try
            {
                // A reversed range shows an alert and returns without a request. The finally block
                // still re-enables the commands.
                if (FromDate > ToDate)
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppMessages.ErrorStartDateShouldNotGreaterThanEndDate, AppResources.StringError, AppResources.StringOK);
                    return;
                }

                UserDialogs.Instance.ShowLoading();
                // The range is stretched to whole local days and then converted to UTC. A search
                // from day D1 to day D2 sends D1 00:00:00 through D2 23:59:59 local time, each
                // shifted to UTC, so visits on the last day are included.
                var result = await ServiceClient.PostAsync<ServiceReminderRequest, ServiceReminderResponse>(MethodOperations.Authorized, 
                                                                                                            "Post", 
                                                                                                            "{0}/Customer/GetServiceReminderByNextServiceDate", 
                                                                                                            new ServiceReminderRequest()
                                                                                                            {
                                                                                                                FromDate = FromDate.Date.ToUniversalTime(),
                                                                                                                ToDate = ToDate.Date.AddDays(1).AddSeconds(-1).ToUniversalTime()
                                                                                                            },
                                                                                                             LocalSettings.DeviceInfo.Token
                                                                                                            );
                // A null result leaves the previous list on screen.
                if (result != null)
                {
                    CustomerVisits = new ObservableCollection<CustomerVisit>();
                    foreach (var visit in result.CustomerVisitsList)
                    {
                        CustomerVisits.Add(new CustomerVisitViewModel(visit));
                    }
                }
            }
            catch (Exception ex)
            {
                // The loading indicator is hidden before any alert so the alert is not covered;
                // the finally block hides it again without harm. With internet access the
                // exception is logged and its message shown, and without access only the offline
                // message appears.
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message);
                    return;
                }
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        async void VisitDetails(CustomerVisitViewModel customerVisitViewModel)
        {
            CanNavigate = false;
            // The selected wrapper is passed under "Visit" to the jobcard details page. The
            // commands stay disabled until the navigation completes.
            await NavigationService.NavigateAsync(nameof(Views.Customers.JobcardDetailsPage), new NavigationParameters { { "Visit", customerVisitViewModel } });
            CanNavigate = true;
        }

        async void OpenPhoneDialer(CustomerVisitViewModel customerVisitViewModel)
        {
            // Desktop devices cannot dial, so the command returns quietly. Entries with a blank
            // mobile number are also ignored.
            if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Desktop) { return; }

            if (!string.IsNullOrWhiteSpace(customerVisitViewModel.CustomerMobileNumber))
            {
                // PhoneDialer.Open can throw, for example when dialing is not supported on the
                // device. Such failures are logged and their message shown instead of crashing the
                // page.
                try
                {
                    PhoneDialer.Open(customerVisitViewModel.CustomerMobileNumber);
                }
                catch (Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message);
                }
            }
        }
    }
}
