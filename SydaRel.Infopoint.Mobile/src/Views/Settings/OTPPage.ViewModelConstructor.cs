/*
 * Code-behind for the OTP page; it loads the XAML, then casts its binding context to
 * OTPPageViewModel and keeps it.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class OTPPage : ContentPage
    {
		private OTPPageViewModel _vm;
        public OTPPage()
        {
            InitializeComponent();
            _vm=(OTPPageViewModel)this.BindingContext;
        }
    }
}
