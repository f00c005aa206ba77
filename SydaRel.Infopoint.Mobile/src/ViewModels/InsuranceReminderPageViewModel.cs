/*
 * Searches for vehicles whose insurance expires within a chosen date window and turns the results
 * into one bindable row per vehicle. Initialize sets the window to the next month. CommandSearch
 * runs FilterCustomers, which posts the window to the service and rebuilds Vehicles from the
 * reply. CanNavigate both guards the search and turns the command off while a request is running.
 * Each row is an InsuranceDetailViewModel, which decides once, when it is built, whether the
 * customer's mobile number is masked.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels
{
    using Acr.UserDialogs;
    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.Core;
    using SydaRel.Infopoint.Base.Service;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.Resx;
    using SydaRel.Infopoint.Mobile.ViewModels.Base;
    using Prism.Commands;
    using Prism.Navigation;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class InsuranceReminderPageViewModel : ViewModelBase
    {
        private DateTime _startDate;
        private DateTime _endDate;
        private ObservableCollection<InsuranceDetailViewModel> _vehicles;

        public DelegateCommand CommandSearch
        {
            get;
            private set;
        }

        public InsuranceReminderPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute re-evaluates the command whenever CanNavigate changes, so the
            // search button greys out while FilterCustomers has CanNavigate set to false.
            this.CommandSearch = new DelegateCommand(this.FilterCustomers).ObservesCanExecute(() => this.CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // The default window runs from now to one month ahead. AddMonths clamps the day, so on
            // 31 January the end date falls on the last day of February.
            this.StartDate = DateTime.Now;
            this.EndDate = DateTime.Now.AddMonths(1);
            base.Initialize(parameters);
        }

        private async void FilterCustomers()
        {
            // The check repeats the command's CanExecute, so a second invocation that arrives
            // mid-request returns without doing anything.
            if (this.CanNavigate)
            {
                UserDialogs.Instance.ShowLoading();
                this.CanNavigate = false;

                try
                {
                    var response = await this.ServiceClient.PostAsync<VehicleInsuranceSearchRequest, VehicleInsuranceSearchResponse>(MethodOperations.Service, "POST", "{0}/Customer/GetCustomerPassByVehicleInsuranceExpDate",
                                        new VehicleInsuranceSearchRequest { InsuranceExpStartDate = this.StartDate, InsuranceExpEndDate = this.EndDate }, LocalSettings.DeviceInfo.Token);

                    // A null response leaves the previous Vehicles list in place. No error is
                    // shown for it; a thrown exception is reported by the catch block, and the
                    // finally block restores the UI.
                    if (response != null)
                    {
                        this.Vehicles = new ObservableCollection<InsuranceDetailViewModel>();
                        foreach (var pass in response.CustomerPassList)
                        {
                            // Vehicles returned by the server are filtered again on this side,
                            // with inclusive bounds. A vehicle with no insurance details makes
                            // both lifted comparisons false, so it is dropped. StartDate carries
                            // the current time of day, so an expiry stored as midnight today is
                            // earlier than it and is also dropped.
                            foreach (var vehicle in pass.VehicleDetails.Where(x => x.VehicleInsuranceDetails?.ExpiryDate >= this.StartDate && x.VehicleInsuranceDetails?.ExpiryDate <= this.EndDate))
                            {
                                // Each matching vehicle becomes its own row, so a pass with two
                                // matching vehicles gives two rows that share the same pass. Any
                                // type other than TwoWheeler counts as four-wheeled.
                                this.Vehicles.Add(new InsuranceDetailViewModel(pass) { VehicleDetails = vehicle, IsFourWheeler = vehicle.VehicleType != VehicleTypes.TwoWheeler });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The spinner is hidden before the alert so it does not cover the message. The
                    // finally block hides it a second time on the success path as well.
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                finally
                {
                    this.CanNavigate = true;
                    UserDialogs.Instance.HideLoading();
                }
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }

            set
            {
                this.SetProperty(ref _startDate, value);
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _endDate;
            }

            set
            {
                this.SetProperty(ref _endDate, value);
            }
        }

        public ObservableCollection<InsuranceDetailViewModel> Vehicles
        {
            get
            {
                return _vehicles;
            }

            set
            {
                this.SetProperty(ref _vehicles, value);
            }
        }
    }

    /// <summary>
    /// One result row, binding a customer pass to one of that pass's vehicles.
    /// </summary>
    public class InsuranceDetailViewModel : Prism.Mvvm.BindableBase
    {
        string _maskedMobileNumber;
        bool _mask;

        public InsuranceDetailViewModel(SydaRel.Infopoint.Base.Struct.CustomerPass pass)
        {
            this.Pass = pass;
            // Masking applies only to a signed-in non-admin user whose settings ask for it. With
            // no stored user, nothing is masked.
            this.Mask = !App.Admin && LocalSettings.User != null && LocalSettings.User.MaskCustomerDetails;
            // When masking is off, MaskedMobileNumber stays empty rather than holding the raw
            // number.
            this.MaskedMobileNumber = this.Mask ? MaskHelper.MaskMobileNumber(this.Pass.MobileNumber) : string.Empty;
        }

        public SydaRel.Infopoint.Base.Struct.CustomerPass Pass { get; set; }

        public SydaRel.Infopoint.Base.Struct.VehicleDetails VehicleDetails { get; set; }

        public bool IsFourWheeler { get; set; }

        public string MaskedMobileNumber
        {
            get { return _maskedMobileNumber; }
            set { this.SetProperty(ref _maskedMobileNumber, value); }
        }

        public bool Mask
        {
            get { return _mask; }
            set { this.SetProperty(ref _mask, value); }
        }
    }
}
