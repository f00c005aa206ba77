/*
 * Code-behind for a page that builds its XAML layout and shows the navigation bar.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class TierSetupPage : ContentPage
    {
        public TierSetupPage()
        {
            InitializeComponent();

            // Takes effect only when the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
