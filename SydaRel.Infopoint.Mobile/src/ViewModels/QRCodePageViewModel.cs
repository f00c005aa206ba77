/*
 * Shows a popup that displays a QR code URL: Initialize copies the "QRCodeUrl" navigation
 * parameter into the bindable QRCodeUrl property, and CommandClosePopup dismisses the popup stack.
 * The close command is bound to CanNavigate, which ClosePopupAsync clears while the dismissal
 * runs.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class QRCodePageViewModel : ViewModelBase
    {
        private string _qrCodeUrl;
        public DelegateCommand CommandClosePopup { get; private set; }
        public QRCodePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute disables the command whenever CanNavigate is false, so a second
            // tap during dismissal does nothing.
            CommandClosePopup = new DelegateCommand(ClosePopupAsync).ObservesCanExecute(() => CanNavigate);

            // Falls back to an empty title when the resource lookup yields null.
            Title = Resx.AppResources.StringScanQRCode ?? "";
        }
        public override void Initialize(INavigationParameters parameters)
        {
            QRCodeUrl = parameters.GetValue<string>("QRCodeUrl");
            base.Initialize(parameters);
        }
        #region Private
        private async void ClosePopupAsync()
        {
            CanNavigate = false;
            await NavigationService.ClearPopupStackAsync();
            CanNavigate = true;
        }
        #endregion
        #region properties
        public string QRCodeUrl
        {
            get => _qrCodeUrl;
            set => SetProperty(ref _qrCodeUrl, value);
        }
        #endregion
    }
}
