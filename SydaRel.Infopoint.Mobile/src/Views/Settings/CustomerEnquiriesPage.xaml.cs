/*
 * Code-behind that only builds this page from its build-time compiled XAML layout.
 */
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerEnquiriesPage
	{
		public CustomerEnquiriesPage()
		{
			InitializeComponent();
		}
	}
}
