using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class BranchSetupPage : ContentPage
    {
    }
}
