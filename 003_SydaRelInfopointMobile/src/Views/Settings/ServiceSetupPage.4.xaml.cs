using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceSetupPage : ContentPage
    {
    }
}
