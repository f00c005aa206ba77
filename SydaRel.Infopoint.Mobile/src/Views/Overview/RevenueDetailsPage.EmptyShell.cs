using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Overview
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RevenueDetailsPage : PopupPage
	{
	}
}
