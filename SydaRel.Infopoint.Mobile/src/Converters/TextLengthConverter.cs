using System;
using System.Globalization;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Converters
{
    /// <summary>
    /// True when the text has characters; a parameter of False asks for the opposite.
    /// </summary>
    public class TextLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hasText = !string.IsNullOrEmpty(value?.ToString());

            return bool.TryParse(parameter?.ToString(), out var wanted) ? hasText == wanted : hasText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
