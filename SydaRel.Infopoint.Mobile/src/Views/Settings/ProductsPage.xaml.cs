/*
 * Loads the page's XAML layout, then shows the navigation bar when the page is hosted in a
 * NavigationPage.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class ProductsPage : ContentPage
	{
		public ProductsPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);
		}
	}
}
