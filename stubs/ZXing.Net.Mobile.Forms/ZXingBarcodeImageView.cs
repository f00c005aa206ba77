// Stand-in for ZXing.Net.Mobile.Forms' ZXingBarcodeImageView: draws a real code of BarcodeValue with
// the served ZXing.Net (format and options as given) and shows it as the image's PNG source.
using System;
using System.IO;
using StandIn.Imaging;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    /// <summary>
    /// An image of a barcode.
    /// </summary>
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty =
            BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: OnBarcodeChanged);

        public static readonly BindableProperty BarcodeOptionsProperty =
            BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), null, propertyChanged: OnBarcodeChanged);

        public static readonly BindableProperty BarcodeValueProperty =
            BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), null, propertyChanged: OnBarcodeChanged);

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        /// <summary>
        /// Size, margin and the format's own settings (for a QR code, a <c>QrCodeEncodingOptions</c>).
        /// </summary>
        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        /// <summary>
        /// The text the code carries. Blank draws nothing.
        /// </summary>
        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        private static void OnBarcodeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ZXingBarcodeImageView)bindable).Redraw();
        }

        private void Redraw()
        {
            if (string.IsNullOrEmpty(BarcodeValue))
            {
                Source = null;
                return;
            }

            var options = BarcodeOptions ?? new EncodingOptions { Width = 300, Height = 300 };
            var matrix = new MultiFormatWriter().encode(BarcodeValue, BarcodeFormat, options.Width, options.Height, options.Hints);

            var png = PngImageWriter.WriteCode(matrix);
            Source = ImageSource.FromStream(() => new MemoryStream(png));
        }
    }
}
