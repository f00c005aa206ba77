using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCPlanSetupPage : ContentPage
    {
    }
}
