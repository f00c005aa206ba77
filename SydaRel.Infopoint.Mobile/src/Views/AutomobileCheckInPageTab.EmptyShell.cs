using Acr.UserDialogs;

using SydaRel.Infopoint.Base.Models;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Tabs;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	/// <summary>
	/// AutomobileCheckInPageTab View (Tabbed)
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AutomobileCheckInPageTab : ContentPage
	{
	}
}
