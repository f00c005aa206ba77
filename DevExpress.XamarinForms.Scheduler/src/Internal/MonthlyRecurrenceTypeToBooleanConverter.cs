/*
 * Converts a MonthlyRecurrenceType value to true when it equals the MonthlyRecurrenceType given as
 * the binding parameter, and false otherwise; conversion back is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal {
    public class MonthlyRecurrenceTypeToBooleanConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if(value is MonthlyRecurrenceType monthlyRecurrenceType && parameter is MonthlyRecurrenceType monthlyRecurrenceTypeParameter) {
                return monthlyRecurrenceType == monthlyRecurrenceTypeParameter;
            }
            // Returns null, not false, when the value or the parameter is not a
            // MonthlyRecurrenceType.
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
