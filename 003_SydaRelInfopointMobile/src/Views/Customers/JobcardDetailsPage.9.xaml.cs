using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobcardDetailsPage : ContentPage
    {
    }
}
