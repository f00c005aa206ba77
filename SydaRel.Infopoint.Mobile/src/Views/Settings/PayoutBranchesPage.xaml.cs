/*
 * Code-behind for a compiled XAML page that builds its markup and keeps the navigation bar
 * visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayoutBranchesPage : Xamarin.Forms.ContentPage
    {
        public PayoutBranchesPage()
        {
            InitializeComponent();
            // This only has an effect when the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
