/*
 * Code-behind for a XAML content page that only loads its markup when constructed.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptPage : ContentPage
    {
        public ReceiptPage()
        {
            // Builds the controls declared in the page's XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
