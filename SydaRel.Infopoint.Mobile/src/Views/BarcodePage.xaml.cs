/*
 * Shows a camera barcode scanner with a text and flash-button overlay, rebuilt each time the page
 * appears and stopped when it disappears. The scanner uses the largest camera resolution offered,
 * passes the first non-null result to the page's view model and then stops analysing frames. The
 * flash button toggles the torch on the same scanner view and is shown only when the device
 * reports a torch.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BarcodePage : ContentPage
    {
        ZXingScannerView zxing;
        ZXingDefaultOverlay overlay;

        public BarcodePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var opts = new MobileBarcodeScanningOptions { TryHarder = true };
            opts.CameraResolutionSelector = HandleCameraResolutionSelectorDelegate;

            // The scanner's parent is the grid added below, so this removes the grid and overlay
            // from the previous appearance and keeps a single scanner in the container.
            if (zxing?.Parent is View previous)
                MainContainer.Children.Remove(previous);
            zxing = new ZXingScannerView
            {
                HeightRequest = 400,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "zxingScannerView",
                Options = opts
            };

            zxing.OnScanResult += (result) =>
            {
                // Analysis is switched off before processing so later frames don't report again;
                // nothing here turns it back on until the page reappears and a new view is built.
                zxing.IsAnalyzing = false;
                if (result != null)
                {
                    ((Mobile.ViewModels.BarcodePageViewModel)BindingContext).ProcessBarcode(result);
                }
            };

            overlay = new ZXingDefaultOverlay
            {
                TopText = "Hold your phone up to the barcode",
                BottomText = "Scanning will happen automatically",
                ShowFlashButton = zxing.HasTorch,
                AutomationId = "zxingDefaultOverlay",
            };
            overlay.FlashButtonClicked += (sender, e) =>
            {
                zxing.IsTorchOn = !zxing.IsTorchOn;
            };

            var grid = new Grid {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            grid.Children.Add(zxing);
            grid.Children.Add(overlay);

            MainContainer.Children.Add(grid);

            zxing.IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            zxing.IsScanning = false;
            base.OnDisappearing();
        }

        #region Circumvent Low Resolution
        CameraResolution HandleCameraResolutionSelectorDelegate(System.Collections.Generic.List<CameraResolution> availableResolutions)
        {
            if (availableResolutions == null || availableResolutions.Count < 1)
            {
                return new CameraResolution { Width = 800, Height = 600 };
            }
            
            // Sorts by pixel area, largest first: 1920x1080 (2,073,600) comes before 1280x720
            // (921,600). The sort is stable, so equal areas keep their listed order.
            availableResolutions = availableResolutions.OrderByDescending(x => x.Height * x.Width).ToList();

            return availableResolutions[0];
        }
        #endregion
    }
}
