using System.CodeDom.Compiler;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [Xamarin.Forms.Xaml.XamlFilePath("Views\\CheckOut\\CheckOutPage.xaml")]
    public partial class CheckOutPage : ContentPage
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private Entry Barcode;
        public CheckOutPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var vm = (CheckOutPageViewModel)BindingContext;
            if (vm != null)
            {
                vm.ScanEnabled = Preferences.Get("HandheldScanner", false);
                vm.BarcodeFocus = () => { Barcode.Focus(); };
            }

            Barcode.Focus();
            base.OnAppearing();
        }
    }
}
