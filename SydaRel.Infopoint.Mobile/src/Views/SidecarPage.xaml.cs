/*
 * Sets up a page whose list rows are built by CartRowTemplate with this page passed in, and hides
 * its navigation bar.
 */
namespace SydaRel.Infopoint.Mobile.Views
{
    using Xamarin.Forms;

    public partial class SidecarPage : ContentPage
    {
        public SidecarPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns ServiceItemsView from XAML.
            ServiceItemsView.ItemTemplate = new DataTemplate(() => new CartRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
