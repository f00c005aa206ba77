/*
 * A Xamarin.Forms page whose content is declared in its paired XAML, which this code only loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SydaRel.Infopoint.Mobile.Views
{
    /* ========================================================== */
    public partial class ProductLookupPage : ContentPage
	{
		public ProductLookupPage ()
		{
			// Builds the controls declared in the XAML; without this call the page shows no
			// content.
			InitializeComponent ();
		}
	}
    /* ========================================================== */
}
