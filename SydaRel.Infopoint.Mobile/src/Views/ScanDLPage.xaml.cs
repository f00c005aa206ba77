using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;

namespace SydaRel.Infopoint.Mobile.Views
{
    /// <summary>
    /// The driving-licence scan: the camera reads the licence's PDF417 code and hands it to the
    /// view model, which fills a customer from it and goes back.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanDLPage : ContentPage
    {
        public ScanDLPage()
        {
            InitializeComponent();
        }

        private void OnScanResult(Result result)
        {
            // One licence a visit: the camera stops reading once a code is read.
            Scanner.IsAnalyzing = false;
            Device.BeginInvokeOnMainThread(async () => await ((ScanDLPageViewModel)BindingContext).ProcessDLScan(result));
        }
    }
}
