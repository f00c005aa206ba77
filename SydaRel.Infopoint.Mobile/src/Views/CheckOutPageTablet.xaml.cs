/*
 * Code-behind for the tablet checkout page: it gives the product and cart lists templates that
 * receive the page, and on appearing reads the handheld-scanner preference and hands the view
 * model a callback that refocuses the barcode field.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckOutPageTablet : ContentPage
    {
        public CheckOutPageTablet()
        {
            InitializeComponent();
            // Each template gets this page through parentValues.
            ProductsView.ItemTemplate = new DataTemplate(() => new ProductTileTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
            ServiceItemsView.ItemTemplate = new DataTemplate(() => new CartRowTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
        }

        protected override void OnAppearing()
        {
            // A null context is skipped, but a context of another type throws here.
            var v = (CheckOutPageViewModel)BindingContext;
            if (v != null)
            {
                // Stays false when the preference was never saved.
                v.ScanEnabled = Preferences.Get("HandheldScanner", false);

                // Lets the view model return focus to the barcode field.
                v.BarcodeFocus = () => Barcode.Focus();
            }

            Barcode.Focus();
            base.OnAppearing();
        }
    }
}
