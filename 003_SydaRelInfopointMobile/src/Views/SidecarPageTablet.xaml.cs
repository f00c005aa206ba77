using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class SidecarPageTablet : ContentPage
    {
        public SidecarPageTablet()
        {
            InitializeComponent();

            // Hides the bar only when this page is inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
