using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
	public partial class CustomersTemplate : ContentView
	{
		private Entry entryControl;

		private ListView CustomersView;
	}
}
