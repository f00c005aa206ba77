/*
 * Popup page whose layout is defined in its XAML, compiled at build time, with no logic here.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCustomerPage: Rg.Plugins.Popup.Pages.PopupPage
    {
        public SelectCustomerPage()
        {
            // Builds the XAML-declared content; named elements are unset until this runs.
            InitializeComponent();
        }
    }
}
