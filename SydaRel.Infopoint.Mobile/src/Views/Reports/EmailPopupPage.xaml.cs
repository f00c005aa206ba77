/*
 * Code-behind for a popup page whose layout comes from compiled XAML markup.
 */
using Rg.Plugins.Popup.Pages;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EmailPopupPage : PopupPage
	{
		public EmailPopupPage ()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
