using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class OverviewPage : ContentPage { }
}
