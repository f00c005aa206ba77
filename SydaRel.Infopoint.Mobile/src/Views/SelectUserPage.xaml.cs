/*
 * Code-behind for a popup page that loads its layout from the paired XAML.
 */
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class SelectUserPage : PopupPage
    {
        public SelectUserPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this call.
            InitializeComponent();
        }
    }
}
