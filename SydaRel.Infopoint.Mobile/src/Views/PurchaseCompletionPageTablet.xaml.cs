/*
 * Code-behind for a XAML-declared page; the constructor only loads the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseCompletionPageTablet : ContentPage
    {
        public PurchaseCompletionPageTablet()
        {
            InitializeComponent();
        }
    }
}
