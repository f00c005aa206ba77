using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    /// <summary>
    /// Shown over the payment popup while the customer pays on their own phone; it shares the
    /// payment page's view model.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupPagePayNow : PopupPage
    {
        public PopupPagePayNow()
        {
            InitializeComponent();
        }
    }
}
