/*
 * Page code-behind whose constructor builds the XAML-defined layout, then turns its navigation bar
 * on.
 */
using SydaRel.Infopoint;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class PayoutSetupPage : ContentPage
	{
		public PayoutSetupPage()
		{
			InitializeComponent();
			// Only has effect when the page sits inside a NavigationPage.
			NavigationPage.SetHasNavigationBar(this, true);
		}
	}
}
