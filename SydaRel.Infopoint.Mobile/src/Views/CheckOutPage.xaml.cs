/*
 * Builds the checkout page's controls and list templates in code, then on each appearance passes
 * the stored scanner setting and a barcode-focus callback to the view model.
 */
using System.CodeDom.Compiler;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CheckOutPage : ContentPage
    {
        public CheckOutPage()
        {
            InitializeComponent();
            // Each tile gets its own loader whose parentValues holds the page, so resource lookups
            // reach page resources.
            ClassListView.ItemTemplate = new DataTemplate(() => new ClassTileTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
            ProductsView.ItemTemplate = new DataTemplate(LoadServiceTemplate);
            ServiceItemsView.ItemTemplate = new DataTemplate(LoadServiceItemTemplate);
            CustomProductEntry.Content = BuildCustomProductEntry();
            InvoiceView.Content = BuildWebContentView();
        }

        protected override void OnAppearing()
        {
            var vm = (CheckOutPageViewModel)BindingContext;
            if (vm != null)
            {
                // Defaults to false when the preference was never stored.
                vm.ScanEnabled = Preferences.Get("HandheldScanner", false);
                vm.BarcodeFocus = () => { Barcode.Focus(); };
            }

            Barcode.Focus();
            base.OnAppearing();
        }
    }
}
