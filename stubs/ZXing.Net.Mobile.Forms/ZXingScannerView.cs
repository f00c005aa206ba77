// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerView: there is no camera, so a code held to it is
// handed in through Scan(text) (the phone stand-in's "scan TEXT" command), which raises OnScanResult
// and runs ScanResultCommand with a ZXing.Result as the view does when the camera reads a code.
using System.Windows.Input;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// A camera view that reads barcodes while <see cref="IsScanning"/> and <see cref="IsAnalyzing"/> are on.
    /// </summary>
    public class ZXingScannerView : View
    {
        public delegate void ScanResultDelegate(Result result);

        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(MobileBarcodeScanningOptions), typeof(ZXingScannerView), null);

        public static readonly BindableProperty IsScanningProperty =
            BindableProperty.Create(nameof(IsScanning), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty IsAnalyzingProperty =
            BindableProperty.Create(nameof(IsAnalyzing), typeof(bool), typeof(ZXingScannerView), true);

        public static readonly BindableProperty IsTorchOnProperty =
            BindableProperty.Create(nameof(IsTorchOn), typeof(bool), typeof(ZXingScannerView), false);

        public static readonly BindableProperty ResultProperty =
            BindableProperty.Create(nameof(Result), typeof(Result), typeof(ZXingScannerView), null, BindingMode.OneWayToSource);

        public static readonly BindableProperty ScanResultCommandProperty =
            BindableProperty.Create(nameof(ScanResultCommand), typeof(ICommand), typeof(ZXingScannerView), null);

        /// <summary>
        /// Raised with each code read while scanning and analysing.
        /// </summary>
        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options
        {
            get => (MobileBarcodeScanningOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        /// <summary>
        /// Whether the camera is running.
        /// </summary>
        public bool IsScanning
        {
            get => (bool)GetValue(IsScanningProperty);
            set => SetValue(IsScanningProperty, value);
        }

        /// <summary>
        /// Whether frames are read for codes while the camera runs.
        /// </summary>
        public bool IsAnalyzing
        {
            get => (bool)GetValue(IsAnalyzingProperty);
            set => SetValue(IsAnalyzingProperty, value);
        }

        public bool IsTorchOn
        {
            get => (bool)GetValue(IsTorchOnProperty);
            set => SetValue(IsTorchOnProperty, value);
        }

        /// <summary>
        /// The stand-in camera has no torch.
        /// </summary>
        public bool HasTorch => false;

        /// <summary>
        /// The last code read.
        /// </summary>
        public Result Result
        {
            get => (Result)GetValue(ResultProperty);
            set => SetValue(ResultProperty, value);
        }

        public ICommand ScanResultCommand
        {
            get => (ICommand)GetValue(ScanResultCommandProperty);
            set => SetValue(ScanResultCommandProperty, value);
        }

        /// <summary>
        /// Holds a code carrying <paramref name="text"/> to the camera. It is read (and handed to
        /// <see cref="OnScanResult"/> and <see cref="ScanResultCommand"/> as a QR code) only while
        /// scanning and analysing; answers whether it was read.
        /// </summary>
        public bool Scan(string text)
        {
            if (!IsScanning || !IsAnalyzing)
            {
                return false;
            }

            var result = new Result(text, System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty), new ResultPoint[0], BarcodeFormat.QR_CODE);
            Result = result;
            OnScanResult?.Invoke(result);

            var command = ScanResultCommand;
            if (command != null && command.CanExecute(result))
            {
                command.Execute(result);
            }

            return true;
        }
    }
}
