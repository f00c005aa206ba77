namespace SydaRel.Infopoint.Mobile.Views
{
    using Xamarin.Forms;

    public partial class SidecarPage : ContentPage
    {
        public SidecarPage()
        {
            InitializeComponent();
            // Hides the bar only when this page is hosted in a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
