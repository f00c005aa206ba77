/*
 * Code-behind for a Xamarin.Forms page; its constructor builds the compiled XAML content, then
 * asks hosting navigation to show the bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TiersPage : ContentPage
    {
        public TiersPage()
        {
            InitializeComponent();

            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
