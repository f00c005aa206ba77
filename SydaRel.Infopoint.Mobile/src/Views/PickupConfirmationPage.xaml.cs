/*
 * Code-behind whose constructor only builds the page from its compiled XAML layout.
 */
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickupConfirmationPage : ContentPage
    {
        public PickupConfirmationPage()
        {
            InitializeComponent();
        }
    }
}
