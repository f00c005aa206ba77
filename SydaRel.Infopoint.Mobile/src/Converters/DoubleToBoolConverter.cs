/*
 * Turns a bound number into a bool for one-way bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Converters
{
    /// <summary>
    /// True when the number is above zero.
    /// </summary>
    public class DoubleToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Null gives false; a string such as "2,5" is parsed with the binding's culture, and 0 or
        /// any negative value gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value != null && System.Convert.ToDouble(value, culture) > 0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
