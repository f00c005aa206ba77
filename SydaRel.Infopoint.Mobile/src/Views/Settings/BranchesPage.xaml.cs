/*
 * Builds a XAML-defined page and keeps the navigation bar visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchesPage : ContentPage
    {
        public BranchesPage()
        {
            InitializeComponent();
            // This only takes effect when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
