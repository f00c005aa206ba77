/*
 * Builds the tablet reservation page, loading its layout from XAML compiled at build time.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationPageTablet : ContentPage
    {
        public ReservationPageTablet()
        {
            // Loads the XAML layout; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
