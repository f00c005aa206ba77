using Microsoft.AppCenter.Analytics;

using SydaRel.Infopoint.Base.Types;
using SydaRel.Infopoint.Mobile.Behaviors;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPageTablet : ContentPage
    {
    }
}
