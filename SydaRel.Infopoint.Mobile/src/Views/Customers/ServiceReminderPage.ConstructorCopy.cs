/*
 * Code-behind constructor for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceReminderPage : ContentPage
	{
		public ServiceReminderPage ()
		{
			// Named XAML elements stay null until this call returns.
			InitializeComponent ();
		}
	}
}
