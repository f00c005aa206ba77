/*
 * A popup page whose constructor only builds the layout declared in its XAML.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Stripe.Terminal.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentTerminalsPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PaymentTerminalsPage()
        {
            // Builds the controls declared in XAML, so it must run before any code uses them.
            InitializeComponent();
        }
    }
}
