/*
 * Shows the AMC plans bought for one customer's vehicles, each plan paired with its vehicle.
 * Initialize takes the customer from the navigation parameters and posts the customer's Id to the
 * GetAllCustomerAMCPlans endpoint. It then keeps only plans whose VehicleNumber matches one of the
 * customer's vehicles. Selecting a pair opens CustomerBenefitsPage with it. A failed fetch shows
 * an alert and yields an empty list, so the page then shows no plans.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.AMC;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    public class CustomerAMCPlansPageViewModel : ViewModelBase
    {
        public DelegateCommand<CustomerAMCPlanViewModel> CommandViewPlanDetails { get; set; }

        private CustomerViewModel _customerViewModel;
        private ObservableCollection<CustomerAMCPlanViewModel> _customerAMCPlans = new ObservableCollection<CustomerAMCPlanViewModel>();

        public CustomerAMCPlansPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            CommandViewPlanDetails = new DelegateCommand<CustomerAMCPlanViewModel>(ViewPlanDetails).ObservesCanExecute(() => CanNavigate);
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            // The caller must pass "CustomerViewModel"; the fetch and the vehicle loop below use
            // it without a null check.
            _customerViewModel = parameters.GetValue<CustomerViewModel>("CustomerViewModel");

            // Initialize is async void, so base.Initialize runs only after the fetch returns.
            // Fetch errors are handled inside and come back as an empty list.
            var customerAMCPlans = await GetCustomerAMCPlansAsync();


            CustomerAMCPlans.Clear();

            // The outer loop runs over vehicles, so results are grouped in the customer's vehicle
            // order, with the server's order kept within each vehicle. For vehicles A and B and
            // plans for B, A and C, the list becomes A's plan then B's plan, and C's plan is
            // dropped because it matches no vehicle.
            foreach(var vehicle in _customerViewModel.VehicleDetails)
            {
                foreach(var customerAMCPlan in customerAMCPlans)
                {
                    if (customerAMCPlan.VehicleNumber == vehicle.Number)
                        CustomerAMCPlans.Add(new CustomerAMCPlanViewModel(customerAMCPlan, vehicle));
                }
            }

            base.Initialize(parameters);

        }
        /// <summary>
        /// Returns an empty list, never null, when the call fails or the response is null.
        /// </summary>
        private async Task<List<CustomerAMCPlan>> GetCustomerAMCPlansAsync()
        {
            var customerAMCPlans = new List<CustomerAMCPlan>();
            try
            {
                UserDialogs.Instance.ShowLoading();
                // The customer is sent by its StorageBase Id, and the device token from
                // LocalSettings goes with the request.
                var getCustomerAMCPlansResult = await ServiceClient.PostAsync<GetCustomerAMCPlansRequest, List<CustomerAMCPlan>>(MethodOperations.Post,
                                                                                                                           "Post",
                                                                                                                           "{0}/AMC/GetAllCustomerAMCPlans",
                                                                                                                                new GetCustomerAMCPlansRequest() { PassId = ((StorageBase)_customerViewModel).Id },
                                                                                                                                           LocalSettings.DeviceInfo.Token);
                // The loading dialog is hidden here on success and in the catch block on failure,
                // so it closes on both paths.
                UserDialogs.Instance.HideLoading();

                if (getCustomerAMCPlansResult != null)
                    customerAMCPlans = getCustomerAMCPlansResult;
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // When the device has internet, the exception is reported to App Center Crashes
                // and its message is shown. Otherwise a generic offline message is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            return customerAMCPlans;
        }
        /// <summary>
        /// The whole pair view model is passed, and the benefits page reads both the plan and the
        /// vehicle from it.
        /// </summary>
        private async void ViewPlanDetails(CustomerAMCPlanViewModel customerAMCPlanViewModel)
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync(nameof(CustomerBenefitsPage),
                                                        new NavigationParameters
                                                        {
                                                               { "CustomerAMCPlanViewModel", customerAMCPlanViewModel}
                                                        });
            CanNavigate = true;
        }

        public ObservableCollection<CustomerAMCPlanViewModel> CustomerAMCPlans
        {
            get => _customerAMCPlans;
            set => SetProperty(ref _customerAMCPlans, value);
        }
    }
}
