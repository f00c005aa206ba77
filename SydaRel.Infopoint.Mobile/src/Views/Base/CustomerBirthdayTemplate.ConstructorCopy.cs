/*
 * A Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerBirthdayTemplate : ContentView
	{
		public CustomerBirthdayTemplate()
		{
			// Builds the XAML-defined children; without this call the view stays empty.
			InitializeComponent();
		}
	}
}
