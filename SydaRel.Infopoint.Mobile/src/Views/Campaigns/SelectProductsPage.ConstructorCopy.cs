/*
 * Partial page class whose constructor loads the page's compiled XAML layout.
 */
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Campaigns
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectProductsPage : ContentPage
	{
		public SelectProductsPage ()
		{
			// Creates the XAML-declared elements; code touching them must run after this call.
			InitializeComponent ();
		}
	}
}
