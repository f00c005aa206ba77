using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ProductsPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is built here. The search box, the scan and add buttons,
        /// the list drawn by the page's row template (with a print button under each row) and the
        /// stock panel the rows' minus and plus open.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, nameof(ProductsPageViewModel.Title));

            var search = new Entry { Placeholder = "Search" };
            search.SetBinding(Entry.TextProperty, nameof(ProductsPageViewModel.SearchText));
            search.SetBinding(Entry.ReturnCommandProperty, nameof(ProductsPageViewModel.CommandSearch));

            var scan = new Button { Text = "Scan" };
            scan.SetBinding(Button.CommandProperty, nameof(ProductsPageViewModel.CommandScan));

            var add = new Button { Text = AppResources.StringAdd };
            add.SetBinding(IsVisibleProperty, nameof(ProductsPageViewModel.CanUserAddProduct));
            add.SetBinding(Button.CommandProperty, nameof(ProductsPageViewModel.CommandNewProduct));

            var rowTemplate = CreateProductItemTemplate();
            var list = new ListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SelectionMode = ListViewSelectionMode.None,
                ItemTemplate = new DataTemplate(() =>
                {
                    var cell = (ViewCell)rowTemplate.CreateContent();
                    // The row leaves the cell before it goes under the print button's layout:
                    // replacing a cell's view detaches the old one, and its bindings to the
                    // page's view model would then find no page.
                    var row = cell.View;
                    cell.View = null;
                    var print = new Button { Text = AppResources.StringPrint };
                    print.SetBinding(Button.CommandProperty, new Binding(nameof(ProductsPageViewModel.CommandPrint), source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ProductsPageViewModel))));
                    print.SetBinding(Button.CommandParameterProperty, new Binding("."));
                    cell.View = new StackLayout { Children = { row, print } };

                    return cell;
                })
            };
            list.SetBinding(ListView.ItemsSourceProperty, nameof(ProductsPageViewModel.Products));
            list.SetBinding(ListView.IsRefreshingProperty, nameof(ProductsPageViewModel.IsRefreshing));
            list.SetBinding(ListView.RefreshCommandProperty, nameof(ProductsPageViewModel.CommandRefresh));

            var onHand = new Label();
            onHand.SetBinding(Label.TextProperty, new Binding(nameof(ProductsPageViewModel.OnHandQuantity), stringFormat: AppResources.StringOnHand + ": {0}"));
            var quantity = new Entry { Placeholder = AppResources.StringNoOfUnits, Keyboard = Keyboard.Numeric };
            quantity.SetBinding(Entry.TextProperty, nameof(ProductsPageViewModel.StockingQuantity));
            var saveQuantity = new Button { Text = AppResources.StringSave };
            saveQuantity.SetBinding(Button.CommandProperty, nameof(ProductsPageViewModel.CommandSaveStockingQty));
            var closeQuantity = new Button { Text = AppResources.StringClose };
            closeQuantity.SetBinding(Button.CommandProperty, nameof(ProductsPageViewModel.CommandCloseStockingQty));
            var stock = new StackLayout { Children = { onHand, quantity, saveQuantity, closeQuantity } };
            stock.SetBinding(IsVisibleProperty, nameof(ProductsPageViewModel.ShowStockingQty));

            Content = new StackLayout
            {
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { search, scan, add } },
                    stock,
                    list
                }
            };
        }
    }
}
