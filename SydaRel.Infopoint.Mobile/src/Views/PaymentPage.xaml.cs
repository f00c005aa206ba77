/*
 * Popup page that fills its summary area at construction and ignores the hardware back button.
 */
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PaymentPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        public PaymentPage()
        {
            InitializeComponent();
            // PaymentSummary exists only after InitializeComponent runs, so this must follow it.
            PaymentSummary.Content = CreatePaymentSummary();
        }

        protected override bool OnBackButtonPressed()
        {
            // True marks the press as handled, so the popup stays open.
            return true;
        }
    }
}
