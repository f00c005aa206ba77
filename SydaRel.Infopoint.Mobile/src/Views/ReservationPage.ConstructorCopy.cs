/*
 * Builds the reservation page, a Xamarin.Forms content page whose XAML is compiled at build time.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationPage : ContentPage
    {
        public ReservationPage()
        {
            // Creates the XAML-defined controls, so any code that uses them must come after this
            // call.
            InitializeComponent();
        }
    }
}
