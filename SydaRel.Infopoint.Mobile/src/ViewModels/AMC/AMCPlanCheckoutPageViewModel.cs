/*
 * Drives a three-step sale of an AMC plan. A search fills Customers, picking a customer fills
 * Vehicles, picking a vehicle fills Plans from locally stored plans, and picking a plan navigates
 * to the payment page. Each pick clears what the later steps showed, so the lists always belong to
 * the current customer and vehicle. All four commands observe CanNavigate, which the async steps
 * switch off while they run.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    /// <summary>
    /// Selling an AMC plan: find the customer, choose the vehicle the plan covers and the plan,
    /// then take the payment on the payment page with the plan as the one item sold.
    /// </summary>
    public class AMCPlanCheckoutPageViewModel : ViewModelBase
    {
        private string _searchText;
        private CustomerViewModel _customer;
        private VehicleDetailViewModel _vehicle;
        private ObservableCollection<CustomerViewModel> _customers = new ObservableCollection<CustomerViewModel>();
        private ObservableCollection<VehicleDetailViewModel> _vehicles = new ObservableCollection<VehicleDetailViewModel>();
        private ObservableCollection<AMCPlanViewModel> _plans = new ObservableCollection<AMCPlanViewModel>();

        public DelegateCommand CommandSearch { get; private set; }
        public DelegateCommand<CustomerViewModel> CommandOnSelectCustomer { get; private set; }
        public DelegateCommand<VehicleDetailViewModel> CommandOnSelectVehicle { get; private set; }
        public DelegateCommand<AMCPlanViewModel> CommandOnSelectPlan { get; private set; }

        public AMCPlanCheckoutPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute re-queries CanExecute whenever CanNavigate changes, so every
            // command is disabled while a search or navigation is in flight, and a second tap does
            // nothing.
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandOnSelectCustomer = new DelegateCommand<CustomerViewModel>(OnSelectCustomer).ObservesCanExecute(() => CanNavigate);
            CommandOnSelectVehicle = new DelegateCommand<VehicleDetailViewModel>(OnSelectVehicle).ObservesCanExecute(() => CanNavigate);
            CommandOnSelectPlan = new DelegateCommand<AMCPlanViewModel>(OnSelectPlan).ObservesCanExecute(() => CanNavigate);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public CustomerViewModel Customer
        {
            get => _customer;
            set => SetProperty(ref _customer, value);
        }

        public VehicleDetailViewModel Vehicle
        {
            get => _vehicle;
            set => SetProperty(ref _vehicle, value);
        }

        public ObservableCollection<CustomerViewModel> Customers
        {
            get => _customers;
            set => SetProperty(ref _customers, value);
        }

        public ObservableCollection<VehicleDetailViewModel> Vehicles
        {
            get => _vehicles;
            set => SetProperty(ref _vehicles, value);
        }

        /// <summary>
        /// The active plans offered at this branch, once a vehicle is chosen.
        /// </summary>
        public ObservableCollection<AMCPlanViewModel> Plans
        {
            get => _plans;
            set => SetProperty(ref _plans, value);
        }

        /// <summary>
        /// Runs as async void from the command. A blank search text skips the call, and a null
        /// response keeps the previous list instead of clearing it.
        /// </summary>
        private async void Search()
        {
            CanNavigate = false;
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                var response = await GetCustomerSearchResponse(SearchText);
                if (response != null)
                {
                    Customers.Clear();
                    foreach (var pass in response.PassList)
                    {
                        Customers.Add(new CustomerViewModel(pass, false));
                    }
                }
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Vehicle and Plans are reset before the new vehicles load, so a plan can never be chosen
        /// for the previous customer's vehicle; clearing Customers also hides the search results.
        /// </summary>
        private void OnSelectCustomer(CustomerViewModel customer)
        {
            Customer = customer;
            Vehicle = null;
            Customers.Clear();
            Plans.Clear();
            Vehicles.Clear();
            foreach (var vehicleDetails in customer.VehicleDetails)
            {
                var vehicle = new VehicleDetailViewModel();
                Utils.Copy(vehicleDetails, vehicle);
                Vehicles.Add(vehicle);
            }
        }

        private void OnSelectVehicle(VehicleDetailViewModel vehicle)
        {
            Vehicle = vehicle;
            Plans.Clear();
            // Reads the stored plans each time, offering only active ones whose ApplicableBranches
            // include the current branch's id; an empty list means none apply here.
            foreach (var plan in LocalSettings.AMCPlans.Where(p => p.Active && p.ApplicableBranches.Contains(App.Branch.BranchId)))
            {
                Plans.Add(new AMCPlanViewModel(plan));
            }
        }

        private async void OnSelectPlan(AMCPlanViewModel plan)
        {
            CanNavigate = false;
            // The plan becomes a single service line with quantity 1, so TotalPrice equals Price.
            // TaxAmount is Price times TaxPercent over 100; for example, 1000 at 18 gives 180.
            var planItem = new ServiceItem
            {
                Sequence = 1,
                ProductId = plan.Id,
                ProductCode = plan.Id,
                Description = plan.Name,
                Quantity = 1,
                Cost = plan.Cost,
                Price = plan.Price,
                RetailPrice = plan.Price,
                TotalPrice = plan.Price,
                TaxPercent = plan.TaxPercent,
                TaxAmount = plan.Price * plan.TaxPercent / 100,
                Service = true,
                ServiceItemType = ServiceItemType.Plan
            };
            // "PaymentPage" is the key registered in App, and the parameter names are strings the
            // payment page reads, so renaming one on either side breaks the hand-over. Vehicle is
            // non-null here because Plans only fill after a vehicle is chosen.
            await NavigationService.NavigateAsync("PaymentPage", new NavigationParameters
            {
                { "Pass", Customer },
                { "ServiceItems", new List<ServiceItem> { planItem } },
                { "VehicleDetails", (VehicleDetails)Vehicle },
                { "AMCPurchase", true }
            });
            // Restored only after NavigateAsync completes, so the commands stay disabled during
            // navigation.
            CanNavigate = true;
        }
    }
}
