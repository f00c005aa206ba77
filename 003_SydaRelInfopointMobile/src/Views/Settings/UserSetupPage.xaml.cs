using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class UserSetupPage : ContentPage
    {
        public UserSetupPage()
        {
            // Loads the XAML layout; must run before any named element is used.
            InitializeComponent();
            UserSetupList.Header = CreateUserDetailsView();
            // Takes effect only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
