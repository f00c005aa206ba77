using SydaRel.Infopoint.Base.Application.Shared.Printing;
using SydaRel.Infopoint.Base.Application.Shared.Store.Orders;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.CheckOut;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckOutPageTablet : ContentPage
    {
    }
}
