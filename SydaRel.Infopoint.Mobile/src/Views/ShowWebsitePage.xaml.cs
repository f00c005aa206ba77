/*
 * Popup page with no logic beyond loading its compiled XAML layout.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{   
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ShowWebsitePage : PopupPage
	{
		public ShowWebsitePage()
		{
			// Builds the XAML-defined content; named elements stay unset until this runs.
			InitializeComponent();
		}
	}
}
