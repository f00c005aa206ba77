/*
 * Lists the vehicles of a customer pass that suit the branch, then starts either a check-out or a
 * vehicle check-in for the one tapped. Initialize stores the pass and the FromSelectCheckout flag
 * from the navigation parameters. OnNavigatedTo rebuilds Vehicles from that pass, and when a later
 * page goes back here carrying one of several flags, it passes control further back. SelectVehicle
 * uses the stored pass and flag to pick the next page, and CanNavigate keeps selections from
 * overlapping.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
	public class VehiclesPageViewModel : ViewModelBase
	{
        private CustomerPass _pass;
        private bool _fromSelectCheckout;

        private ObservableCollection<VehicleDetailViewModel> _vehicles = new ObservableCollection<VehicleDetailViewModel>();

        public DelegateCommand<VehicleDetailViewModel> CommandSelectVehicle { get; private set; }
        public VehiclesPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
			: base(navigationService, serviceClient, storageClient)
		{
            CommandSelectVehicle = new DelegateCommand<VehicleDetailViewModel>(SelectVehicle).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Stored because SelectVehicle needs them later; a missing FromSelectCheckout key
            // reads as false, which leads to the check-in path.
            _pass = parameters.GetValue<CustomerViewModel>("Pass");
            _fromSelectCheckout = parameters.GetValue<bool>("FromSelectCheckout");
            base.Initialize(parameters);
        }
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {

            try
            {
                // Disables selection while the list is built; the finally block hides the loading
                // dialog and re-enables selection even if building throws.
                CanNavigate = false;
                UserDialogs.Instance.ShowLoading();
                // Without a pass the existing list is left as it is.
                if (_pass != null)
                { 
                    Vehicles = new ObservableCollection<VehicleDetailViewModel>();
                    // A Cycles branch shows only cycle vehicles; any other branch shows every
                    // vehicle that is not a cycle.
                    var vhs = App.Branch.VehicleType != VehicleTypes.Cycles 
                        ? _pass.VehicleDetails.Where(v => v.VehicleType != VehicleTypes.Cycles).ToList()
                        : _pass.VehicleDetails.Where(v => v.VehicleType == VehicleTypes.Cycles).ToList();
                    // Each vehicle is paired with a fresh VehicleDetailViewModel through
                    // Utils.Copy, so the list holds view models.
                    foreach (var vd in vhs)
                    {
                        var selectVehicle = new VehicleDetailViewModel();
                        Utils.Copy(vd, selectVehicle);
                        Vehicles.Add(selectVehicle);
                    }
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }

            // These flags arrive when a later page goes back here, and this page then goes back
            // again. FromJobcard and SentBackFromReceiptOptions are forwarded so the previous page
            // can react in turn; Booked goes back without parameters.
            if (parameters.GetValue<bool>("FromJobcard"))
            {
                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    { "FromJobcard", true }
                });
                
            }

            if (parameters.GetValue<bool>("SentBackFromReceiptOptions"))
            {
                await NavigationService.GoBackAsync(new NavigationParameters
                {
                    { "SentBackFromReceiptOptions", true }
                });
            }

            if (parameters.GetValue<bool>("Booked"))
            {
                await NavigationService.GoBackAsync();
            }
            base.OnNavigatedTo(parameters);
        }

        private async void SelectVehicle(VehicleDetailViewModel selectedVehicle)
        {
            // Returns at once while another navigation is in progress.
            if(CanNavigate)
            {
                try
                {
                    CanNavigate = false;

                    if (selectedVehicle != null)
                    {
                        var viewModel = new CustomerViewModel(_pass);
                        // When this page was opened to choose a vehicle for check-out, the
                        // selection goes to CheckOutPage together with that flag.
                        if (_fromSelectCheckout)
                        {
                            await NavigationService.NavigateAsync("CheckOutPage", new NavigationParameters
                                {
                                    { "Pass", viewModel },
                                    { "FromSelectCheckout", _fromSelectCheckout },
                                    { "VehicleDetails", selectedVehicle }
                                });
                        }
                        else
                        {
                            // For a check-in, a vehicle number with conflicting job cards needs
                            // confirmation; cancelling returns, and the finally block still
                            // restores CanNavigate.
                            if (await Helpers.AutomobileHelperMethods.CheckConflictingsJobcards(ServiceClient, selectedVehicle.Number))
                            {
                                var message = string.Format(AppMessages.ConfirmJobCard, selectedVehicle.Number);
                                if (!await UserDialogs.Instance.ConfirmAsync(message, AppResources.StringConfirm, AppResources.StringOK, AppResources.StringCancel))
                                {
                                    return;
                                }
                            }
                            // Phones get AutomobileCheckInPage; other idioms get the tab page with
                            // the same parameters.
                            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                            {
                                await NavigationService.NavigateAsync("AutomobileCheckInPage", new NavigationParameters
                                {
                                    { "Pass", viewModel },
                                    { "SelectedVehicle", selectedVehicle }
                                });
                            }
                            else
                            {
                                await NavigationService.NavigateAsync("AutomobileCheckInPageTab", new NavigationParameters
                                {
                                   { "Pass", viewModel },
                                   { "SelectedVehicle", selectedVehicle }
                                });
                            }
                        }
                    }
                }
                finally
                {
                    CanNavigate = true;
                }
            }
            
        }

        public ObservableCollection<VehicleDetailViewModel> Vehicles
        {
            get { return _vehicles; }
            set { SetProperty(ref _vehicles, value); }
        }
    }
}
