/*
 * Builds the tablet page, adding a generated item template to its resources and hiding the
 * navigation bar.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class SidecarPageTablet : ContentPage
    {
        public SidecarPageTablet()
        {
            InitializeComponent();
            // Runs after InitializeComponent, which loads the XAML resources; the indexer adds or
            // replaces this key.
            Resources["ServiceItemTemplate"] = CreateServiceItemTemplate();

            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
