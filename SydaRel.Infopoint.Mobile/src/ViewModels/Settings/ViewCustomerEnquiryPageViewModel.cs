/*
 * Shows one customer enquiry passed in through navigation and lets the user clear it on the
 * service. ClearCurrentEnquiry asks for confirmation, sends a GET naming the business and the
 * enquiry id, and goes back to the previous page when the service returns a result. OnNavigatedTo
 * must have set Enquiry first, since its id goes into the request.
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

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class ViewCustomerEnquiryPageViewModel : ViewModelBase
    {
        private CustomerEnquiry _enquiry;

        public DelegateCommand ClearEnquiry { get; set; }

        public ViewCustomerEnquiryPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            ClearEnquiry = new DelegateCommand(ClearCurrentEnquiry).ObservesCanExecute(() => CanNavigate);
        }

        #region Network calls

        private async void ClearCurrentEnquiry()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();

                // Declining returns at once; the finally block still hides the loading indicator
                // shown above.
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                    return;

                string endpoint = $"{Utils.GetServiceUrl()}/Business/ClearCustomerEnquiry?bid={App.BusinessEntityConfiguration.BusinessId}&qid={_enquiry.Id}";

                // A null result leaves the user on this page; there is no catch here, so a failed
                // call also skips going back while the finally still hides the loading indicator.
                var result = await ServiceClient.GetAsync<object>(endpoint, LocalSettings.DeviceInfo.Token);
                if (result != null)
                {
                    await NavigationService.GoBackAsync();
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion Network calls

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Enquiry is replaced on every navigation to the page, so the data shown matches the
            // latest parameter.
            Enquiry = parameters.GetValue<CustomerEnquiry>("CustomerEnquiry");
            base.OnNavigatedTo(parameters);
        }

        public CustomerEnquiry Enquiry
        {
            get { return _enquiry; }
            set { SetProperty(ref _enquiry, value, nameof(Enquiry)); }
        }
    }
}
