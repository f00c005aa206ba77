/*
 * Code-behind whose constructor just builds the page from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PurchaseCompletionPage : ContentPage
    {
        public PurchaseCompletionPage()
        {
            InitializeComponent();
        }
    }
}
