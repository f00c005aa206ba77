/*
 * Receives scan results and sends the first non-blank text back to the previous page as the
 * "Barcode" navigation parameter. It runs on the main thread and uses a one-shot flag, so repeated
 * scan callbacks navigate back only once.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;
using ZXing;
using Device = Xamarin.Forms.Device;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class BarcodePageViewModel : ViewModelBase
    {
        private bool _barcodeHandled;

        public BarcodePageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
        }

        public void ProcessBarcode(Result result)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!_barcodeHandled && !string.IsNullOrWhiteSpace(result.Text))
                {
                    // Set before the await, so scans queued on the main thread during navigation
                    // see it and are ignored.
                    _barcodeHandled = true;
                    await NavigationService.GoBackAsync(new NavigationParameters { { "Barcode", result.Text } });
                }
            });
        }
    }
}
