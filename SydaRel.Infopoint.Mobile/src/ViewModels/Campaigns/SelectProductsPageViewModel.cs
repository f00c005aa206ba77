/*
 * Lets the user pick campaign products, or classes, finelines or departments grouped from the
 * cached product list, and hands the picks back to the previous page. Initialize copies the
 * incoming picks into _selectedProducts, then sets ShowSelected and SelectedCategory, whose
 * setters run Search. Search rebuilds the Products rows from LocalSettings.Products and marks each
 * row selected by matching it against _selectedProducts. SelectProduct keeps that list in step
 * with row toggles, Refresh reloads the cache and searches again, and Select navigates back with
 * the current category's picks. CanNavigate is switched off while a handler runs, which disables
 * every command.
 */
using System.Collections.Generic;
using Acr.UserDialogs;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Campaigns
{
    /// <summary>
    /// Keeps two views of the selection: the rows in Products, which Search rebuilds from scratch,
    /// and _selectedProducts, which lasts across searches and filter changes and is what Select
    /// returns.
    /// </summary>
    public class SelectProductsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Search clears and refills this same instance rather than assigning a new collection.
        /// </summary>
        private ObservableCollection<SelectProductViewModel> _products = new ObservableCollection<SelectProductViewModel>();
        private bool _isDetailsFilled;
        private bool _productSelected;
        private bool _classSelected;
        private bool _finelineSelected;
        private bool _departmentSelected;
        private bool _itemOnly;
        private bool _refreshing;
        /// <summary>
        /// When true, Search shows only rows whose value is already in _selectedProducts.
        /// </summary>
        private bool _showSelected;

        private string _searchText;

        /// <summary>
        /// Key read from the "For" parameter; Select returns the picks under this key.
        /// </summary>
        private string _for;

        private CampaignProductCategories _selectedCategory;
        /// <summary>
        /// May also hold picks of other categories passed in by the caller; Select filters them by
        /// SelectedCategory on the way out.
        /// </summary>
        private List<CampaignProduct> _selectedProducts;

        /// <summary>
        /// Passed only to product-category rows so they can open the product setup page; class,
        /// fineline and department rows get null instead.
        /// </summary>
        public ICommand CommandProductDetails => new Command(ProductDetails);

        public DelegateCommand CommandSelect { get; private set; }

        public DelegateCommand<SelectProductViewModel> CommandSelected { get; private set; }

        public DelegateCommand CommandSearch { get; set; }

        public DelegateCommand CommandRefresh { get; set; }

        public SelectProductsPageViewModel(INavigationService navigationService
            , IServiceClient serviceClient
            , IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // All four commands observe CanNavigate, so a handler that sets it false disables
            // every command until it sets it back.
            CommandSelect = new DelegateCommand(Select).ObservesCanExecute(() => CanNavigate);
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandSelected = new DelegateCommand<SelectProductViewModel>(SelectProduct).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Saved for Select, which uses this string as the navigation parameter key.
            _for = parameters.GetValue<string>("For");
            // Only stored on a bindable property; nothing else in this class reads it.
            ItemOnly = parameters.GetValue<bool>("ItemOnly");
            // A copy, so picks made here reach the caller's list only through Select.
            _selectedProducts = parameters.GetValue<List<CampaignProduct>>("Products")?.ToList() ?? new List<CampaignProduct>();

            // Setting this runs Search if the value changes, before the category below is
            // assigned. Example: three incoming picks give true, so the list opens filtered to
            // those picks.
            ShowSelected = _selectedProducts?.Any() == true;

            // Must come after _selectedProducts is assigned, because the setter runs Search, which
            // reads it. Prism's SetProperty calls Search only when the value changes, so a
            // category equal to the field's current value does not trigger a search from this
            // line.
            SelectedCategory = parameters.GetValue<CampaignProductCategories>("Category");

            // At most one of these four flags is true, and none is when the category is some other
            // value.
            ProductSelected = SelectedCategory == CampaignProductCategories.Product;
            ClassSelected = SelectedCategory == CampaignProductCategories.Class;
            FinelineSelected = SelectedCategory == CampaignProductCategories.Fineline;
            DepartmentSelected = SelectedCategory == CampaignProductCategories.Department;

            // Base initialization runs last, after all of this page's state is set.
            base.Initialize(parameters);
        }

        /// <summary>
        /// Returns the picks to the previous page. It is async void, so it runs without being
        /// awaited; CanNavigate stays false until the back navigation completes.
        /// </summary>
        private async void Select()
        {
            CanNavigate = false;

            // Every pick of the current category kept in _selectedProducts is returned, including
            // earlier picks hidden by the current search text or the "show selected" filter. The
            // list goes back under the key given as "For", so the caller must read the same key.
            await NavigationService.GoBackAsync(
                new NavigationParameters
                {
                    {
                        _for, _selectedProducts?.Where(c => c.Category == SelectedCategory).ToList() ?? new List<CampaignProduct>()
                    }
                });

            // Set again once GoBackAsync returns, so the commands become usable again.
            CanNavigate = true;
        }

        /// <summary>
        /// The row's Selected state after SetSelection decides whether its value is removed from or
        /// added to _selectedProducts. Matching is by Value only.
        /// </summary>
        private void SelectProduct(SelectProductViewModel selectProductViewModel)
        {
            CanNavigate = false;

            selectProductViewModel.SetSelection();

            if (!selectProductViewModel.Selected)
            {
                // Removing the deselected value keeps later Search runs from marking it selected
                // again, and lets the "show selected" filter drop it. Selecting a row adds it
                // here, so the pick survives later Search runs.
                _selectedProducts.RemoveAll(c => c.Value == selectProductViewModel.Value);
            }
            else if (!_selectedProducts.Any(c => c.Value == selectProductViewModel.Value))
            {
                // The row object itself is stored, so its Value and Category are what later Search
                // runs and Select read.
                _selectedProducts.Add(selectProductViewModel);
            }

            // Counts only rows on screen. Example: if the one selected value is hidden by the
            // search text, this becomes false even though _selectedProducts still holds it.
            IsDetailsFilled = Products.Any(c => c.Selected);

            CanNavigate = true;
        }

        /// <summary>
        /// Only product rows carry this command, so the argument is cast to SelectProductViewModel.
        /// A null argument skips navigation but still toggles CanNavigate.
        /// </summary>
        private async void ProductDetails(object product)
        {
            CanNavigate = false;

            if (product != null)
            {
                await NavigationService.NavigateAsync(
                    "ProductSetupPage",
                    new NavigationParameters
                    {
                        {
                            "Product", ((SelectProductViewModel)product).Product
                        }
                    });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Rebuilds Products from LocalSettings.Products for SelectedCategory, applying the
        /// ShowSelected filter and, when present, the search text, and marks rows selected from
        /// _selectedProducts.
        /// </summary>
        private void Search()
        {
            // Cleared first, so a null or empty cache leaves an empty list and IsDetailsFilled
            // false.
            Products.Clear();
            
            if (LocalSettings.Products?.Any() == true)
            {
                if (string.IsNullOrWhiteSpace(SearchText))
                {
                    if (SelectedCategory == CampaignProductCategories.Product)
                    {
                        // Product rows are sorted by ShortDesc. The ShowSelected filter accepts a
                        // pick stored under either the product's Code or its Id.
                        foreach (var product in LocalSettings.Products.Where(c => !ShowSelected || _selectedProducts.Any(d => d.Value == c.Code || d.Value == c.Id)).OrderBy(c => c.ShortDesc))
                        {
                            // Value is Code, or Id when Code is blank. Example: Code "" and Id "X"
                            // give Value "X". Matching against both Code and Id keeps a pick
                            // selected whichever of the two it was stored under.
                            Products.Add(new SelectProductViewModel(CommandProductDetails,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Product,
                                    Description = product.ShortDesc,
                                    Quantity = decimal.Zero,
                                    Value = string.IsNullOrWhiteSpace(product.Code) ? product.Id : product.Code
                                },
                                product)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Code || c.Value == product.Id)
                            });
                        }
                    }
                    else if (SelectedCategory == CampaignProductCategories.Class)
                    {
                        // One row per distinct Class. Sorting before GroupBy yields the groups in
                        // key order, because GroupBy keeps first-appearance order. Example:
                        // classes B, A, B give rows A, B, with each description taken from the
                        // group's first product.
                        foreach (var product in LocalSettings.Products.Where(c => !ShowSelected || _selectedProducts.Any(d => d.Value == c.Class))
                            .OrderBy(c => c.Class)
                            .GroupBy(c => c.Class, c => c))
                        {
                            Products.Add(new SelectProductViewModel(null,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Class,
                                    Description = product.First().ClassDescription,
                                    Quantity = decimal.Zero,
                                    Value = product.Key
                                },
                                null)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Key)
                            });
                        }
                    }
                    else if (SelectedCategory == CampaignProductCategories.Fineline)
                    {
                        // Same grouping as classes, keyed on Fineline, with the description taken
                        // from the first product of each group.
                        foreach (var product in LocalSettings.Products.Where(c => !ShowSelected || _selectedProducts.Any(d => d.Value == c.Fineline))
                            .OrderBy(c => c.Fineline)
                            .GroupBy(c => c.Fineline, c => c))
                        {
                            Products.Add(new SelectProductViewModel(null,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Fineline,
                                    Description = product.First().FinelineDescription,
                                    Quantity = decimal.Zero,
                                    Value = product.Key
                                },
                                null)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Key)
                            });
                        }
                    }
                    else if (SelectedCategory == CampaignProductCategories.Department)
                    {
                        // Same grouping, keyed on Department, with the description taken from the
                        // first product of each group.
                        foreach (var product in LocalSettings.Products.Where(c => !ShowSelected || _selectedProducts.Any(d => d.Value == c.Department))
                            .OrderBy(c => c.Department)
                            .GroupBy(c => c.Department, c => c))
                        {
                            Products.Add(new SelectProductViewModel(null,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Department,
                                    Description = product.First().DepartmentDescription,
                                    Quantity = decimal.Zero,
                                    Value = product.Key
                                },
                                null)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Key)
                            });
                        }
                    }
                }
                else
                {
                    // With search text, matching is case-insensitive: both sides are upper-cased,
                    // then Contains is applied. A null field counts as no match through the ?.
                    // with == true.
                    if (SelectedCategory == CampaignProductCategories.Product)
                    {
                        // A product matches when any of Id, Description, ShortDesc, Class,
                        // ClassDescription, Manufacturer, Department, DepartmentDescription,
                        // Fineline, FinelineDescription, SKU, UPC or Vendor contains the text.
                        // Example: "abc" matches Manufacturer "Abc Corp".
                        foreach (var product in LocalSettings.Products
                            .Where(c => (!ShowSelected || _selectedProducts.Any(d => d.Value == c.Code || d.Value == c.Id)) && (!string.IsNullOrWhiteSpace(SearchText) && c.Id.ToUpper().Contains(SearchText?.ToUpper()) || !string.IsNullOrWhiteSpace(SearchText) && c.Description?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.ShortDesc?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.Class?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.ClassDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.Manufacturer?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.Department?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.DepartmentDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.Fineline?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.FinelineDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.SKU?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.UPC?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.Vendor?.ToUpper().Contains(SearchText?.ToUpper()) == true)).OrderBy(c => c.ShortDesc))
                        {
                            Products.Add(new SelectProductViewModel(CommandProductDetails,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Product,
                                    Description = product.ShortDesc,
                                    Quantity = decimal.Zero,
                                    Value = string.IsNullOrWhiteSpace(product.Code) ? product.Id : product.Code
                                },
                                product)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Code || c.Value == product.Id)
                            });
                        }
                    }
                    else if (SelectedCategory == CampaignProductCategories.Class)
                    {
                        // Classes match only on Class or ClassDescription, so text that matches
                        // only a product name finds no class rows.
                        foreach (var product in LocalSettings.Products
                            .Where(c => (!ShowSelected || _selectedProducts.Any(d => d.Value == c.Class)) && (!string.IsNullOrWhiteSpace(SearchText) && c.Class?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.ClassDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true))
                            .OrderBy(c => c.Class)
                            .GroupBy(c => c.Class, c => c))
                        {
                            Products.Add(new SelectProductViewModel(null,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Class,
                                    Description = product.First().ClassDescription,
                                    Quantity = decimal.Zero,
                                    Value = product.Key
                                },
                                null)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Key)
                            });
                        }
                    }
                    else if (SelectedCategory == CampaignProductCategories.Fineline)
                    {
                        // Finelines match only on Fineline or FinelineDescription.
                        foreach (var product in LocalSettings.Products
                            .Where(c => (!ShowSelected || _selectedProducts.Any(d => d.Value == c.Fineline)) && (!string.IsNullOrWhiteSpace(SearchText) && c.Fineline?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.FinelineDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true))
                            .OrderBy(c => c.Fineline)
                            .GroupBy(c => c.Fineline, c => c))
                        {
                            Products.Add(new SelectProductViewModel(null,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Fineline,
                                    Description = product.First().FinelineDescription,
                                    Quantity = decimal.Zero,
                                    Value = product.Key
                                },
                                null)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Key)
                            });
                        }
                    }
                    else if (SelectedCategory == CampaignProductCategories.Department)
                    {
                        // Departments match only on Department or DepartmentDescription.
                        foreach (var product in LocalSettings.Products
                            .Where(c => (!ShowSelected || _selectedProducts.Any(d => d.Value == c.Department)) && (!string.IsNullOrWhiteSpace(SearchText) && c.Department?.ToUpper().Contains(SearchText?.ToUpper()) == true || !string.IsNullOrWhiteSpace(SearchText) && c.DepartmentDescription?.ToUpper().Contains(SearchText?.ToUpper()) == true))
                            .OrderBy(c => c.Department)
                            .GroupBy(c => c.Department, c => c))
                        {
                            Products.Add(new SelectProductViewModel(null,
                                new CampaignProduct
                                {
                                    Category = CampaignProductCategories.Department,
                                    Description = product.First().DepartmentDescription,
                                    Quantity = decimal.Zero,
                                    Value = product.Key
                                },
                                null)
                            {
                                Selected = _selectedProducts.Any(c => c.Value == product.Key)
                            });
                        }
                    }
                }
            }

            // Recomputed after every rebuild, from the new rows only.
            IsDetailsFilled = Products.Any(c => c.Selected);
        }

        /// <summary>
        /// Reloads the product cache from storage, then runs Search. Any exception, including one
        /// thrown from Search, ends up in the catch below.
        /// </summary>
        private async void Refresh()
        {
            try
            {
                IsRefreshing = true;

                // The query gets the business id and the lowercase string "false" as its
                // arguments.
                var products = await StorageClient.GetListAsync<Product>("AllProductsAndMaterials", new List<string>() { App.BusinessEntityConfiguration.BusinessId, false.ToString().ToLower() }, false, false);

                if (products != null)
                {
                    // A null result leaves the existing cache as it was; Search runs in either
                    // case.
                    LocalSettings.Products = products.ToList();
                }

                Search();

                // Reset here on success; the catch resets it on failure, so the refresh indicator
                // never stays on.
                IsRefreshing = false;
            }
            catch (System.Exception ex)
            {
                IsRefreshing = false;
                // With internet access the error is reported to App Center and its message shown;
                // without it, a generic offline alert is shown instead.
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

        /// <summary>
        /// True when at least one displayed row is selected; Search and SelectProduct set it.
        /// </summary>
        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        public bool ProductSelected
        {
            get => _productSelected;
            set => SetProperty(ref _productSelected, value);
        }

        public bool ClassSelected
        {
            get => _classSelected;
            set => SetProperty(ref _classSelected, value);
        }

        public bool FinelineSelected
        {
            get => _finelineSelected;
            set => SetProperty(ref _finelineSelected, value);
        }

        public bool DepartmentSelected
        {
            get => _departmentSelected;
            set => SetProperty(ref _departmentSelected, value);
        }

        public bool ItemOnly
        {
            get => _itemOnly;
            set => SetProperty(ref _itemOnly, value);
        }

        /// <summary>
        /// Changing this reruns Search, so toggling the filter updates the list immediately.
        /// </summary>
        public bool ShowSelected
        {
            get => _showSelected;
            set => SetProperty(ref _showSelected, value, Search);
        }

        public bool IsRefreshing
        {
            get => _refreshing;
            set => SetProperty(ref _refreshing, value);
        }

        /// <summary>
        /// Changing the text does not search; CommandSearch has to run for it to take effect.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        /// <summary>
        /// Changing the category reruns Search, rebuilding the rows for the new category.
        /// </summary>
        public CampaignProductCategories SelectedCategory
        {
            get => _selectedCategory;
            set => SetProperty(ref _selectedCategory, value, Search);
        }

        /// <summary>
        /// The setter replaces the whole collection, while Search only clears and refills the
        /// current one.
        /// </summary>
        public ObservableCollection<SelectProductViewModel> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }
    }
}
