/*
 * Builds the service setup screen from its XAML layout and keeps its navigation bar visible.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ServiceSetupPage : ContentPage
    {
        public ServiceSetupPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
