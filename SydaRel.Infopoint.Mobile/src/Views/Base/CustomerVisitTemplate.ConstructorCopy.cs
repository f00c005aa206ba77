/*
 * Declares the parameterless constructor of a compiled-XAML content view, which builds its visual
 * tree through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomerVisitTemplate : ContentView
	{
		public CustomerVisitTemplate ()
		{
			InitializeComponent();
		}
	}
}
