using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Configuration;

namespace SydaRel.Infopoint.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class OverviewPageTablet : ContentPage
	{
	}
}
