/*
 * Gives the compiled-XAML check-in tab page, declared as a partial class, a parameterless
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels;
using Sharpnado.Presentation.Forms.RenderedViews;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AutomobileCheckInPageTab : ContentPage
	{
		/// <summary>
		/// Runs no statements of its own beyond the implicit ContentPage base constructor call.
		/// </summary>
		public AutomobileCheckInPageTab()
        {

        }
    }
}
