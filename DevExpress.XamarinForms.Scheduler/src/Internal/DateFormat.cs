/*
 * One-way converter that formats a DateTime as day/month/year. No culture is passed, so the '/' in
 * the pattern becomes the current culture's date separator.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace DevExpress.XamarinForms.Scheduler.Internal {
	public class DateFormat : IValueConverter {
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return ((DateTime)value).ToString("dd/MM/yyyy");
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
			return null;
		}
	}
}
