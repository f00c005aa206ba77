/*
 * A Xamarin.Forms page built from compiled XAML that keeps its navigation bar visible.
 */
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServicesPage : ContentPage
    {
        public ServicesPage()
        {
            InitializeComponent();

            // Only takes effect when the page sits inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
