/*
 * Shows the details of a reservation passed in through navigation: its vehicle type and a list of
 * its additional data as name and description rows. The Close command shuts the popup by clearing
 * the popup stack.
 */
using DevExpress.XamarinForms.Scheduler.Internal;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Reservations
{
    public class ExternalReservationDetailsPageViewModel : ViewModelBase
    {
        private string _vehicleType;
        /// <summary>
        /// Set in Initialize from the "Reservation" navigation parameter; it is read directly, so
        /// the parameter must be present.
        /// </summary>
        private Reservation _reservation;

        public DelegateCommand CommandClose { get; private set; }

        private ObservableCollection<AdditionalDataViewModel> _additionalServiceDetails = new ObservableCollection<AdditionalDataViewModel>();

        public ExternalReservationDetailsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
        }

        public ObservableCollection<AdditionalDataViewModel> AdditionalServiceDetails
        {
            get { return _additionalServiceDetails; }
            set { SetProperty(ref _additionalServiceDetails, value, nameof(AdditionalServiceDetails)); }
        }

        public string VehicleType
        {
            get { return _vehicleType; }
            set { SetProperty(ref _vehicleType, value, nameof(VehicleType)); }
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Initialize reads the parameter and fills the bound properties once, before handing
            // over to the base class.
            _reservation = parameters.GetValue<Reservation>("Reservation");

            VehicleType = _reservation.VehicleType;

            // Each additional data entry becomes one display row, added to the existing collection
            // in source order.
            foreach (var additionalData in _reservation.AdditionalData)
            {
                AdditionalServiceDetails.Add(new AdditionalDataViewModel() { Name = additionalData.Name, Description = additionalData.Description });
            }

            base.Initialize(parameters);
        }

        private async void Close()
        {
            CanNavigate = false;
            // Clears every popup on the stack, not only this one, and CanNavigate blocks a second
            // tap until that finishes.
            await NavigationService.ClearPopupStackAsync();
            CanNavigate = true;
        }
    }


    /// <summary>
    /// A display row whose auto-properties raise no change notifications, so values are set once
    /// when the row is created.
    /// </summary>
    public class AdditionalDataViewModel : BindableBase
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

}
