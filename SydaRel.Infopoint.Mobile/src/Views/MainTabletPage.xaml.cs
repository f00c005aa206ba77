/*
 * Code-behind for a page whose XAML is compiled at build time and loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTabletPage : ContentPage
    {
        public MainTabletPage()
        {
            // Builds the controls declared in this page's XAML.
            InitializeComponent ();
        }
    }
}
