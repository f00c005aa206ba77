/*
 * Shows and manages a searchable customer list, with actions to add, edit, delete, view visits,
 * view AMC plans and check out a customer. Search results, delete responses, navigation parameters
 * and, on tablets, MessagingCenter messages all replace or merge into the private pass list
 * _customerList. LoadList then rebuilds the bound Customers collection from that list. Each
 * command sets CanNavigate to false while it navigates or talks to the service and back to true
 * afterwards, and the commands observe CanNavigate so they are disabled in between.
 * FromAutomobileCheckIn, read in Initialize, chooses both the row layout and whether pages open
 * directly or through MainNavPage on tablets.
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
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class CustomersPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Backs IsRefreshing: true only while Search is waiting on the server, so the list's
        /// refresh indicator follows the request.
        /// </summary>
        bool _isRefreshing;
        /// <summary>
        /// Backs FromAutomobileCheckIn; set once per navigation from the "FromAutomobileCheckIn"
        /// parameter in Initialize.
        /// </summary>
        bool _fromAutoMobileCheckin;

        string _searchText;
        string _searchPlaceHolder;
        /// <summary>
        /// The collection the page binds to; LoadList clears and refills this same instance rather
        /// than assigning a new one.
        /// </summary>
        ObservableCollection<CustomerViewModel> _customers = new ObservableCollection<CustomerViewModel>();

        /// <summary>
        /// Source of truth for the displayed rows; null until a search, a delete response, a
        /// navigation parameter or a tablet message supplies passes.
        /// </summary>
        System.Collections.Generic.List<CustomerPass> _customerList;
        double _rowHeight;

        /// <summary>
        /// Static, so the flag is shared by every instance of this view model; Init and a
        /// successful Search set it to true.
        /// </summary>
        public static bool Initialized { get; set; }

        #region commands
        public DelegateCommand CommandSearch { get; private set; }
        public DelegateCommand CommandRefresh { get; private set; }
        public DelegateCommand CommandNewCustomer { get; private set; }
        public DelegateCommand<CustomerViewModel> CommandEdit { get; private set; }
        public DelegateCommand<CustomerViewModel> CommandDelete { get; private set; }
        public DelegateCommand<CustomerViewModel> CommandVisits { get; private set; }
        public DelegateCommand<CustomerViewModel> CommandCheckOut { get; private set; }
        public DelegateCommand<CustomerViewModel> CommandViewCustomerAMCPlan { get; private set; }
        #endregion

        public CustomersPageViewModel(INavigationService navigationService
                                      , IServiceClient serviceClient
                                      , IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            #region create commands
            // ObservesCanExecute makes Prism re-query CanExecute whenever CanNavigate changes, so
            // all eight commands are disabled together while one of them runs.
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandNewCustomer = new DelegateCommand(NewCustomer).ObservesCanExecute(() => CanNavigate);
            CommandEdit = new DelegateCommand<CustomerViewModel>(EditCustomer).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand<CustomerViewModel>(DeleteCustomer).ObservesCanExecute(() => CanNavigate);
            CommandVisits = new DelegateCommand<CustomerViewModel>(Visits).ObservesCanExecute(() => CanNavigate);
            CommandCheckOut = new DelegateCommand<CustomerViewModel>(CheckOut).ObservesCanExecute(() => CanNavigate);
            CommandViewCustomerAMCPlan = new DelegateCommand<CustomerViewModel>(ViewCustomerAMCPlan).ObservesCanExecute(() => CanNavigate);
            #endregion

            // Only tablets listen for list updates sent through MessagingCenter; phones and
            // desktops receive updated passes through OnNavigatedTo instead.
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                // Subscriptions are keyed on the shared LocalSettings.DummyObject rather than on
                // this instance, so unsubscribing first stops a second view model from adding a
                // second handler for the same message.
                MessagingCenter.Unsubscribe<object, CustomerPass>(LocalSettings.DummyObject, "RefreshCustomer");
                MessagingCenter.Subscribe<object, CustomerPass>(LocalSettings.DummyObject, "RefreshCustomer", (vm, pass) =>
                {
                    // The handler may run off the UI thread, and it touches navigation and the
                    // bound collection, so the work is marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Returns the tablet to its main page before the list is updated, even
                        // when the message carries a null pass.
                        await NavigationService.NavigateAsync("MainNavPage/MainTabletPage");

                        if (pass != null)
                        {
                            if (_customerList != null)
                            {
                                // Replaces any existing entry with the same Id, so a pass that
                                // already exists is updated rather than duplicated.
                                _customerList.RemoveAll(c => c.Id == pass.Id);
                            }
                            else
                            {
                                _customerList = new System.Collections.Generic.List<CustomerPass>();
                            }

                            _customerList.Add(pass);

                            LoadList();
                        }
                    });
                });

                MessagingCenter.Unsubscribe<object, System.Collections.Generic.List<CustomerPass>>(LocalSettings.DummyObject, "RefreshCustomers");
                // Unlike RefreshCustomer, this message replaces the whole list instead of merging
                // one pass into it.
                MessagingCenter.Subscribe<object, System.Collections.Generic.List<CustomerPass>>(LocalSettings.DummyObject, "RefreshCustomers", (vm, passes) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await NavigationService.NavigateAsync("MainNavPage/MainTabletPage");

                        if (passes != null)
                        {
                            // ToList copies the received list, so later merges into _customerList
                            // do not change the sender's list.
                            _customerList = passes.ToList();

                            LoadList();
                        }
                    });
                });
            }
        }

        public async override void Initialize(INavigationParameters parameters)
        {
            FromAutomobileCheckIn = parameters.GetValue<bool>("FromAutomobileCheckIn");
            // Compact rows of 130 are used on desktop, or on a tablet opened from automobile
            // check-in; every other case gets 230. For example, a phone gives 230, and a tablet
            // without the check-in flag also gives 230.
            RowHeight = ((DeviceInfo.Idiom == DeviceIdiom.Tablet && FromAutomobileCheckIn) || DeviceInfo.Idiom == DeviceIdiom.Desktop) ? 130d : 230d;
            // Automobile businesses can also search by vehicle number, so the placeholder names
            // that option.
            SearchPlaceHolder = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile ? AppResources.StringVehicleNumberOrNameOrPhoneNumber : AppResources.StringNameOrPhoneNumber;
            
            // The page-specific properties are set before the base initialization runs.
            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // An edit or add page can return a single changed pass; it is merged by Id exactly as
            // the tablet RefreshCustomer message does.
            var updatedPass = parameters.GetValue<CustomerPass>("UpdatedPass");
            if (updatedPass != null)
            {
                if (_customerList != null)
                {
                    // For example, a list with Ids 1, 2 and 3 and an updated pass with Id 2
                    // becomes 1, 3 and the new 2; the order does not matter because LoadList sorts
                    // by UserName.
                    _customerList.RemoveAll(c => c.Id == updatedPass.Id);
                }
                else
                {
                    _customerList = new System.Collections.Generic.List<CustomerPass>();
                }

                _customerList.Add(updatedPass);

                LoadList();
            }

            // A full "Passes" list replaces the list. When both parameters are present it
            // overrides the merge above, and LoadList runs twice.
            var passes = parameters.GetValue<System.Collections.Generic.List<CustomerPass>>("Passes");
            if (passes != null)
            {
                _customerList = passes.ToList();

                LoadList();
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// On tablets, calls SetSelection on every selected row and then returns to the main tablet
        /// page; on every device it marks the page as initialized.
        /// </summary>
        public async void Init()
        {
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                foreach (var selectedCustomer in Customers.Where(c => c.Selected))
                {
                    selectedCustomer.SetSelection();
                }

                await NavigationService.NavigateAsync("MainNavPage/MainTabletPage");
            }

            Initialized = true;
        }

        private async void NewCustomer()
        {
            // A missing tier list and a missing default tier are checked separately so that each
            // case gets its own message; a customer can only be created when a default tier
            // exists.
            if (!App.BusinessEntityConfiguration.Tiers.Any())
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.TiersNotSetup, AppResources.StringInfo, AppResources.StringOK);
                return;
            }

            if (!App.BusinessEntityConfiguration.Tiers.Any(c => c.Default))
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.DefaultTierNotSetup, AppResources.StringInfo, AppResources.StringOK);
                return;
            }

            CanNavigate = false;
            if (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                // Passes on the trimmed search text; SearchText can be null, and the
                // null-conditional call then passes null.
                await NavigationService.NavigateAsync("AddCustomerPage", new Prism.Navigation.NavigationParameters { { "SearchText", SearchText?.Trim() } });
            }
            else
            {
                // On a tablet opened from automobile check-in the page is pushed directly;
                // otherwise it is opened through MainNavPage.
                await NavigationService.NavigateAsync(FromAutomobileCheckIn ? "AddCustomerPage" : "MainNavPage/AddCustomerPage", new Prism.Navigation.NavigationParameters { { "SearchText", SearchText?.Trim() } });
            }
            CanNavigate = true;
        }

        private async void EditCustomer(CustomerViewModel customerViewModel)
        {
            CanNavigate = false;

            UserDialogs.Instance.ShowLoading();

            // Loads the full customer record from local storage, using the customer id both times
            // as the arguments of GetAsync. The record is sent to the edit page together with the
            // row's view model.
            var customer = await StorageClient.GetAsync<Customer>(customerViewModel.CustomerId, customerViewModel.CustomerId);
            
            if (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                await NavigationService.NavigateAsync("AddCustomerPage"
                                                      , new Prism.Navigation.NavigationParameters
                                                      {
                                                              { "Customer", customer },
                                                              { "CustomerPass", customerViewModel },
                                                              { "SearchText", SearchText?.Trim() }
                                                      });
            }
            else
            {
                await NavigationService.NavigateAsync(FromAutomobileCheckIn
                                                      ? "AddCustomerPage"
                                                      : "MainNavPage/AddCustomerPage", new Prism.Navigation.NavigationParameters
                                                      {
                                                              { "Customer", customer },
                                                              { "CustomerPass", customerViewModel },
                                                              { "SearchText", SearchText?.Trim() }
                                                      });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Asks for confirmation, posts a delete request and shows the list of passes that the
        /// server returns.
        /// </summary>
        private async void DeleteCustomer(CustomerViewModel customerViewModel)
        {
            try
            {
                CanNavigate = false;
                bool confirmed = await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteCustomer, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo);
                // Returning here still runs the finally block, so a cancelled confirmation
                // re-enables the commands.
                if (!confirmed) return;

                var response = await ServiceClient.PostAsync<CustomerRequest, CustomerResponse>(MethodOperations.Delete, "Post", "{0}/Customer/Delete", new CustomerRequest
                {
                    BusinessId = App.BusinessEntityConfiguration.Id,
                    CustomerId = customerViewModel.CustomerId,
                    Delete = true
                }, LocalSettings.DeviceInfo.Token);

                if (response != null)
                {
                    // The server answers with the remaining passes, so the list is replaced
                    // instead of the deleted row being removed locally.
                    _customerList = response.Passes.ToList();

                    LoadList();
                }
            }
            catch (Exception ex)
            {
                // All failures share one path: with internet access the exception is sent to App
                // Center Crashes and its message is shown; without access an offline alert is
                // shown instead.
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Opens the plan page for the row; when FromAutomobileCheckIn is set the page is pushed
        /// directly on any device.
        /// </summary>
        private async void ViewCustomerAMCPlan(CustomerViewModel customerViewModel)
        {
            CanNavigate = false;
            if (FromAutomobileCheckIn || DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                await NavigationService.NavigateAsync("CustomerAMCPlansPage", new Prism.Navigation.NavigationParameters
                {
                    {"CustomerViewModel", customerViewModel}
                });
            }
            else
            {
                await NavigationService.NavigateAsync("MainNavPage/CustomerAMCPlansPage", new Prism.Navigation.NavigationParameters
                {
                    {"CustomerViewModel", customerViewModel}
                });
            }
            CanNavigate = true;
        }

        /// <summary>
        /// Business customers cannot be checked out and only get an alert. For other customers the
        /// next page depends on the business category, the check-in flag and the device.
        /// </summary>
        private async void CheckOut(CustomerViewModel customerViewModel)
        {
            CanNavigate = false;

            if (!customerViewModel.IsBusiness)
            {
                // Every row is marked selected and passed to SetSelection before the chosen row's
                // SetSelection is called.
                foreach (var c in Customers)
                {
                    c.Selected = true;
                    c.SetSelection();
                }

                customerViewModel.SetSelection();
                
                try
                {
                    if (App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile)
                    {
                        if (FromAutomobileCheckIn)
                        {
                            // From automobile check-in the checkout goes through the job card
                            // flow, so the business must have the "Jobcard" module.
                            if (!SubscriptionHelper.IsModuleAvailable(App.BusinessEntityConfiguration, "Jobcard"))
                            {
                                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcard);
                                // This early return skips the CanNavigate reset at the end of the
                                // method, so the commands are re-enabled here.
                                CanNavigate = true;
                                return;
                            }

                            UserDialogs.Instance.ShowLoading();
                            // Vehicle checks and any further navigation are left to
                            // AutomobileHelperMethods.
                            AutomobileHelperMethods.CheckCustomerVehicles(customerViewModel, NavigationService, false, ServiceClient);
                        }
                        else
                        {
                            if (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
                            {
                                await NavigationService.NavigateAsync("SelectCheckoutOptionsPage", new Prism.Navigation.NavigationParameters { { "Pass", customerViewModel } });
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("MainNavPage/SelectCheckoutOptionsPage", new Prism.Navigation.NavigationParameters { { "Pass", customerViewModel } });
                            }
                        }
                    }
                    else
                    {
                        // Businesses outside the automobile category go straight to the checkout
                        // page.
                        if (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
                        {
                            await NavigationService.NavigateAsync("CheckOutPage", new Prism.Navigation.NavigationParameters { { "Pass", customerViewModel } });
                        }
                        else
                        {
                            await NavigationService.NavigateAsync("MainNavPage/CheckOutPage", new Prism.Navigation.NavigationParameters { { "Pass", customerViewModel } });
                        }
                    }
                }
                finally
                {
                    // Hides the loading indicator on every path through the try block, including
                    // the return after the job card alert.
                    UserDialogs.Instance.HideLoading();
                }
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.CannotBusinessCheckout, AppResources.StringInfo, AppResources.StringOK);
            }

            CanNavigate = true;
        }

        private async void Visits(CustomerViewModel customerViewModel)
        {
            CanNavigate = false;

            UserDialogs.Instance.ShowLoading();

            if (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                await NavigationService.NavigateAsync("VisitsPage"
                                                      , new Prism.Navigation.NavigationParameters
                                                      {
                                                              { "Customer", customerViewModel }
                                                      });
            }
            else
            {
                // The else branch covers every idiom other than phone and desktop.
                // TabletCustomerVisitsView is true only on a tablet not opened from automobile
                // check-in.
                await NavigationService.NavigateAsync(FromAutomobileCheckIn ? "VisitsPage" : "MainNavPage/VisitsPage"
                                                      , new Prism.Navigation.NavigationParameters
                                                      {
                                                              { "Customer", customerViewModel }
                                                              , { "TabletCustomerVisitsView", DeviceInfo.Idiom == DeviceIdiom.Tablet && !FromAutomobileCheckIn }
                                                      });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Pull-to-refresh just repeats the current search, so with an empty search text it does
        /// nothing.
        /// </summary>
        private void Refresh()
        {
            Search();
        }

        /// <summary>
        /// Rebuilds the displayed rows from _customerList sorted by UserName; when the list is
        /// still null the current rows are left as they are.
        /// </summary>
        private void LoadList()
        {
            if (_customerList == null)
            {
                return;
            }

            Customers.Clear();

            foreach (var c in _customerList.OrderBy(e => e.UserName))
            {
                // Detailed rows are shown only on tablets outside automobile check-in; the value
                // is the same for every row.
                bool showDetail = !FromAutomobileCheckIn && DeviceInfo.Idiom == DeviceIdiom.Tablet;

                Customers.Add(new CustomerViewModel(c, showDetail)
                {
                    ReadOnly = false
                });
            }
        }

        /// <summary>
        /// Searches the server with SearchText and shows the returned passes; blank or whitespace
        /// text returns before any request.
        /// </summary>
        public async void Search()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(SearchText))
                    return;

                IsRefreshing = true;

                // GetCustomerSearchResponse comes from the base class; a null response leaves the
                // current list unchanged.
                var customerResponse = await GetCustomerSearchResponse(SearchText);

                if (customerResponse != null)
                {
                    _customerList = customerResponse.PassList.ToList();
                    LoadList();
                }

                // Reached only when the search does not throw, so a failed search does not mark
                // the page initialized.
                Initialized = true;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                // Runs even after the early return for blank text, so the refresh indicator never
                // stays on.
                IsRefreshing = false;
            }
        }

        #region properties
        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        public ObservableCollection<CustomerViewModel> Customers
        {
            get { return _customers; }
            set { SetProperty(ref _customers, value); }
        }

        /// <summary>
        /// Besides the row height, this flag controls tablet routing: when true, pages are pushed
        /// directly instead of through MainNavPage.
        /// </summary>
        public bool FromAutomobileCheckIn 
        { 
            get { return _fromAutoMobileCheckin; }
            set { SetProperty(ref _fromAutoMobileCheckin, value); }
        }

        public string SearchPlaceHolder 
        { 
            get { return _searchPlaceHolder; }
            set { SetProperty(ref _searchPlaceHolder, value); }
        }

        public double RowHeight
        {
            get { return _rowHeight; }
            set { SetProperty(ref _rowHeight, value); }
        }
        #endregion
    }
}
