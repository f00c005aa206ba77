/*
 * Builds this settings page from its XAML and keeps the navigation bar shown.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class BusinessSetupPage : ContentPage
    {
        public BusinessSetupPage()
        {
            InitializeComponent();
            // Takes effect only when the page is hosted in a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
