/*
 * Backs a page that asks the server to schedule deletion of the current business, or lets the user
 * back out. Both commands share the CanNavigate flag. Each handler clears it while its async work
 * runs and restores it in a finally block, so both buttons stay disabled until the request or
 * navigation completes.
 */
using System;
using Prism.Commands;
using Prism.Navigation;

using Acr.UserDialogs;

using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Core;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class BusinessDeleteConfirmationPageViewModel : ViewModelBase
    {
        public BusinessDeleteConfirmationPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Prism re-evaluates CanExecute whenever CanNavigate raises a change, so taps during
            // an in-flight request are ignored.
            this.CommandCancel = new DelegateCommand(this.Cancel).ObservesCanExecute(
                ()=> this.CanNavigate);

            this.CommandConfirm = new DelegateCommand(this.Confirm).ObservesCanExecute(
                ()=> this.CanNavigate);
        }

        private async void Confirm()
        {
            // display loading indicator
            UserDialogs.Instance.ShowLoading();

            try
            {
                this.CanNavigate = false;

                // Posts the deletion request for the configured business ID along with the device
                // token, and expects the updated business record back.
                var businessEntity = await this.ServiceClient.PostAsync<string, BusinessEntity>(
                    MethodOperations.UpdateBusinessInfo, "Post",
                    "{0}/Business/RequestBusinessDeletion",
                    App.BusinessEntityConfiguration.BusinessId,
                    LocalSettings.DeviceInfo.Token,
                    "",
                    null,
                    "",
                    false);

                // A null result leaves the configuration untouched and keeps the user on this page
                // without any message.
                if (businessEntity != null)
                {
                    App.BusinessEntityConfiguration.IsDeleteRequested = businessEntity.IsDeleteRequested;
                    // ToLocalTime converts the server timestamp for display; a DateTime of
                    // Unspecified kind is treated as UTC.
                    App.BusinessEntityConfiguration.DeleteRequestedOn = businessEntity.DeleteRequestedOn.ToLocalTime();

                    await UserDialogs.Instance.AlertAsync(AppMessages.BusinessDeletionConfirm, AppResources.StringInfo, AppResources.StringOK);

                    // go back to the root page
                    await this.NavigationService.GoBackToRootAsync();
                }
            }
            finally
            {
                // The finally block re-enables both commands and dismisses the loading indicator
                // even if the post or the navigation throws.
                this.CanNavigate = true;
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Pops a single page, whereas a successful Confirm returns all the way to the root.
        /// </summary>
        private async void Cancel()
        {
            try
            {
                this.CanNavigate = false;

                await this.NavigationService.GoBackAsync();
            }
            finally
            {
                this.CanNavigate = true;
            }
        }

        private bool _agreeToDelete;
        public bool AgreeToDelete
        {
            get { return _agreeToDelete; }
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            set { this.SetProperty(ref _agreeToDelete, value); }
        }

        public DelegateCommand CommandCancel { get; private set; }
        public DelegateCommand CommandConfirm { get; private set; }

    }
}
