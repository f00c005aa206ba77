/*
 * Lets the user choose between checking out a customer pass and starting an automobile check-in,
 * and sends each choice to the right page. Checkout looks at the business category and the branch
 * vehicle type to decide between three routes: hand a single matching vehicle to the checkout
 * page, send the user to pick among several vehicles, or check out with no vehicle. Both commands
 * clear CanNavigate while they run and set it again afterwards, so their buttons stay disabled
 * through dialogs and navigation. The pass arrives under "Pass" in Initialize and is forwarded
 * unchanged to every later page.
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
using Prism.Services.Dialogs;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace SydaRel.Infopoint.Mobile.ViewModels.Customers
{
    public class SelectCheckoutOptionsPageViewModel : ViewModelBase
    {
        bool _isFourWheeler;
        IDialogService _dialogService;
        private CustomerViewModel pass;

        public SelectCheckoutOptionsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient, IDialogService dialogService)
            : base(navigationService, serviceClient, storageClient)
        {
            _dialogService = dialogService;
            // ObservesCanExecute ties each command to CanNavigate, so setting CanNavigate to false
            // disables the buttons while a flow is running.
            CommandAutomobileCheckIn = new DelegateCommand(AutomobileCheckIn)
                .ObservesCanExecute(() => CanNavigate);

            CommandCheckout = new DelegateCommand(Checkout)
                .ObservesCanExecute(() => CanNavigate);
        }


        public DelegateCommand CommandAutomobileCheckIn { get; private set; }
        public DelegateCommand CommandCheckout { get; private set; }


        public bool IsFourWheeler
        {
            get => _isFourWheeler;
            set => SetProperty(ref _isFourWheeler, value);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Any vehicle type other than TwoWheeler, including Both, counts as four-wheeler.
            IsFourWheeler = App.Branch.VehicleType != VehicleTypes.TwoWheeler;
            pass = parameters.GetValue<CustomerViewModel>("Pass");
            base.Initialize(parameters);
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // When a later page comes back here with this flag, this page pops itself too, so the
            // user ends up behind it. A missing flag reads as false.
            var sentBackFromReceiptOptions = parameters.GetValue<bool>("SentBackFromReceiptOptions");
            if (sentBackFromReceiptOptions)
            {
                await NavigationService.GoBackAsync();
            }
            base.Initialize(parameters);
        }

        async Task NavigateToCheckout(VehicleDetails vehicleDetail = null)
        {
            await NavigationService.NavigateAsync(nameof(Views.CheckOutPage), new NavigationParameters()
                 {
                     { "Pass", pass },
                     { "FromSelectCheckout", true },
                     { "VehicleDetails", vehicleDetail }
                 });
        }


        async void Checkout()
        {
            CanNavigate = false;
            if (App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile)
            {
                if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSelectVehicle, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    // A branch that serves Both types checks for four-wheelers, and any other type
                    // is used as is. For example, Both becomes FourWheeler and TwoWheeler stays
                    // TwoWheeler.
                    var branchVehicleType = App.Branch.VehicleType == VehicleTypes.Both
                                                        ? VehicleTypes.FourWheeler
                                                        : App.Branch.VehicleType;
                    // If the pass has no vehicle of that type, an alert is shown and the commands
                    // are enabled again before returning early.
                    if (!pass.VehicleDetails.Any(c => c.VehicleType == branchVehicleType))
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorAddVehicle, AppResources.StringError, AppResources.StringOK);
                        CanNavigate = true;
                        return;
                    }
                    else if (pass.VehicleDetails.Where(c => c.VehicleType == branchVehicleType).Count() == 1)
                    {
                        await NavigateToCheckout(pass.VehicleDetails.Where(c => c.VehicleType == branchVehicleType).FirstOrDefault());
                    }
                    else
                    {
                        await NavigationService.NavigateAsync(nameof(Views.VehiclesPage), new NavigationParameters
                        {
                            { "Pass", pass },
                            { "FromSelectCheckout", true },
                        });
                    }
                }
                else
                {
                    // If the user declines the vehicle confirmation, checkout still goes ahead,
                    // only without vehicle details.
                    await NavigateToCheckout();
                }
            }
            else
            {
                await NavigateToCheckout();
            }
            CanNavigate = true;
        }

        async void AutomobileCheckIn()
        {
            CanNavigate = false;
            // Check-in needs the "Jobcard" module in the business configuration. Without it the
            // user gets an error and the command is enabled again.
            if (!SubscriptionHelper.IsModuleAvailable(App.BusinessEntityConfiguration, "Jobcard"))
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(AppMessages.ErrorJobcard);
                CanNavigate = true;
                return;
            }

            // The vehicle check and any navigation after it are left to the helper, which receives
            // the pass and this page's navigation and service clients.
            AutomobileHelperMethods.CheckCustomerVehicles(pass, NavigationService, true,ServiceClient);

            CanNavigate = true;
        }
    }
}
