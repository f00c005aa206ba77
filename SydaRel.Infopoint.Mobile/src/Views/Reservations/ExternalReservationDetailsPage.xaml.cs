/*
 * Code-behind for a popup page whose content is declared in XAML and compiled at build time.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reservations
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExternalReservationDetailsPage : PopupPage
    {
        public ExternalReservationDetailsPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
