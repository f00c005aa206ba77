using System;
using System.Globalization;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Converters
{
    /// <summary>
    /// HTML text as a web view source; no text gives no source.
    /// </summary>
    public class HtmlSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var html = value?.ToString();

            return string.IsNullOrEmpty(html) ? null : new HtmlWebViewSource { Html = html };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
