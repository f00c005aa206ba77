using System;
using System.Globalization;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Converters
{
    /// <summary>
    /// A date as text, on the device's clock, in the format given as parameter (day, month and year
    /// by default); a date that was never set shows as empty.
    /// </summary>
    public class DateFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date) || date == default(DateTime))
            {
                return string.Empty;
            }

            var local = date.Kind == DateTimeKind.Utc ? date.ToLocalTime() : date;

            return local.ToString(parameter?.ToString() ?? "dd MMM yyyy", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
