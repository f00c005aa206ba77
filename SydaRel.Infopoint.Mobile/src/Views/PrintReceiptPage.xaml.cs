/*
 * Code-behind whose constructor only loads the page's compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrintReceiptPage : ContentPage
    {
        public PrintReceiptPage()
        {
            InitializeComponent();
        }
    }
}
