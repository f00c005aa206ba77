/*
 * Converter that negates a bool in both directions, so a two-way binding stays consistent.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
	public class InverseBoolConverter : IValueConverter, IMarkupExtension
	{
		#region IValueConverter

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return !(bool)value;
		}

		#endregion

		#region IMarkupExtension

		/// <summary>
		/// Returning this lets XAML use the converter inline as a markup extension, without
		/// declaring it as a resource.
		/// </summary>
		public object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}		
		#endregion
	}
}
