/*
 * Two binding converters that combine the bound value with a number given as the
 * ConverterParameter string. That string is parsed with the invariant culture, so "0.5" reads the
 * same in every locale.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
    /// <summary>
    /// Adds one to a base column span when the bound bool is true.
    /// </summary>
    public class ColspanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isExtended = (bool)value;
            int increment = isExtended ? 1 : 0;
            // For example, parameter "2" with true gives 3, and with false gives 2. A missing or
            // non-numeric parameter makes int.Parse throw.
            int result = int.Parse((string)parameter, System.Globalization.CultureInfo.InvariantCulture) + increment;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isExtended = (bool)value;
            int increment = isExtended ? 1 : 0;
            int result = int.Parse((string)parameter, System.Globalization.CultureInfo.InvariantCulture) - increment;
            return result;
        }
    }
    /// <summary>
    /// Scales a double by the parameter, and ConvertBack divides by it. For example, 200 with "0.5"
    /// gives 100, and 100 divided by 0.5 gives 200 back.
    /// </summary>
    public class MultiplyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val = (double)value;
            double param = double.Parse((string)parameter, System.Globalization.CultureInfo.InvariantCulture);

            return val * param;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double val = (double)value;
            double param = double.Parse((string)parameter, System.Globalization.CultureInfo.InvariantCulture);

            // A parameter of "0" gives an infinity or NaN here, not an exception, because this is
            // double division.
            return val / param;
        }
    }
}
