/*
 * Code-behind whose only work is loading the compiled XAML layout in its constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CardConnectSidecarPageTablet : ContentPage
	{
		public CardConnectSidecarPageTablet ()
		{
			InitializeComponent ();
		}
	}
}
