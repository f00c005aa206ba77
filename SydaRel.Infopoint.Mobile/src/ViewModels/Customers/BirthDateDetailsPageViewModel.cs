/*
 * Lets the user pick a birth-date range, posts it to the customer birth-date endpoint and shows
 * the returned customer passes in a bindable list. Initialize seeds the range with default dates.
 * FromDate and ToDate are bound for editing, and CommandSubmit sends them and replaces
 * CustomerPasses with the result. CanNavigate, inherited from ViewModelBase, is cleared while a
 * request runs so the command cannot start a second one.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Customers
{
    public class BirthDateDetailsPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Lower and upper bounds of the search, sent as BirthdayStartDate and BirthdayEndDate.
        /// </summary>
        private DateTime _fromDate;
        private DateTime _toDate;
        /// <summary>
        /// Replaced with a new collection on each successful search rather than cleared in place.
        /// </summary>
        private ObservableCollection<CustomerPass> _customerPasses;

        #endregion

        #region Properties

        public DelegateCommand CommandSubmit { get; set; }

        public ObservableCollection<CustomerPass> CustomerPasses
        {
            get => _customerPasses;
            set => SetProperty(ref _customerPasses, value);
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

        #endregion

        public BirthDateDetailsPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute ties the command's enabled state to CanNavigate, so the button
            // disables itself whenever a method below clears that flag.
            CommandSubmit = new DelegateCommand(DisplayBirthDateDetails).ObservesCanExecute(() => CanNavigate);
        }

        #region Command Methods

        private async void DisplayBirthDateDetails()
        {
            // Cleared first so a second tap cannot start another request while this one is
            // awaited.
            CanNavigate = false;

            try
            {
                UserDialogs.Instance.ShowLoading();

                var data = await ServiceClient.PostAsync<
                    BirthdaySearchRequest,
                    BirthDaySearchResponse>
                (MethodOperations.Post, "Post", "{0}/Customer/GetCustomerPassByCustomerBirthDate", new BirthdaySearchRequest()
                {
                    BirthdayStartDate = FromDate,
                    BirthdayEndDate = ToDate,
                    EnterpriseId = "XUVI"
                }, LocalSettings.DeviceInfo.Token);

                // A null response leaves the previous list in place rather than emptying it.
                if(data != null)
                {
                    CustomerPasses = new ObservableCollection<CustomerPass>();

                    foreach (var item in data.CustomerPassList)
                    {
                        // Each entry is wrapped in a CustomerViewModel, which the collection
                        // accepts as a CustomerPass; the second constructor argument is false.
                        CustomerPasses
                            .Add(new CustomerViewModel(item, false));
                    }
                }

            }
            catch (Exception ex)
            {
                // The spinner is hidden before the alert is awaited, and finally hides it again,
                // which also covers the success path.
                UserDialogs.Instance.HideLoading();

                // Errors are sent to App Center and shown verbatim only while the device reports
                // internet access; otherwise a localized offline message is shown.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);

                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();

                // Restored in every outcome, which re-enables CommandSubmit.
                CanNavigate = true;
            }
        }
        #endregion

        #region Overrides

        public override void Initialize(INavigationParameters parameters)
        {
            // Defaults cover every date from 1970-01-01 up to the current moment, so submitting
            // without edits searches that whole span.
            FromDate = new DateTime(1970, 01, 01);
            ToDate = DateTime.Now;

            base.Initialize(parameters);
        }

        #endregion
    }
}
