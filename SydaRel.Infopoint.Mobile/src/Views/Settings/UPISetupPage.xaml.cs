/*
 * Code-behind for a Xamarin.Forms page whose constructor builds its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UPISetupPage : ContentPage
    {
        public UPISetupPage()
        {
            InitializeComponent();
            // Takes effect only when this page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
