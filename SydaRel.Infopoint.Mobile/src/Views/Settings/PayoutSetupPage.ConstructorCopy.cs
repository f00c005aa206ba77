/*
 * Code-behind for the payout setup page; it loads the XAML, then keeps its binding context cast to
 * PayoutSetupPageViewModel.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;

using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class PayoutSetupPage : ContentPage
	{
        private PayoutSetupPageViewModel _vm;
        public PayoutSetupPage()
		{
			InitializeComponent();
			_vm=(PayoutSetupPageViewModel)this.BindingContext;
        }
    }
}
