using System;
using System.Globalization;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Converters
{
    /// <summary>
    /// The width of the container less the margin given as parameter, so a row's menu fits beside it.
    /// </summary>
    public class MenuFitWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var width = value == null ? 0d : System.Convert.ToDouble(value, culture);
            var margin = double.TryParse(parameter?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var given) ? given : 0d;

            return Math.Max(0d, width - margin);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
