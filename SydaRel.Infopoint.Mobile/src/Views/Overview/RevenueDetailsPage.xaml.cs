/*
 * Code-behind for a popup page whose layout comes from compiled XAML and is built when
 * constructed.
 */
using Rg.Plugins.Popup.Pages;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Overview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RevenueDetailsPage : PopupPage
    {
        public RevenueDetailsPage()
        {
            // Builds the controls declared in the XAML; without this call the popup would be
            // empty.
            InitializeComponent();
        }
    }
}
