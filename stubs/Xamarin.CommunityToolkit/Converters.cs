// Stand-in for Xamarin.CommunityToolkit's converters: InvertedBoolConverter and IsNotNullOrEmptyConverter.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Converters
{
    /// <summary>True becomes false and false becomes true, both ways.</summary>
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Invert(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Invert(value);
        }

        private static bool Invert(object value)
        {
            if (value is bool boolean)
            {
                return !boolean;
            }
            throw new ArgumentException("The value must be a bool.", nameof(value));
        }
    }

    /// <summary>True when the value is neither null nor an empty or blank string.</summary>
    public class IsNotNullOrEmptyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string text ? !string.IsNullOrWhiteSpace(text) : value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("IsNotNullOrEmptyConverter only converts one way.");
        }
    }
}
