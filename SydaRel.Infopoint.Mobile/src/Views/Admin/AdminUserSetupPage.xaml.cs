/*
 * Builds a page from its compiled XAML layout and asks any hosting NavigationPage to show its
 * navigation bar.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminUserSetupPage : ContentPage
    {
        public AdminUserSetupPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
