/*
 * Code-behind for a Xamarin.Forms content page whose constructor only loads the XAML-compiled
 * layout.
 */
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBusinessJobcardsReportPage : ContentPage
    {
        public AllBusinessJobcardsReportPage()
        {
            // Builds the XAML-declared controls, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
