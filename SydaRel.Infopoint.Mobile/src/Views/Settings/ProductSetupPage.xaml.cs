/*
 * Page code-behind that builds its layout from XAML and keeps the navigation bar visible.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings {
    public partial class ProductSetupPage : ContentPage {
        public ProductSetupPage() {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
