/*
 * Builds a Xamarin.Forms page from its XAML markup and shows the navigation bar.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class MaterialSetupPage : ContentPage
    {
        public MaterialSetupPage()
        {
            InitializeComponent();

            // Has effect only when the page is hosted in a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }

    }
}
