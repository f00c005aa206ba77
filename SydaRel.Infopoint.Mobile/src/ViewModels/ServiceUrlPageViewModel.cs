/*
 * Backs a popup where the user edits the service URL, pre-filled with the test or production host
 * depending on the "TestMode" preference. OK saves the entered URL to LocalSettings and closes the
 * popup. It first disconnects from the action hub and messaging if the URL changed. Close clears
 * the saved URL, and Reset restores the default host without saving.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class ServiceUrlPageViewModel : ViewModelBase
    {
        #region Private Variables
        private string _serviceUrl;
        #endregion

        #region Public Properties
        public DelegateCommand CommandClosePopup { get; private set; }
        public DelegateCommand CommandReset { get; private set; }
        public DelegateCommand CommandOK { get; private set; }
        #endregion

        #region Constructor
        public ServiceUrlPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandClosePopup = new DelegateCommand(ClosePopupAsync);
            CommandReset = new DelegateCommand(ResetAsync);
            CommandOK = new DelegateCommand(SetServiceUrl);
            // The field starts from the configured host, not from the saved LocalSettings value.
            ServiceUrl = Preferences.Get("TestMode", false) ? AppSettingsManager.Settings["ServiceHostTest"] : AppSettingsManager.Settings["ServiceHost"];
        }
        #endregion

        #region Commands
        public async void ClosePopupAsync()
        {
            // Closing without confirming clears the saved URL to empty rather than keeping the
            // previous one.
            LocalSettings.ServiceUrl = string.Empty;
            await NavigationService.ClearPopupStackAsync();
        }
        public void ResetAsync()
        {
            // Only the bound field changes here, and nothing is saved until OK.
            ServiceUrl = Preferences.Get("TestMode", false) ? AppSettingsManager.Settings["ServiceHostTest"] : AppSettingsManager.Settings["ServiceHost"];
        }
        public async void SetServiceUrl()
        {
            // A null saved URL counts as empty, so the disconnects run whenever the entered URL
            // differs from what is stored.
            if ((LocalSettings.ServiceUrl ?? string.Empty) != ServiceUrl)
            {
                await Utils.DisconnectFromActionHub();
                await Utils.DisconnectFromMessaging();
            }
            // The new URL is saved only after both disconnects have finished.
            LocalSettings.ServiceUrl = ServiceUrl;

            await NavigationService.ClearPopupStackAsync();
        }
        #endregion
        #region Properties Bindings
        public string ServiceUrl
        {
            get { return _serviceUrl; }
            set { SetProperty(ref _serviceUrl, value); }
        }
        #endregion Properties Bindings
    }
}
