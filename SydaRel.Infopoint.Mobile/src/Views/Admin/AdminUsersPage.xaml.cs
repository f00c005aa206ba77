/*
 * Builds a XAML-compiled Xamarin.Forms page's content and turns on its navigation bar.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Admin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminUsersPage : ContentPage
    {
        public AdminUsersPage()
        {
            InitializeComponent();
            // Has effect only while the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
