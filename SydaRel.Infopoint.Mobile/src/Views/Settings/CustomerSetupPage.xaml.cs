/*
 * Xamarin.Forms page code-behind that loads its XAML layout, then shows the navigation bar.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class CustomerSetupPage : ContentPage
    {
        public CustomerSetupPage()
        {
            InitializeComponent();
            // Applies only when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
