/*
 * Backs a lookup page where the user picks items of one service item type (spare, service,
 * consumable or labour), either as single products, as product classes or as departments.
 * Initialize reads the type and the grouping mode from the navigation parameters, sets the title
 * and mode flags, and can load products first. It then copies the matching products from
 * LocalSettings.Products into _masterFilteredList. Search and Refresh rebuild Products, Categories
 * or Departments from that list, and Selected toggles entries in SelectedProductList, which
 * SelectedProduct hands back to the previous page. Every DelegateCommand is gated on CanNavigate,
 * which the async handlers clear while they await and then restore.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    /// <summary>
    /// Works in one of three modes fixed by _classificationType; Search, Selected,
    /// ViewSelectedProducts and ProductDetails all branch on it, so a new mode needs a case in
    /// each.
    /// </summary>
    public class AMCItemsLookupPageViewModel : ViewModelBase
    {

        #region Constructor

        public AMCItemsLookupPageViewModel(INavigationService navigationService, IServiceClient serviceClient,
                                           IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute re-queries CanExecute whenever CanNavigate raises a change, so
            // setting CanNavigate to false in any handler disables all five of these commands
            // until it is set back.
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandSelectedProduct = new DelegateCommand(SelectedProduct).ObservesCanExecute(() => CanNavigate);
            CommandSelected = new DelegateCommand<object>(Selected).ObservesCanExecute(() => CanNavigate);
            CommandViewSelectedProducts = new DelegateCommand(ViewSelectedProducts).ObservesCanExecute(() => CanNavigate);
        }

        #endregion
        #region Commands
        /// <summary>
        /// A new Command is built on each read and it has no CanExecute. Each ProductViewModel made
        /// in Search gets the instance read at that moment, and ProductDetails still clears and
        /// restores CanNavigate itself.
        /// </summary>
        public ICommand CommandProductDetails => new Command(ProductDetails);
        public DelegateCommand CommandSearch { get; set; }
        public DelegateCommand CommandRefresh { get; set; }
        public DelegateCommand<object> CommandSelected { get; private set; }
        public DelegateCommand CommandSelectedProduct { get; private set; }
        public DelegateCommand CommandViewSelectedProducts { get; private set; }
        #endregion
        #region Private Members
        /// <summary>
        /// Holds the products of the current service item type and is the only source Search reads.
        /// FilterServiceItemsByType replaces it with a new list.
        /// </summary>
        List<Product> _masterFilteredList = new List<Product>();
        /// <summary>
        /// In Item mode it holds ProductViewModel entries, otherwise AMCItemsViewModel entries.
        /// Members are read through dynamic, so Code, Name, ShortDesc and the others are resolved
        /// at run time on whatever type was stored.
        /// </summary>
        List<object> _selectedProductList = new List<object>();

        ObservableCollection<ProductViewModel> _products = new ObservableCollection<ProductViewModel>();
        ObservableCollection<AMCItemsViewModel> _categories = new ObservableCollection<AMCItemsViewModel>();
        ObservableCollection<AMCItemsViewModel> _departments = new ObservableCollection<AMCItemsViewModel>();
        #endregion

        #region Public Members
        private bool _refreshing;
        private bool _isProductSelected;
        private int _selectedProductsCount;
        private bool _byItem;
        private bool _byClass;
        private bool _byDepartment;
        private string _searchText;
        private string _titleDescription;
        private ServiceItemType _serviceItemType;
        private ClassificationType _classificationType;

        #endregion

        #region Public Properties

        public bool IsRefreshing
        {
            get => _refreshing;
            set => SetProperty(ref _refreshing, value);
        }
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        public ObservableCollection<ProductViewModel> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }
        public ObservableCollection<AMCItemsViewModel> Categories
        {
            get => _categories;
            set => SetProperty(ref _categories, value);
        }
        public ObservableCollection<AMCItemsViewModel> Departments
        {
            get => _departments;
            set => SetProperty(ref _departments, value);
        }
        /// <summary>
        /// Selected adds and removes entries in place, which raises no change for this property.
        /// Bindings should follow SelectedProductsCount and IsProductSelected, which Selected
        /// updates after each toggle.
        /// </summary>
        public List<object> SelectedProductList
        {
            get => _selectedProductList;
            set => SetProperty(ref _selectedProductList, value);
        }
        public bool IsProductSelected
        {
            get => _isProductSelected;
            set => SetProperty(ref _isProductSelected, value);
        }
        public int SelectedProductsCount
        {
            get => _selectedProductsCount;
            set => SetProperty(ref _selectedProductsCount, value);
        }

        public string TitleDescription
        {
            get => _titleDescription;
            set => SetProperty(ref _titleDescription, value);
        }

        /// <summary>
        /// After Initialize, exactly one of ByItem, ByClass and ByDepartment is true when the
        /// classification type is Item, Class or Department. For any other value all three keep
        /// their default of false.
        /// </summary>
        public bool ByItem
        {
            get => _byItem;
            set => SetProperty(ref _byItem, value);
        }

        public bool ByClass
        {
            get => _byClass;
            set => SetProperty(ref _byClass, value);
        }

        public bool ByDepartment
        {
            get => _byDepartment;
            set => SetProperty(ref _byDepartment, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The steps run in this order: read parameters, set the title and flags, optionally await
        /// LoadProducts, fill the master list, and call base.Initialize last. No Search runs here,
        /// so the lists stay empty until the user searches or refreshes.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            // A missing key gives the enum's default value. A type with no matching case leaves
            // TitleDescription unset, and FilterServiceItemsByType then leaves the master list
            // empty.
            _serviceItemType = parameters.GetValue<ServiceItemType>("AMCServiceItemType");
            _classificationType = parameters.GetValue<ClassificationType>("ClassificationType");

            switch (_serviceItemType)
            {
                case ServiceItemType.Spare:
                    TitleDescription = AppResources.StringSpares;
                    break;
                case ServiceItemType.Service:
                    TitleDescription = AppResources.StringServices;
                    break;
                case ServiceItemType.Consumable:
                    TitleDescription = AppResources.StringConsumables;
                    break;
                case ServiceItemType.Labour:
                    TitleDescription = AppResources.StringLabour;
                    break;
            }

            switch (_classificationType)
            {
                case ClassificationType.Item:
                    ByItem = true;
                    ByClass = ByDepartment = false;
                    break;
                case ClassificationType.Class:
                    ByClass = true;
                    ByDepartment = ByItem = false;
                    break;
                case ClassificationType.Department:
                    ByDepartment = true;
                    ByClass = ByItem = false;
                    break;
            }

            SelectedProductsCount = 0;

            // The preference defaults to true, so on a device where it was never stored, products
            // are loaded before the first search.
            if (Preferences.Get("LoadProductsBeforeSearch", true))
            {
                await LoadProducts(false);
            }

            // Runs whether or not the load happened, so the master list reflects whatever
            // LocalSettings.Products holds at this point.
            FilterServiceItemsByType();

            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

        }

        /// <summary>
        /// Returns to the previous page with the current selection under the "ProductList" key. The
        /// list is passed as this same List instance.
        /// </summary>
        private async void SelectedProduct()
        {
            CanNavigate = false;
            await NavigationService.GoBackAsync(new NavigationParameters {{"ProductList", SelectedProductList}});
            CanNavigate = true;
        }

        /// <summary>
        /// Toggles the tapped item's Selected flag, then brings SelectedProductList in line with
        /// it. For example, with an empty list, tapping product A sets A.Selected to true and adds
        /// A, giving a count of 1. Tapping A again sets it to false, and because an entry with A's
        /// Code exists, RemoveAll drops it without adding it back, giving a count of 0. With an
        /// empty list the item is added whatever its flag now is.
        /// </summary>
        private void Selected(object selectedValue)
        {
            switch (_classificationType)
            {
                case ClassificationType.Item:
                {
                    // The command parameter must be a ProductViewModel in Item mode and an
                    // AMCItemsViewModel in the other modes. Otherwise the cast throws
                    // InvalidCastException.
                    var product = (ProductViewModel) selectedValue;
                    product.Selected = !product.Selected;

                    if (SelectedProductList.Count > 0)
                    {
                        // Matches by Code and removes every entry with an equal Code, so a
                        // ProductViewModel marked before a reload is replaced by this instance
                        // when its Selected flag is now set.
                        if (!SelectedProductList.Any(x => ((dynamic) x).Code == product.Code))
                        {
                            SelectedProductList.Add(product);
                        }
                        else
                        {
                            SelectedProductList.RemoveAll(x => ((dynamic) x).Code == product.Code);
                            if (product.Selected) SelectedProductList.Add(product);

                        }
                    }
                    else
                    {
                        SelectedProductList.Add(product);
                    }
                   
                    // Both values are recomputed from the list after every toggle, so the badge
                    // count and the selected flag always match the list's real size.
                    IsProductSelected = SelectedProductList.Count > 0;
                    SelectedProductsCount = SelectedProductList.Count;
                    break;
                }

                case ClassificationType.Class:
                {
                    var productClassViewModel = (AMCItemsViewModel) selectedValue;
                    productClassViewModel.Selected = !productClassViewModel.Selected;

                    if (SelectedProductList.Count > 0)
                    {
                        // Class entries are matched by Name, and the else branch removes every
                        // entry with an equal Name, so after a search rebuilds Categories an
                        // older instance is replaced by this one when it is now selected.
                        if (!SelectedProductList.Any(x => ((dynamic) x).Name == productClassViewModel.Name))
                        {
                            SelectedProductList.Add(productClassViewModel);
                        }
                        else
                        {
                            SelectedProductList.RemoveAll(x => ((dynamic) x).Name == productClassViewModel.Name);
                            if (productClassViewModel.Selected) SelectedProductList.Add(productClassViewModel);

                        }
                    }
                    else
                    {
                        SelectedProductList.Add(productClassViewModel);
                    }
                    
                    IsProductSelected = SelectedProductList.Count > 0;
                    SelectedProductsCount = SelectedProductList.Count;
                    break;
                }

                // Departments follow the same Name-based matching as classes, with Name holding
                // the department value that Search put into each AMCItemsViewModel.
                case ClassificationType.Department:
                {
                    var productDepartmentViewModel = (AMCItemsViewModel) selectedValue;
                    productDepartmentViewModel.Selected = !productDepartmentViewModel.Selected;

                    if (SelectedProductList.Count > 0)
                    {
                        if (!SelectedProductList.Any(x => ((dynamic) x).Name == productDepartmentViewModel.Name))
                        {
                            SelectedProductList.Add(productDepartmentViewModel);
                        }
                        else
                        {
                            SelectedProductList.RemoveAll(x => ((dynamic) x).Name == productDepartmentViewModel.Name);
                            if (productDepartmentViewModel.Selected) SelectedProductList.Add(productDepartmentViewModel);
                            
                        }
                    }
                    else
                    {
                        SelectedProductList.Add(productDepartmentViewModel);
                    }

                    IsProductSelected = SelectedProductList.Count > 0;
                    SelectedProductsCount = SelectedProductList.Count;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the current selection as an alert, one entry per line. With nothing selected it
        /// shows an error instead and restores CanNavigate before returning early, so the commands
        /// do not stay disabled.
        /// </summary>
        private async void ViewSelectedProducts()
        {
            CanNavigate = false;

            if (!SelectedProductList.Any())
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoProductsSelected,
                                                      AppResources.StringError,
                                                      AppResources.StringOK);
                CanNavigate = true;
                return;

            }

            var msg = string.Empty;

            switch (_classificationType)
            {
                case ClassificationType.Item:
                    // Each entry's ShortDesc becomes one line. A null value joins as an empty
                    // line.
                    msg = string.Join(Environment.NewLine, SelectedProductList.Select(p => ((dynamic) p).ShortDesc));
                    break;
                case ClassificationType.Class:
                    // ClassName and DepartmentName are bound at run time through dynamic. If the
                    // stored entry type lacks the member, a RuntimeBinderException is thrown when
                    // the alert text is built.
                    msg = string.Join(Environment.NewLine, SelectedProductList.Select(p => ((dynamic) p).ClassName));
                    break;
                case ClassificationType.Department:
                    msg = string.Join(Environment.NewLine, SelectedProductList.Select(p => ((dynamic) p).DepartmentName));
                    break;
            }

            await UserDialogs.Instance.AlertAsync(msg, AppResources.StringSelectedItems, AppResources.StringOK);

            CanNavigate = true;
        }

        /// <summary>
        /// ToList takes a snapshot, so later changes to LocalSettings.Products are only seen after
        /// this runs again. A service item type with no case here leaves the previous list in
        /// place.
        /// </summary>
        private void FilterServiceItemsByType()
        {
            switch (_serviceItemType)
            {
                case ServiceItemType.Spare:
                    _masterFilteredList = LocalSettings.Products.GetSpares().ToList();
                    break;
                case ServiceItemType.Service:
                    _masterFilteredList = LocalSettings.Products.GetServices().ToList();
                    break;
                case ServiceItemType.Consumable:
                    _masterFilteredList = LocalSettings.Products.GetConsumables().ToList();
                    break;
                case ServiceItemType.Labour:
                    _masterFilteredList = LocalSettings.Products.GetLabours().ToList();
                    break;
            }
        }

        /// <summary>
        /// Opens the detail page only in Item mode and only for a non-null parameter. In every
        /// other case it does nothing, but it still restores CanNavigate.
        /// </summary>
        private async void ProductDetails(object product)
        {
            CanNavigate = false;

            if (_classificationType == ClassificationType.Item)
            {
                if (product != null)
                    await NavigationService.NavigateAsync("ProductDetailPage",
                                                          new NavigationParameters
                                                              {
                                                                  {"Product", (ProductViewModel) product}
                                                              });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Rebuilds the collection for the current mode from _masterFilteredList, filtered by
        /// SearchText. IsRefreshing is true for the duration and false on every exit path.
        /// </summary>
        private void Search()
        {
            IsRefreshing = true;

            // Only an empty list returns early, leaving the displayed collections untouched. A
            // null list gives null, which is not equal to false, so it continues, and each case
            // below guards against null.
            if (_masterFilteredList?.Any() == false)
            {
                IsRefreshing = false;
                return;
            }

            // The text is trimmed and upper-cased once, and each candidate field is upper-cased
            // before Contains. This makes the match case-insensitive. Whitespace-only input counts
            // as no search text, which lists everything.
            var searchTextUpper = SearchText?.Trim()?.ToUpper();
            var hasSearchText = !string.IsNullOrWhiteSpace(searchTextUpper);

            switch (_classificationType)
            {
                case ClassificationType.Item:
                    Products.Clear();

                    // The else on the inner if pairs with !hasSearchText, not with the null check.
                    // With text "AB", a product whose Code is "XAB1" or whose Vendor is "Abc Ltd"
                    // matches, because any one of the thirteen fields containing the text is
                    // enough. Results are sorted by ShortDesc either way.
                    if (_masterFilteredList != null)
                        if (!hasSearchText)
                            foreach (var product in _masterFilteredList.OrderBy(c => c.ShortDesc))
                                Products.Add(new ProductViewModel(CommandProductDetails, product));
                        else
                            foreach (var product in _masterFilteredList.Where(c => !string.IsNullOrWhiteSpace(SearchText) && (c.Code?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.Description?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.ShortDesc?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.Class?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.ClassDescription?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.Manufacturer?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.Department?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.DepartmentDescription?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.Fineline?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.FinelineDescription?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.SKU?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.UPC?.ToUpper()?.Contains(searchTextUpper) == true ||
                                                                                                                              c.Vendor?.ToUpper()?.Contains(searchTextUpper) == true)).OrderBy(e => e.ShortDesc))
                                Products.Add(new ProductViewModel(CommandProductDetails, product));

                    break;
                case ClassificationType.Class:
                    Categories.Clear();

                    // Builds one entry per distinct non-blank Class value. Distinct is
                    // case-sensitive, so "Filters" and "FILTERS" give two entries. The text is
                    // matched against the class value only, and the entries are not sorted.
                    var classDesc = _masterFilteredList?
                                          .Where(m => !string.IsNullOrWhiteSpace(m.Class))
                                          .Select(m => m.Class)
                                          .Distinct();

                    if (classDesc != null)
                    {
                        if (!hasSearchText)
                        {
                            foreach (var desc in classDesc)
                            {
                                // Each rebuild makes new AMCItemsViewModel instances with only
                                // Name set. That is why Selected matches class entries by Name
                                // rather than by reference.
                                Categories.Add(new AMCItemsViewModel() {Name = desc});
                            }
                        }
                        else
                        {
                            foreach (var desc in classDesc.Where(c => !string.IsNullOrWhiteSpace(c) && c.ToUpper()?.Contains(searchTextUpper) == true))
                            {
                                Categories.Add(new AMCItemsViewModel() {Name = desc});
                            }
                        }
                    }

                    break;
                case ClassificationType.Department:
                    Departments.Clear();

                    // Same pattern as classes, using the Department field.
                    var deptDesc = _masterFilteredList?
                                         .Where(m => !string.IsNullOrWhiteSpace(m.Department))
                                         .Select(m => m.Department)
                                         .Distinct();

                    if (deptDesc != null)
                    {
                        if (!hasSearchText)
                        {
                            foreach (var desc in deptDesc)
                            {
                                Departments.Add(new AMCItemsViewModel() {Name = desc});
                            }
                        }
                        else
                        {
                            foreach (var desc in deptDesc.Where(c => !string.IsNullOrWhiteSpace(c) && c.ToUpper()?.Contains(searchTextUpper) == true))
                            {
                                Departments.Add(new AMCItemsViewModel() {Name = desc});
                            }
                        }
                    }

                    break;
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Reloads products, refilters by type, then reruns Search so the current SearchText is
        /// applied to the fresh data. Search sets IsRefreshing to true and back to false itself.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                IsRefreshing = true;

                await LoadProducts(false);
                FilterServiceItemsByType();

                IsRefreshing = false;

                Search();
            }
            catch (Exception ex)
            {
                // Any failure in the load, filter or search lands here. The loading dialog is
                // hidden and the refresh indicator is cleared, so the page does not stay busy.
                UserDialogs.Instance.HideLoading();
                IsRefreshing = false;

                // Online failures are reported to App Center and shown with the exception's
                // message. With no internet access, the fixed offline message is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(ex);

                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline,
                                                          AppResources.StringOK);
                }
            }
        }

        #endregion
    }
}
