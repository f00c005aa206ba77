/*
 * Backs a product search page. Products stored in LocalSettings.Products are filtered by free text
 * into Products as ProductViewModel rows. The user can toggle rows into a selection list, view
 * that list, open one product's details or send the selection back to the previous page.
 * Initialize may load products first, and Refresh loads them and then runs Search. Selected keeps
 * SelectedProductList, SelectedProductsCount and IsProductSelected in step. Handlers that await
 * set CanNavigate to false, and because all five DelegateCommands observe CanNavigate, they stay
 * disabled until the handler sets it back to true.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class ProductLookupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Mirrors SelectedProductList.Count after each Selected call; Initialize resets it to 0
        /// without clearing the list.
        /// </summary>
        private int _selectedProductsCount;
        private bool _refreshing;
        private bool _isProductSelected;
        #region observable fields
        private string _searchText;
        private List<Product> _selectedProductList;
        #endregion


        #region command
        /// <summary>
        /// The expression body builds a new Command on every read, so each ProductViewModel made in
        /// Search gets its own instance; unlike the DelegateCommands, it does not observe
        /// CanNavigate.
        /// </summary>
        public ICommand CommandProductDetails => new Command(ProductDetails);
        public DelegateCommand CommandSearch { get; set; }
        public DelegateCommand CommandRefresh { get; set; }
        public DelegateCommand<ProductViewModel> CommandSelected { get; private set; }
        public DelegateCommand CommandSelectedProduct { get; private set; }
        public DelegateCommand CommandViewSelectedProducts { get; private set; }

        #endregion

        public ProductLookupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandSelectedProduct = new DelegateCommand(SelectedProduct).ObservesCanExecute(() => CanNavigate);
            CommandSelected = new DelegateCommand<ProductViewModel>(Selected).ObservesCanExecute(() => CanNavigate);
            CommandViewSelectedProducts = new DelegateCommand(ViewSelectedProducts).ObservesCanExecute(() => CanNavigate);
            // The list must exist before any row is tapped, because Selected reads Count and Any
            // on it before adding.
            SelectedProductList = new List<Product>();
            IsProductSelected = false;
        }



        /// <summary>
        /// Being async void, callers cannot await it; when the preference is on, base.Initialize
        /// runs only after LoadProducts has finished.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            SelectedProductsCount = 0;

            // Preferences.Get returns the default true when the key was never stored, so products
            // load unless the preference was explicitly set to false.
            if (Preferences.Get("LoadProductsBeforeSearch", true)) //chi load dong nay neu can load truoc khi search
            {
                await LoadProducts(false);
            }
            base.Initialize(parameters);

        }


        /// <summary>
        /// Toggles the row's Selected flag and then syncs the list, the count and the flag. For
        /// example, with A already in the list, tapping B adds it and the count becomes 2; tapping
        /// A again sets A.Selected to false, RemoveAll drops A, it is not re-added, and the count
        /// becomes 1.
        /// </summary>
        private void Selected(ProductViewModel productViewModel)
        {
            productViewModel.Selected = !productViewModel.Selected;

            //Selected/Unselect code here
            if (SelectedProductList.Count > 0)
            {
                // Whether the product is already selected is decided by Code, and removal below
                // takes out every entry with an equal Code, so a product marked before a search
                // rebuilt the rows is replaced by this instance when it is now selected.
                if (!SelectedProductList.Any(x => x.Code == productViewModel.Code))
                {
                    SelectedProductList.Add(productViewModel);
                }
                else
                {
                    SelectedProductList.RemoveAll(x => x.Code == productViewModel.Code);
                    if (productViewModel.Selected) SelectedProductList.Add(productViewModel);
                }
            }
            else
            {
                SelectedProductList.Add(productViewModel);
            }

            // IsProductSelected follows the list's emptiness rather than the tapped row, so it
            // stays true while any other product remains selected.
            if (SelectedProductList.Count > 0)
            {
                IsProductSelected = true;
            }
            else
            {
                IsProductSelected = false;
            }

            SelectedProductsCount = SelectedProductList.Count;
        }

        /// <summary>
        /// Shows each selected product's ShortDesc on its own line in one alert; an empty selection
        /// shows an error alert instead. CanNavigate is restored only after the alert is dismissed.
        /// </summary>
        private async void ViewSelectedProducts()
        {
            CanNavigate = false;
            if (SelectedProductList.Any())
            {
                var Items = string.Join(Environment.NewLine, SelectedProductList.Select(p => p.ShortDesc));
                await UserDialogs.Instance.AlertAsync(Items, AppResources.StringSelectedItems, AppResources.StringOK);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoProductsSelected, AppResources.StringError, AppResources.StringOK);
            }

            CanNavigate = true;
        }
        /// <summary>
        /// Returns to the previous page and passes the SelectedProductList instance under the
        /// "ProductList" key, so the receiving page reads it by that key.
        /// </summary>
        private async void SelectedProduct()
        {
            CanNavigate = false;

            NavigationParameters parameters = new NavigationParameters();
            parameters.Add("ProductList", SelectedProductList);
            await NavigationService.GoBackAsync(parameters);



            CanNavigate = true;
        }


        /// <summary>
        /// The row's command parameter is cast to ProductViewModel before navigating. A null
        /// parameter skips navigation, but CanNavigate is still restored.
        /// </summary>
        private async void ProductDetails(object product)
        {
            CanNavigate = false;

            if (product != null)
            {

                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("Product", (ProductViewModel)product);
                await NavigationService.NavigateAsync(nameof(Views.ProductDetailPage), parameters);
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Rebuilds Products from LocalSettings.Products. A missing or empty store leaves the list
        /// empty, and blank search text lists every product sorted by ShortDesc. The work runs
        /// synchronously, so IsRefreshing is true only for the duration of this call.
        /// </summary>
        private void Search()
        {
            IsRefreshing = true;

            Products.Clear();
            if (LocalSettings.Products != null && LocalSettings.Products.Any())
            {
                if (String.IsNullOrWhiteSpace(SearchText))
                {
                    foreach (var item in LocalSettings.Products.OrderBy(c => c.ShortDesc))
                    {
                        Products.Add(new ProductViewModel(CommandProductDetails, item));
                    }
                }
                else
                {
                    // Writing the trimmed text back goes through SetProperty, so bindings see the
                    // trimmed value and the filter below compares against it.
                    SearchText = SearchText.Trim();
                    // A product matches when any of its thirteen text fields contains the search
                    // text, compared upper-cased on both sides. Null fields yield null, which
                    // fails the == true test, so they are skipped. For example, searching for
                    // "abc" matches a Code of "XABC1" or a Vendor of "Abc Ltd"; the results are
                    // sorted by ShortDesc.
                    foreach (var item in LocalSettings.Products.Where(c =>
                                                                         (
                                                                             !String.IsNullOrWhiteSpace(SearchText) && c.Code?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.Description?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.ShortDesc?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.Class?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.ClassDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.Manufacturer?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.Department?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.DepartmentDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.Fineline?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.FinelineDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.SKU?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.UPC?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                             || !String.IsNullOrWhiteSpace(SearchText) && c.Vendor?.ToUpper().Contains(SearchText?.ToUpper()) == true
                                                                         )

                    ).OrderBy(c => c.ShortDesc))
                    {
                        Products.Add(new ProductViewModel(CommandProductDetails, item));
                    }
                }
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// On success, Search clears IsRefreshing. On failure, the catch clears it and hides any
        /// loading dialog. The exception is sent to Crashes and its message shown only when
        /// NetworkAccess is Internet; otherwise a fixed offline alert is shown.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                IsRefreshing = true;

                await LoadProducts(false);
                Search();

            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                IsRefreshing = false;
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
        }





        public bool IsRefreshing
        {
            get { return _refreshing; }
            set { SetProperty(ref _refreshing, value); }
        }
        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        /// <summary>
        /// Created inline so that Search can call Clear on it before any assignment.
        /// </summary>
        private ObservableCollection<ProductViewModel> _products = new ObservableCollection<ProductViewModel>();
        public ObservableCollection<ProductViewModel> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }

        /// <summary>
        /// Holds the ProductViewModel instances added by Selected, typed as Product. Search
        /// replaces the rows but leaves this list untouched, which is why Selected matches entries
        /// by Code rather than by reference.
        /// </summary>
        public List<Product> SelectedProductList
        {
            get { return _selectedProductList; }
            set { SetProperty(ref _selectedProductList, value); }
        }

        public bool IsProductSelected
        {
            get { return _isProductSelected; }
            set { SetProperty(ref _isProductSelected, value); }
        }

        public int SelectedProductsCount
        {
            get { return _selectedProductsCount; }
            set { SetProperty(ref _selectedProductsCount, value); }
        }

    }
}
