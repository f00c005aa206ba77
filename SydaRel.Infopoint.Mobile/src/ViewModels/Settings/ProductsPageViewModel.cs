/*
 * Backs a settings page that lists cached products in one of three modes: services, materials or
 * other products, chosen by navigation parameters. From the list the user can search, filter by
 * category or department, open setup or print pages, and adjust stock counts. Initialize fixes the
 * mode, title and filter lists and may reload data; OnNavigatedTo then applies view-only rights
 * and any barcode or code list, and searches. Search and FilterProducts clear and refill the
 * shared Products collection from LocalSettings.Products, and Refresh reloads before repeating
 * whichever of the two IsFilter selects. IncreaseProduct or DecreaseProduct opens the stock panel
 * and records the product that SaveStockingQty later updates and posts to the service.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Xamarin.Essentials;
using Xamarin.Forms;

using Acr.UserDialogs;

using Prism.Commands;
using Prism.Navigation;

using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;

using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class ProductsPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// When true, OnNavigatedTo denies add and edit rights, and ProductDetails, NewProduct and
        /// EditProduct skip their navigation.
        /// </summary>
        private bool _viewOnly;
        private bool _refreshing;
        private bool _isService;
        private bool _isMaterial;
        /// <summary>
        /// Picks the branch Refresh runs after reloading: false repeats Search, true repeats
        /// FilterProducts. Search resets it to false.
        /// </summary>
        private bool _isFilter;
        private bool _canUserAddProduct;
        private bool _canUserEditProduct;

        /// <summary>
        /// Visibility of the stock-adjustment panel. IncreaseProduct and DecreaseProduct open it;
        /// CloseStockingQty and the finishing paths of SaveStockingQty close it.
        /// </summary>
        private bool _showStockingQty;
        /// <summary>
        /// True when the panel subtracts units (set by DecreaseProduct) and false when it adds them
        /// (set by IncreaseProduct); SaveStockingQty reads it to choose the arithmetic.
        /// </summary>
        private bool _isRemoveStockQty;

        /// <summary>
        /// Distinct non-blank Class values of the products in the current mode, rebuilt by
        /// PopulateFilterList for the category picker.
        /// </summary>
        private List<string> _productCategories = new List<string>();
        private List<string> _productDepartments = new List<string>();

        /// <summary>
        /// The displayed list. Search and FilterProducts clear and refill this same instance rather
        /// than assigning a new one.
        /// </summary>
        private ObservableCollection<ProductViewModel> _products = new ObservableCollection<ProductViewModel>();

        private string _searchText;
        private string _selectedCategory;
        private string _selectedDepartment;
        private string _departmentDescription;
        /// <summary>
        /// Text snapshot of the selected product's count, taken when the panel opens; later writes
        /// to the product do not update it.
        /// </summary>
        private string _onHandQuantity;
        /// <summary>
        /// Units typed in the panel, as text. It is reset to "0" each time the panel opens and
        /// parsed by SaveStockingQty.
        /// </summary>
        private string _stockingQuantity;

        /// <summary>
        /// Codes or ids passed in by navigation; when non-empty they restrict Search to products
        /// whose Code or Id is listed.
        /// </summary>
        private List<string> _filterProducts;

        /// <summary>
        /// Object passed to IncreaseProduct or DecreaseProduct, cast to ProductViewModel;
        /// SaveStockingQty writes its count directly and posts it.
        /// </summary>
        private ProductViewModel _selectedProduct;

        #endregion

        #region Properties

        public bool ViewOnly
        {
            get { return _viewOnly; }
            set { SetProperty(ref _viewOnly, value); }
        }

        public bool IsRefreshing
        {
            get { return _refreshing; }
            set { SetProperty(ref _refreshing, value); }
        }

        public bool IsService
        {
            get { return _isService; }
            set { SetProperty(ref _isService, value); }
        }

        public bool IsMaterial
        {
            get { return _isMaterial; }
            set { SetProperty(ref _isMaterial, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }
        
        public ObservableCollection<ProductViewModel> Products
        {
            get { return _products; }
            set { SetProperty(ref _products, value); }
        }

        public List<string> ProductCategories
        {
            get { return _productCategories; }
            set { SetProperty(ref _productCategories, value); }
        }

        public List<string> ProductDepartments
        {
            get { return _productDepartments; }
            set { SetProperty(ref _productDepartments, value); }
        }

        public string SelectedCategory
        {
            get { return _selectedCategory; }
            set { SetProperty(ref _selectedCategory, value); }
        }

        public string SelectedDepartment
        {
            get { return _selectedDepartment; }
            set { SetProperty(ref _selectedDepartment, value); }
        }

        public bool IsFilter
        {
            get { return _isFilter; }
            set { SetProperty(ref _isFilter, value); }
        }

        public string DepartmentDescription
        {
            get { return _departmentDescription; }
            set { SetProperty(ref _departmentDescription, value); }
        }

        public bool CanUserAddProduct
        {
            get { return _canUserAddProduct; }
            set { SetProperty(ref _canUserAddProduct, value); }
        }

        public bool CanUserEditProduct
        {
            get { return _canUserEditProduct; }
            set { SetProperty(ref _canUserEditProduct, value); }
        }

        public bool ShowStockingQty
        {
            get { return _showStockingQty; }
            set { SetProperty(ref _showStockingQty, value); }
        }

        public bool IsRemoveStockQty
        {
            get { return _isRemoveStockQty; }
            set { SetProperty(ref _isRemoveStockQty, value); }
        }

        public string StockingQuantity
        {
            get { return _stockingQuantity; }
            set { SetProperty(ref _stockingQuantity, value); }
        }

        public string OnHandQuantity
        {
            get { return _onHandQuantity; }
            set { SetProperty(ref _onHandQuantity, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command that does not observe CanNavigate; Search and
        /// FilterProducts hand these instances to every ProductViewModel they create.
        /// </summary>
        public ICommand CommandProductDetails { get { return new Command(ProductDetails); } }

        public DelegateCommand CommandSearch { get; set; }

        public DelegateCommand CommandRefresh { get; set; }

        public DelegateCommand CommandNewProduct { get; set; }

        public DelegateCommand<ProductViewModel> CommandEditProduct { get; set; }

        public DelegateCommand CommandScan { get; set; }

        public DelegateCommand<ProductViewModel> CommandPrint { get; set; }

        public DelegateCommand CommandFilterProducts { get; set; }

        public ICommand CommandDecreaseProduct { get { return new Command(DecreaseProduct); } }

        public ICommand CommandIncreaseProduct { get { return new Command(IncreaseProduct); } }

        public ICommand CommandCloseStockingQty { get { return new Command(CloseStockingQty); } }

        /// <summary>
        /// Unlike the other stock commands, this is assigned a DelegateCommand in the constructor,
        /// so it is disabled while CanNavigate is false.
        /// </summary>
        public ICommand CommandSaveStockingQty { get; set; }

        #endregion

        public ProductsPageViewModel(INavigationService navigationService,
                                   IServiceClient serviceClient,
                                   IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // ctor

            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            // Every DelegateCommand here observes CanNavigate, so each is disabled while a
            // navigation or save has cleared that flag and enabled again once it is set back.
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandNewProduct = new DelegateCommand(NewProduct).ObservesCanExecute(() => CanNavigate);
            CommandEditProduct = new DelegateCommand<ProductViewModel>(EditProduct).ObservesCanExecute(() => CanNavigate);
            CommandScan = new DelegateCommand(ScanBarcode).ObservesCanExecute(() => CanNavigate);
            CommandPrint = new DelegateCommand<ProductViewModel>(Print).ObservesCanExecute(() => CanNavigate);
            CommandFilterProducts = new DelegateCommand(FilterProducts).ObservesCanExecute(() => CanNavigate);
            CommandSaveStockingQty = new DelegateCommand(SaveStockingQty).ObservesCanExecute(() => CanNavigate);
        }

        public override async void Initialize(INavigationParameters parameters)
        {
            // Clears any list left from an earlier visit before the mode is read; the null check
            // covers a collection set to null through the setter.
            Products?.Clear();

            // Missing keys yield false, so with neither parameter the page lists ordinary
            // products.
            IsService = parameters.GetValue<bool>("Service");
            IsMaterial = parameters.GetValue<bool>("IsMaterial");

            IsFilter = false;

            // Must run after IsService and IsMaterial are set, because it filters the cache by
            // both.
            PopulateFilterList();

            DepartmentDescription = IsMaterial ? AppResources.StringType : AppResources.StringDepartment;

            // In a garage business the titles are the spares, consumables, or services and labour
            // labels; other businesses get the product, materials or services labels. When both
            // flags are true, IsMaterial decides the title.
            if (!IsService && !IsMaterial)
                Title = App.BusinessEntityConfiguration.Category == BusinessCategories.Garage ? AppResources.StringSpares : AppResources.StringProduct;
            else if (IsMaterial)
                Title = App.BusinessEntityConfiguration.Category == BusinessCategories.Garage ? AppResources.StringConsumables : AppResources.TitleMaterials;
            else
                Title = App.BusinessEntityConfiguration.Category == BusinessCategories.Garage ? AppResources.StringServicesLabour : AppResources.TitleServices;

            // Defaults to true when never set, so products are reloaded on entry unless this
            // preference was turned off; the reload is awaited before base.Initialize runs.
            var loadProductsBeforeSearch = Preferences.Get("LoadProductsBeforeSearch", true);

            if (loadProductsBeforeSearch)
                await LoadProducts(IsMaterial);

            base.Initialize(parameters);
        }

        private async void ScanBarcode()
        {
            // Scanning is skipped on desktop devices.
            if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                return;

            // With a handheld scanner preferred the method does nothing further; only the camera
            // path navigates.
            var useHandheldScanner = Preferences.Get("HandheldScanner", false);

            if (!useHandheldScanner)
            {
                // Checks camera permission first and asks only when it is not already granted; if
                // it is still not granted, the method ends without navigating.
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CameraPermission>();
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>();

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    return;

                await NavigationService.NavigateAsync("BarcodePage");
            }
        }

        /// <summary>
        /// Runs on each arrival, including returns from other pages, so rights, filter lists and
        /// the code list are recomputed every time.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            ViewOnly = parameters.GetValue<bool>("ViewOnly");

            // Add and edit rights need both a page that is not view-only and the matching access
            // from UserControlHelper.
            CanUserAddProduct = !ViewOnly && UserControlHelper.UserHasAccessToAdd();
            CanUserEditProduct = !ViewOnly && UserControlHelper.UserHasAccessToEdit();

            var barcode = parameters.GetValue<string>("Barcode");

            // This also clears SelectedCategory and SelectedDepartment on every arrival.
            PopulateFilterList();

            // A non-blank barcode replaces the search text. A missing or blank one leaves the
            // previous text in place, so returning to the page repeats the last search.
            if (!string.IsNullOrWhiteSpace(barcode))
            {
                SearchText = barcode;
            }

            // Overwritten on every arrival; a missing parameter sets it to null and so lifts any
            // earlier restriction.
            _filterProducts = parameters.GetValue<List<string>>("FilterProducts");

            // Searches only when there is a non-empty code list or search text; otherwise the list
            // is left as it was.
            if ((_filterProducts?.Any() ?? false) || !string.IsNullOrWhiteSpace(SearchText))
                Search();
        }

        /// <summary>
        /// Both lists come from products whose Service and IsMaterial flags equal the page's mode.
        /// Example: classes "A", "A", blank and "B" give ["A", "B"].
        /// </summary>
        private void PopulateFilterList()
        {
            var products = LocalSettings.Products.Where(p => p.Service == IsService && p.IsMaterial == IsMaterial);

            // Product Categories
            ProductCategories = products.Where(p => !string.IsNullOrWhiteSpace(p.Class)).Select(p => p.Class).Distinct().ToList();

            // Reset Selection
            SelectedCategory = null;

            // Product Departments
            ProductDepartments = products.Where(p => !string.IsNullOrWhiteSpace(p.Department)).Select(p => p.Department).Distinct().ToList();

            // Reset Selection
            SelectedDepartment = null;
        }

        /// <summary>
        /// Only IsService picks the target here, so in material mode this opens ProductSetupPage,
        /// unlike EditProduct.
        /// </summary>
        private async void ProductDetails(object product)
        {
            // Clearing CanNavigate disables the observing commands until the navigation returns;
            // it is set back even when nothing navigates.
            CanNavigate = false;

            if (product != null && !ViewOnly)
            {
                await NavigationService.NavigateAsync(IsService ? "ServiceSetupPage" : "ProductSetupPage", new NavigationParameters
                                                       {
                                                           { "Product", (ProductViewModel)product },
                                                       });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Passes the product, which may be null, to PrintProductCode; view-only mode does not stop
        /// printing.
        /// </summary>
        private async void Print(ProductViewModel productViewModel)
        {
            CanNavigate = false;

            await NavigationService.NavigateAsync("PrintProductCode", new NavigationParameters
                                                                       {
                                                                           { "Product", productViewModel },
                                                                       });

            CanNavigate = true;
        }

        /// <summary>
        /// Target is MaterialSetupPage in material mode, otherwise ServiceSetupPage or
        /// ProductSetupPage by IsService; no Product parameter is passed.
        /// </summary>
        private async void NewProduct()
        {
            CanNavigate = false;

            if (!ViewOnly)
            {
                if (IsMaterial)
                    await NavigationService.NavigateAsync("MaterialSetupPage");
                else
                    await NavigationService.NavigateAsync(IsService ? "ServiceSetupPage" : "ProductSetupPage");
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Same page choice as NewProduct, with the chosen product passed as "Product".
        /// </summary>
        private async void EditProduct(ProductViewModel productViewModel)
        {
            CanNavigate = false;

            if (!ViewOnly)
            {
                if (IsMaterial)
                {
                    await NavigationService.NavigateAsync("MaterialSetupPage", new NavigationParameters
                                                                               {
                                                                                   { "Product", productViewModel },
                                                                               });
                }
                else
                {
                    await NavigationService.NavigateAsync(IsService ? "ServiceSetupPage" : "ProductSetupPage", new NavigationParameters
                                                                                                              {
                                                                                                                  { "Product", productViewModel },
                                                                                                              });
                }
            }

            CanNavigate = true;
        }

        private void Search()
        {
            // Marks the list as a search result so Refresh repeats Search.
            IsFilter = false;

            IsRefreshing = true;

            Products.Clear();

            // Proceeds when at least one cached product matches the mode on any one of Service,
            // Labour or IsMaterial; a null cache or no such product leaves the list empty.
            if (LocalSettings.Products?.Any(c => c.Service == IsService || c.Labour == IsService || c.IsMaterial == IsMaterial) ?? false)
            {
                // The mode picks the ProductHelper subset, ordered by ShortDesc. It feeds the
                // plain and text searches but not the code-list case below.
                var products = (IsService ? ProductHelper.GetServicesAndLabours(LocalSettings.Products)
                                          : IsMaterial ? ProductHelper.GetConsumables(LocalSettings.Products)
                                                       : ProductHelper.GetSpares(LocalSettings.Products))?.OrderBy(c => c.ShortDesc);

                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    // A code list with no text lists every cached product whose Code or Id is
                    // listed, taken from the whole cache rather than the mode subset.
                    if (_filterProducts?.Any() ?? false)
                    {
                        foreach (var product in LocalSettings.Products.Where(c => _filterProducts.Any(d => d == c.Code || d == c.Id)).OrderBy(c => c.ShortDesc))
                            Products.Add(new ProductViewModel(CommandProductDetails, CommandDecreaseProduct, CommandIncreaseProduct, product));
                    }
                    else
                    {
                        foreach (var product in products)
                            Products.Add(new ProductViewModel(CommandProductDetails, CommandDecreaseProduct, CommandIncreaseProduct, product));
                    }
                }
                else
                {
                    // Trimming writes back through the property, so the bound entry shows the
                    // trimmed text.
                    SearchText = SearchText.Trim();

                    // Keeps a product when the code list is null, empty or holds its Code or Id,
                    // and one of fifteen text fields contains the text, compared upper-cased; null
                    // fields never match. Example: " ab " becomes "AB", matching a Code "Cab1" or
                    // a Vendor "Slab".
                    foreach (var product in products.Where(c => (_filterProducts == null ||
                                                                 !_filterProducts.Any() ||
                                                                 _filterProducts.Any(d => d == c.Code || d == c.Id)) &&
                                                                ((c.Code?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Description?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.ShortDesc?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Class?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Color?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Size?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.ClassDescription?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Manufacturer?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Department?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.DepartmentDescription?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Fineline?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.FinelineDescription?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.SKU?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.UPC?.ToUpper().Contains(SearchText?.ToUpper()) ?? false) ||
                                                                 (c.Vendor?.ToUpper().Contains(SearchText?.ToUpper()) ?? false))).OrderBy(c => c.ShortDesc))
                    {
                        Products.Add(new ProductViewModel(CommandProductDetails, CommandDecreaseProduct, CommandIncreaseProduct, product));
                    }
                }
            }

            // Cleared on every path, including an empty result.
            IsRefreshing = false;
        }

        private async void FilterProducts()
        {
            IsRefreshing = true;

            Products.Clear();

            // Same mode guard as Search.
            if (LocalSettings.Products?.Any(c => c.Service == IsService || c.Labour == IsService || c.IsMaterial == IsMaterial) ?? false)
            {
                // With neither picker set, the list stays cleared and an alert asks for a
                // selection.
                if (string.IsNullOrWhiteSpace(SelectedCategory) && string.IsNullOrWhiteSpace(SelectedDepartment))
                {
                    IsRefreshing = false;

                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorPleaseSelectFilterItems, null, null);

                    return;
                }

                // Matching is exact and case-sensitive on Class and Department, over the whole
                // cache rather than the current mode. Example: category "A" with department "D"
                // keeps only products having both; "A" alone keeps every Class "A" product.
                if (!string.IsNullOrWhiteSpace(SelectedCategory) && !string.IsNullOrWhiteSpace(SelectedDepartment))
                {
                    foreach (var product in LocalSettings.Products.Where(c => c.Class == SelectedCategory && c.Department == SelectedDepartment).OrderBy(c => c.ShortDesc))
                    {
                        Products.Add(new ProductViewModel(CommandProductDetails, CommandDecreaseProduct, CommandIncreaseProduct, product));
                    }
                }
                else if (!string.IsNullOrWhiteSpace(SelectedCategory))
                {
                    foreach (var product in LocalSettings.Products.Where(c => c.Class == SelectedCategory).OrderBy(c => c.ShortDesc))
                    {
                        Products.Add(new ProductViewModel(CommandProductDetails, CommandDecreaseProduct, CommandIncreaseProduct, product));
                    }
                }
                else if (!string.IsNullOrWhiteSpace(SelectedDepartment))
                {
                    foreach (var product in LocalSettings.Products.Where(c => c.Department == SelectedDepartment).OrderBy(c => c.ShortDesc))
                    {
                        Products.Add(new ProductViewModel(CommandProductDetails, CommandDecreaseProduct, CommandIncreaseProduct, product));
                    }
                }
            }


            IsRefreshing = false;
        }

        private async void Refresh()
        {
            try
            {
                IsRefreshing = true;

                // The reload is awaited before the list is rebuilt from the cache.
                await LoadProducts(IsMaterial);

                if (!IsFilter)
                    Search();
                else
                    FilterProducts();
            }
            catch (Exception e)
            {
                // A failure in the reload or rebuild hides any loading dialog and stops the
                // refresh indicator. With internet access the error goes to App Center Crashes and
                // its message is shown; otherwise an offline alert appears.
                UserDialogs.Instance.HideLoading();

                IsRefreshing = false;

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message, null, null);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
        }

        private async void SaveStockingQty()
        {
            // Count to restore. It is non-null only between the new count being written and a
            // confirmed save, which tells the catch block whether to roll back.
            int? previousQty = null;

            try
            {
                // Blank input closes the panel without saving.
                if (string.IsNullOrWhiteSpace(StockingQuantity))
                {
                    ShowStockingQty = false;
                    return;
                }

                // Text that is not a whole number parses as 0, so it closes the panel silently,
                // just as an entered zero does.
                var qty = int.TryParse(StockingQuantity, out var amount) ? amount : 0;

                // A negative number shows an error and keeps the panel open.
                if (qty < 0)
                {
                    await UserDialogs.Instance.AlertAsync(string.Format(AppMessages.ErrorStockUnit, AppResources.StringNoOfUnits), null, null);
                    return;
                }

                if (qty == 0)
                {
                    ShowStockingQty = false;
                    return;
                }

                // -100 means no valid result. It survives only when a removal exceeds stock; the
                // check below then skips saving, and the panel stays open.
                var totalQty = -100;

                // Example: with 5 on hand, removing 3 gives 2, adding 4 gives 9, and removing 7
                // shows an error and saves nothing. Removing exactly 5 gives 0, which still saves.
                if (IsRemoveStockQty)
                {
                    if (qty > _selectedProduct.OnHandQuantity)
                    {
                        var msg = string.Format(AppMessages.ErrorStockUnitMax, AppResources.StringNoOfUnits, AppResources.StringOnHand);
                        await UserDialogs.Instance.AlertAsync(msg, null, null);
                    }
                    else
                    {
                        totalQty = _selectedProduct.OnHandQuantity - qty;
                    }
                }
                else
                {
                    totalQty = _selectedProduct.OnHandQuantity + qty;
                }

                if (totalQty >= 0)
                {
                    // The new count is written into the shared ProductViewModel before the user
                    // confirms. Answering No, or a failed save, restores the previous count.
                    previousQty = _selectedProduct.OnHandQuantity;
                    _selectedProduct.OnHandQuantity = totalQty;

                    // Observing commands stay disabled from here through the confirmation and the
                    // post, until the finally block.
                    CanNavigate = false;

                    if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                    {
                        _selectedProduct.OnHandQuantity = previousQty.Value;
                        return;
                    }

                    UserDialogs.Instance.ShowLoading();

                    // Posts the whole product with NewProduct false, scoped to the current
                    // business and sent with the stored device token.
                    var response = await ServiceClient.PostAsync<ProductRequest, ProductResponse>(MethodOperations.BusinessUpdate,
                                                                                                  "Post",
                                                                                                  "{0}/Product/SaveProduct",
                                                                                                  new ProductRequest
                                                                                                  {
                                                                                                      BusinessId = App.BusinessEntityConfiguration.Id,
                                                                                                      Product = _selectedProduct,
                                                                                                      NewProduct = false,
                                                                                                  },
                                                                                                  LocalSettings.DeviceInfo.Token);

                    UserDialogs.Instance.HideLoading();

                    // A non-null response counts as success; clearing previousQty keeps the new
                    // count if a later step throws.
                    if (response is not null)
                    {
                        previousQty = null;

                        await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);

                        // Refresh reloads and rebuilds the list. It is not awaited, so the panel
                        // is closed below while it runs.
                        Refresh();
                    }
                    else
                    {
                        // A null response restores the old count without a message, and the panel
                        // still closes.
                        _selectedProduct.OnHandQuantity = previousQty.Value;
                    }

                    // Reached after success or a null response; answering No returned earlier and
                    // left the panel open.
                    ShowStockingQty = false;
                }
            }
            catch (Exception e)
            {
                // Any exception, from a dialog or the post, hides loading and restores the count
                // if it had been written, then is reported as in Refresh.
                UserDialogs.Instance.HideLoading();

                if (previousQty.HasValue)
                    _selectedProduct.OnHandQuantity = previousQty.Value;

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message, null, null);
                    return;
                }

                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
            }
            finally
            {
                // Runs on every exit, including early returns made before CanNavigate was cleared.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Opens the panel in add mode for the tapped product, showing its current count and a
        /// starting quantity of 0; null input is ignored.
        /// </summary>
        private void IncreaseProduct(object product)
        {
            if (product != null)
            {
                _selectedProduct = (ProductViewModel)product;

                OnHandQuantity = _selectedProduct.OnHandQuantity.ToString();
                StockingQuantity = "0";
                IsRemoveStockQty = false;
                ShowStockingQty = true;
            }
        }

        /// <summary>
        /// Same as IncreaseProduct but in remove mode, where SaveStockingQty rejects removing more
        /// than the count.
        /// </summary>
        private void DecreaseProduct(object product)
        {
            if (product != null)
            {
                _selectedProduct = (ProductViewModel)product;

                OnHandQuantity = _selectedProduct.OnHandQuantity.ToString();
                StockingQuantity = "0";
                IsRemoveStockQty = true;
                ShowStockingQty = true;
            }
        }

        /// <summary>
        /// Hides the panel without saving. The selected product and typed text stay until the panel
        /// is reopened, which resets them.
        /// </summary>
        private void CloseStockingQty()
        {
            ShowStockingQty = false;
        }
    }
}
