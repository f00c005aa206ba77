/*
 * Code-behind for a XAML-declared page; the constructor only builds the compiled layout.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupConfirmationPageTablet : ContentPage
    {
        public PickupConfirmationPageTablet()
        {
            InitializeComponent();
        }
    }
}
