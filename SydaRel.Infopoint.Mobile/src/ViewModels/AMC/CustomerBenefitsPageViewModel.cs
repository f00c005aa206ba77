/*
 * Shows the details and benefits of one customer AMC plan, plus an overlay list of the visits
 * where a benefit was redeemed. Initialize copies the plan name, vehicle, dates and benefits from
 * the CustomerAMCPlanViewModel passed in navigation parameters, and hides the overlay. ViewVisits
 * posts the visit ids of a benefit's redemptions, fills Visits and sets ShowVisits, and
 * CloseVisits hides the overlay again. ViewVisitDetails opens a details page chosen by the visit's
 * type. All three commands observe CanNavigate, which each handler clears while it runs and
 * restores when it finishes.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using SydaRel.Infopoint.Mobile.Views.Customers;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    public class CustomerBenefitsPageViewModel : ViewModelBase
    {
        public DelegateCommand<CustomerBenefitViewModel> CommandViewVisits { get; set; }
        public DelegateCommand<CustomerVisitViewModel> CommandViewVisitDetails { get; set; }
        public DelegateCommand CommandCloseVisits { get; set; }

        private string _vehicleNumber;
        private string _makeModel;
        private string _startDate;
        private string _endDate;
        private string _planName;
        private ObservableCollection<CustomerVisitViewModel> _visits = new ObservableCollection<CustomerVisitViewModel>();
        private bool _showVisits;
        private ObservableCollection<CustomerBenefitViewModel> _customerBenefits = new ObservableCollection<CustomerBenefitViewModel>();

        public CustomerBenefitsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient) 
        {
            CommandViewVisits = new DelegateCommand<CustomerBenefitViewModel>(ViewVisits).ObservesCanExecute(() => CanNavigate);
            CommandViewVisitDetails = new DelegateCommand<CustomerVisitViewModel>(ViewVisitDetails).ObservesCanExecute(() => CanNavigate);
            CommandCloseVisits = new DelegateCommand(CloseVisits).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // If the parameter is missing, the header fields and benefits keep their current
            // values, which are empty on a first visit, but ShowVisits is still reset below.
            var customerAMCPlan = parameters.GetValue<CustomerAMCPlanViewModel>("CustomerAMCPlanViewModel");

            if (customerAMCPlan != null)
            {
                PlanName = customerAMCPlan.CustomerAMCPlan.PlanName;
                VehicleNumber = customerAMCPlan.VehicleDetail.Number;
                // Make and model are joined with a single space; a null part is concatenated as
                // empty text.
                MakeModel = customerAMCPlan.VehicleDetail.Make + " " + customerAMCPlan.VehicleDetail.Model;
                StartDate = customerAMCPlan.StartDate;
                EndDate = customerAMCPlan.EndDate;

                // Clearing first keeps the benefits from being duplicated if Initialize runs
                // again.
                CustomerBenefits.Clear();
                foreach (var benefit in customerAMCPlan.CustomerAMCPlan.Benefits)
                    CustomerBenefits.Add(new CustomerBenefitViewModel(benefit));
            }

            // The visits overlay always starts hidden, whatever state it was left in.
            ShowVisits = false;

            base.Initialize(parameters);
        }

        public ObservableCollection<CustomerBenefitViewModel> CustomerBenefits
        {
            get => _customerBenefits;
            set => SetProperty(ref _customerBenefits, value);
        }
        public string VehicleNumber
        {
            get => _vehicleNumber;
            set => SetProperty(ref _vehicleNumber, value);
        }

        public ObservableCollection<CustomerVisitViewModel> Visits
        {
            get => _visits;
            set => SetProperty(ref _visits, value);
        }

        public bool ShowVisits
        {
            get => _showVisits;
            set => SetProperty(ref _showVisits, value);
        }

        public string MakeModel
        {
            get => _makeModel;
            set => SetProperty(ref _makeModel, value);
        }

        public string StartDate
        {
            get => _startDate;
            set => SetProperty(ref _startDate, value);
        }

        public string EndDate
        {
            get => _endDate;
            set => SetProperty(ref _endDate, value);
        }

        public string PlanName
        {
            get => _planName;
            set => SetProperty(ref _planName, value);
        }

        private async void ViewVisits(CustomerBenefitViewModel customerBenefit)
        {
            CanNavigate = false;
            // A benefit with no redemptions makes no request: the commands are re-enabled and
            // Visits and ShowVisits are left as they were.
            if (!customerBenefit.CustomerBenefit.Redemptions.Any())
            {
                CanNavigate = true;
                return;
            }
            try
            {
                // Old visits are removed before the request, so the list stays empty if the
                // request fails or returns nothing.
                Visits.Clear();
                UserDialogs.Instance.ShowLoading();
                // The request body is the VisitId of each redemption in order; repeated ids are
                // sent as they are.
                var getVisitsResult = await ServiceClient.PostAsync<List<string>, List<CustomerVisit>>(MethodOperations.Post,
                                                                                                       "Post",
                                                                                                       "{0}/AMC/GetCustomerVisitsByRedemptions",
                                                                                                       customerBenefit.CustomerBenefit.Redemptions.Select(r => r.VisitId).ToList(),
                                                                                                                                LocalSettings.DeviceInfo.Token);

                // A null or empty result only closes the loading dialog, so the overlay is not
                // shown. The finally block still re-enables the commands.
                if (getVisitsResult is null || !getVisitsResult.Any())
                {
                    UserDialogs.Instance.HideLoading();
                    return;
                }

                foreach (var visit in getVisitsResult)
                    Visits.Add(new CustomerVisitViewModel(visit) { ShowResend = false});
                // The overlay is shown only after at least one visit has been added.
                ShowVisits = true;

                UserDialogs.Instance.HideLoading();
            }
            catch(Exception ex)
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
                // The finally block runs on every exit from the try, including the early return
                // above, so the commands are never left disabled.
                CanNavigate = true;
            }
        }

        private void CloseVisits()
        {
            // No await comes between clearing and restoring CanNavigate, so the commands end up
            // enabled again straight away.
            CanNavigate = false;
            ShowVisits = false;
            CanNavigate = true;
        }

        private async void ViewVisitDetails(CustomerVisitViewModel customerVisitViewModel)
        {
            CanNavigate = false;

            // Only VehicleVisit and Jobcard navigate, and both pages get the same "Visit"
            // parameter. Any other type opens nothing, and CanNavigate is still restored.
            switch(customerVisitViewModel.VisitType)
            {
                case VisitType.VehicleVisit:
                    await NavigationService.NavigateAsync(nameof(VisitDetailsPage),
                                                            new NavigationParameters
                                                            {
                                                               { "Visit", customerVisitViewModel}
                                                            });
                    break;
                case VisitType.Jobcard:
                    await NavigationService.NavigateAsync(nameof(JobcardDetailsPage),
                                                            new NavigationParameters
                                                            {
                                                               { "Visit", customerVisitViewModel}
                                                            });
                    break;
            }
            CanNavigate = true;
        }
    }
}
