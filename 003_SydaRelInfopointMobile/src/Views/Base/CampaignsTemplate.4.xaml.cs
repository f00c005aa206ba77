using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampaignsTemplate : ContentView
    {
    }
}
