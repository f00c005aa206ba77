/*
 * Code-behind for a Xamarin.Forms page that only loads its XAML layout.
 */
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VehiclesPage : ContentPage
    {
        public VehiclesPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
