/*
 * Backs the page that creates or edits one stock product. It loads a Product passed as a
 * navigation parameter into string and bool properties bound to the form. As the unit price, tax
 * percent or tax-inclusive total changes, it recomputes the others and the tax amount so they stay
 * consistent. On save it writes every field back onto the Product and posts it to
 * Product/SaveProduct; on delete it posts it to Product/DeleteProduct. Initialize must run first,
 * because it chooses between edit mode and new-product defaults and sets _product, which Save,
 * Delete and CheckDetailsFilled all read. Most setters rerun CheckDetailsFilled, so
 * IsDetailsFilled keeps tracking whether the form is complete and its code is unique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class ProductSetupPageViewModel : ViewModelBase
    {
        #region Commands

        /// <summary>
        /// Every command except CommandSelectImage is enabled by the base CanNavigate flag, which
        /// Save and Delete clear while they run so a second tap cannot start an overlapping
        /// request.
        /// </summary>
        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }
        public DelegateCommand CommandSelectImage { get; set; }
        public DelegateCommand CommandScan { get; set; }
        public DelegateCommand CommandShowPopup { get; set; }
        public DelegateCommand CommandCloseTaxCalculation { get; set; }

        #endregion Commands

        #region Declaration

        /// <summary>
        /// Backing field for IsDetailsFilled, which only CheckDetailsFilled writes; it combines
        /// required text, positive prices, a unique code and, when inventory is tracked, positive
        /// whole-number units.
        /// </summary>
        private bool _isDetailsFilled;

        /// <summary>
        /// Plain auto-property: SelectImage sets it to false while the picker is open and restores
        /// it to true in its finally block.
        /// </summary>
        public bool CanSelectImage { get; set; } = true;

        private bool _trackInventory;

        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        private bool _canDelete;

        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }

        /// <summary>
        /// Changing TrackInventory reruns CheckDetailsFilled, because the unit fields are validated
        /// only while it is true.
        /// </summary>
        public bool TrackInventory
        {
            get => _trackInventory;
            set => SetProperty(ref _trackInventory, value, CheckDetailsFilled);
        }

        private bool _default;

        public bool Default
        {
            get => _default;
            set => SetProperty(ref _default, value, CheckDetailsFilled);
        }

        private bool _active;

        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value, CheckDetailsFilled);
        }

        private bool _showBarcode;

        public bool ShowBarcode
        {
            get => _showBarcode;
            set => SetProperty(ref _showBarcode, value);
        }

        private string _description;

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value, CheckDetailsFilled);
        }

        private string _imageUrl;

        public string ImageUrl
        {
            get => _imageUrl;
            set => SetProperty(ref _imageUrl, value, CheckDetailsFilled);
        }

        private string _shortDesc;

        public string ShortDesc
        {
            get => _shortDesc;
            set => SetProperty(ref _shortDesc, value, CheckDetailsFilled);
        }

        private string _code;

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value, CheckDetailsFilled);
        }

        private string _upc;

        public string UPC
        {
            get => _upc;
            set => SetProperty(ref _upc, value, CheckDetailsFilled);
        }

        private string _sku;

        public string SKU
        {
            get => _sku;
            set => SetProperty(ref _sku, value, CheckDetailsFilled);
        }

        private string _class;

        public string Class
        {
            get => _class;
            set => SetProperty(ref _class, value, CheckDetailsFilled);
        }

        private string _classDesc;

        public string ClassDesc
        {
            get => _classDesc;
            set => SetProperty(ref _classDesc, value, CheckDetailsFilled);
        }

        private string _fineline;

        public string Fineline
        {
            get => _fineline;
            set => SetProperty(ref _fineline, value, CheckDetailsFilled);
        }

        private string _finelineDesc;

        public string FinelineDesc
        {
            get => _finelineDesc;
            set => SetProperty(ref _finelineDesc, value, CheckDetailsFilled);
        }

        private string _department;

        public string Department
        {
            get => _department;
            set => SetProperty(ref _department, value, CheckDetailsFilled);
        }

        private string _departmentDesc;

        public string DepartmentDesc
        {
            get => _departmentDesc;
            set => SetProperty(ref _departmentDesc, value, CheckDetailsFilled);
        }

        private string _manufacturer;

        public string Manufacturer
        {
            get => _manufacturer;
            set => SetProperty(ref _manufacturer, value, CheckDetailsFilled);
        }

        private string _manufacturerDept;

        public string ManufacturerDept
        {
            get => _manufacturerDept;
            set => SetProperty(ref _manufacturerDept, value, CheckDetailsFilled);
        }

        private string _manufacturerPart;

        public string ManufacturerPartNumber
        {
            get => _manufacturerPart;
            set => SetProperty(ref _manufacturerPart, value, CheckDetailsFilled);
        }

        private string _vendor;

        public string Vendor
        {
            get => _vendor;
            set => SetProperty(ref _vendor, value, CheckDetailsFilled);
        }

        private string _vendorStockNumber;

        public string VendorStockNumber
        {
            get => _vendorStockNumber;
            set => SetProperty(ref _vendorStockNumber, value, CheckDetailsFilled);
        }

        private string _sellingUnit;

        public string SellingUnit
        {
            get => _sellingUnit;
            set => SetProperty(ref _sellingUnit, value, CheckDetailsFilled);
        }

        private string _stockingUnit;

        public string StockingUnit
        {
            get => _stockingUnit;
            set => SetProperty(ref _stockingUnit, value, CheckDetailsFilled);
        }

        private string _purchasingUnit;

        public string PurchasingUnit
        {
            get => _purchasingUnit;
            set => SetProperty(ref _purchasingUnit, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Numeric values are held as strings so they can bind directly to entry fields;
        /// CheckDetailsFilled and Save parse them, and text that does not parse is treated as
        /// invalid or replaced with a fallback.
        /// </summary>
        private string _cost;

        public string Cost
        {
            get => _cost;
            set => SetProperty(ref _cost, value, CheckDetailsFilled);
        }

        private string _price;

        public string Price
        {
            get => _price;
            // Unlike the other fields, Price runs OnChangePrice, which recomputes TotalPrice and
            // TaxAmount when the tax-inclusive mode is off.
            set => SetProperty(ref _price, value, OnChangePrice);
        }

        private string _retailPrice;

        public string RetailPrice
        {
            get => _retailPrice;
            set => SetProperty(ref _retailPrice, value, CheckDetailsFilled);
        }

        private string _onHand;

        public string OnHand
        {
            get => _onHand;
            set => SetProperty(ref _onHand, value, CheckDetailsFilled);
        }

        private string _onOrder;

        public string OnOrder
        {
            get => _onOrder;
            set => SetProperty(ref _onOrder, value, CheckDetailsFilled);
        }

        private string _reserved;

        public string Reserved
        {
            get => _reserved;
            set => SetProperty(ref _reserved, value, CheckDetailsFilled);
        }

        private string _backorder;

        public string Backorder
        {
            get => _backorder;
            set => SetProperty(ref _backorder, value, CheckDetailsFilled);
        }

        private string _intransit;

        public string Intransit
        {
            get => _intransit;
            set => SetProperty(ref _intransit, value, CheckDetailsFilled);
        }

        private string _lost;

        public string Lost
        {
            get => _lost;
            set => SetProperty(ref _lost, value, CheckDetailsFilled);
        }

        private string _minBuyQty;

        public string MinBuyQty
        {
            get => _minBuyQty;
            set => SetProperty(ref _minBuyQty, value, CheckDetailsFilled);
        }

        private string _maxStockQty;

        public string MaxStockQty
        {
            get => _maxStockQty;
            set => SetProperty(ref _maxStockQty, value, CheckDetailsFilled);
        }

        private string _reorderMin;

        public string ReorderMin
        {
            get => _reorderMin;
            set => SetProperty(ref _reorderMin, value, CheckDetailsFilled);
        }

        private string _reorderPoint;

        public string ReorderPoint
        {
            get => _reorderPoint;
            set => SetProperty(ref _reorderPoint, value, CheckDetailsFilled);
        }

        private string _color;

        public string Color
        {
            get => _color;
            set => SetProperty(ref _color, value, CheckDetailsFilled);
        }

        private string _size;

        public string Size
        {
            get => _size;
            set => SetProperty(ref _size, value, CheckDetailsFilled);
        }

        /// <summary>
        /// Assigning ProductImage also raises a change for IsImageSelected, because that property
        /// is computed from it and has no setter of its own.
        /// </summary>
        private ImageSource _productImage;

        public ImageSource ProductImage
        {
            get => _productImage;
            set
            {
                SetProperty(ref _productImage, value);
                RaisePropertyChanged(nameof(IsImageSelected));
            }
        }

        private ImageSource _barcodeImage;

        public ImageSource BarcodeImage
        {
            get => _barcodeImage;
            set => SetProperty(ref _barcodeImage, value);
        }

        /// <summary>
        /// Stored as the enum member name; Save parses it back with Enum.Parse for the two country
        /// codes it checks and uses Piece for all other codes.
        /// </summary>
        private string _measuringUnit;

        public string MeasuringUnit
        {
            get => _measuringUnit;
            set => SetProperty(ref _measuringUnit, value);
        }

        private string _taxPercent;

        public string TaxPercent
        {
            get => _taxPercent;
            // Changing the tax percent runs OnChangeTax, which recomputes Price or TotalPrice
            // depending on IsTaxIncluded.
            set => SetProperty(ref _taxPercent, value, OnChangeTax);
        }

        private string _hsn;

        public string HSN
        {
            get => _hsn;
            set => SetProperty(ref _hsn, value);
        }

        /// <summary>
        /// Holds the code loaded in Initialize. It stays null for a new product, so Save reports
        /// CodeChanged as true whenever a code has been entered.
        /// </summary>
        private string _previousCode;

        private bool _isIndiaSelected;

        private bool _isAvailableForExternalSale;

        /// <summary>
        /// Set in the constructor from LocalSettings.CountryCode. When true, the retail price is
        /// not validated, Save copies Price into RetailPrice, and the measuring unit chosen in the
        /// form is saved.
        /// </summary>
        public bool IsIndiaSelected
        {
            get => _isIndiaSelected;
            set => SetProperty(ref _isIndiaSelected, value);
        }

        public bool IsAvailableForExternalSale
        {
            get => _isAvailableForExternalSale;
            set => SetProperty(ref _isAvailableForExternalSale, value, CheckDetailsFilled);
        }

        #endregion Declaration

        /// <summary>
        /// Computed from ProductImage; the ProductImage setter raises its change notification.
        /// </summary>
        public bool IsImageSelected => ProductImage == null;

        /// <summary>
        /// Filled in the constructor with the names of every MeasuringUnitTypes member, in enum
        /// order.
        /// </summary>
        private List<string> _measuringUnitList = new List<string>();

        public List<string> MeasuringUnitList
        {
            get => _measuringUnitList;
            set => SetProperty(ref _measuringUnitList, value);
        }

        /// <summary>
        /// Distinct non-blank Class values of existing stock products, offered as categories;
        /// Distinct uses the default case-sensitive string comparison.
        /// </summary>
        private List<string> _productCategories = new List<string>();

        public List<string> ProductCategories
        {
            get => _productCategories;
            set => SetProperty(ref _productCategories, value);
        }

        private List<string> _productDepartments = new List<string>();

        public List<string> ProductDepartments
        {
            get => _productDepartments;
            set => SetProperty(ref _productDepartments, value);
        }

        private string _productsSetupDescription;

        public string ProductsSetupDescription
        {
            get => _productsSetupDescription;
            set => SetProperty(ref _productsSetupDescription, value);
        }

        private string _newProductCategory;

        public string NewProductCategory
        {
            get => _newProductCategory;
            set => SetProperty(ref _newProductCategory, value);
        }

        private string _newProductDepartment;

        public string NewProductDepartment
        {
            get => _newProductDepartment;
            set => SetProperty(ref _newProductDepartment, value);
        }

        /// <summary>
        /// When true, Save takes the category from NewProductCategory instead of Class; Initialize
        /// sets it to true when no existing category is available.
        /// </summary>
        private bool _enterNewCategory;

        public bool EnterNewCategory
        {
            get => _enterNewCategory;
            set => SetProperty(ref _enterNewCategory, value);
        }

        /// <summary>
        /// Same rule as EnterNewCategory, applied to the department: Save uses NewProductDepartment
        /// instead of Department.
        /// </summary>
        private bool _enterNewDepartment;

        public bool EnterNewDepartment
        {
            get => _enterNewDepartment;
            set => SetProperty(ref _enterNewDepartment, value);
        }

        /// <summary>
        /// Price including tax. Its callback runs only in tax-inclusive mode, and there it works
        /// the unit price back out of the total.
        /// </summary>
        private string _totalPrice;

        public string TotalPrice
        {
            get => _totalPrice;
            set => SetProperty(ref _totalPrice, value, OnChangeTotalPrice);
        }

        /// <summary>
        /// Derived value only: OnChangePrice, OnChangeTotalPrice and OnChangeTax write it as the
        /// total minus the unit price; no input feeds it back.
        /// </summary>
        private string _taxAmount;

        public string TaxAmount
        {
            get => _taxAmount;
            set => SetProperty(ref _taxAmount, value);
        }

        /// <summary>
        /// Chooses which field drives the price calculation. When true, editing TotalPrice
        /// recomputes Price; when false, editing Price recomputes TotalPrice. The callbacks test
        /// this flag in opposite ways, so a computed write does not bounce back.
        /// </summary>
        private bool _isTaxIncluded;

        public bool IsTaxIncluded
        {
            get => _isTaxIncluded;
            set => SetProperty(ref _isTaxIncluded, value);
        }

        /// <summary>
        /// The product being edited, or null for a new one; Save fills it from the form and sends
        /// it, and CheckDetailsFilled uses its Id to exclude it from the duplicate-code check.
        /// </summary>
        private Product _product;

        public ProductSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient,
            IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute re-evaluates each command when the named property raises a change
            // notification.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(Delete).ObservesCanExecute(() => CanNavigate);
            CommandSelectImage = new DelegateCommand(SelectImage).ObservesCanExecute(() => CanSelectImage);
            CommandScan = new DelegateCommand(ScanBarcode).ObservesCanExecute(() => CanNavigate);
            CommandShowPopup = new DelegateCommand(ShowPopup).ObservesCanExecute(() => CanNavigate);
            CommandCloseTaxCalculation = new DelegateCommand(CloseTaxCalculation).ObservesCanExecute(() => CanNavigate);

            // Both country codes listed here set IsIndiaSelected; any other value, including a
            // null CountryCode, leaves it false.
            IsIndiaSelected = LocalSettings.CountryCode == "+91" || LocalSettings.CountryCode == "+971";
             foreach (MeasuringUnitTypes unit in Enum.GetValues(typeof(MeasuringUnitTypes)))
            {
                MeasuringUnitList.Add(unit.ToString());
            }

            ProductsSetupDescription = App.BusinessEntityConfiguration.Category == BusinessCategories.Retail
                ? AppResources.StringSparesSetup
                : AppResources.StringProductSetup;

            // Service, material and labour items are excluded, so the category and department pick
            // lists come only from ordinary stock products.
            var products = LocalSettings.Products.Where(p => !p.Service && !p.IsMaterial && !p.Labour);
            ProductCategories = products.Where(p => !string.IsNullOrWhiteSpace(p.Class)).Select(p => p.Class).Distinct().ToList();
            ProductDepartments = products.Where(p => !string.IsNullOrWhiteSpace(p.Department)).Select(p => p.Department).Distinct().ToList();
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Active defaults to true for a new product; in edit mode the value loaded from the
            // product overwrites it further down.
            Active = true;
            // With no existing categories or departments there is nothing to pick from, so the
            // form starts in new-entry mode for them.
            EnterNewCategory = !ProductCategories.Any();
            EnterNewDepartment = !ProductDepartments.Any();
            _product = parameters.GetValue<Product>("Product");
            if (_product != null)
            {
                // Delete is enabled only in edit mode, and only if UserControlHelper grants the
                // current user delete access.
                CanDelete = UserControlHelper.UserHasAccessToDelete();

                Default = _product.Default;
                TrackInventory = _product.TrackInventory;
                Active = _product.Active;
                Description = _product.Description;
                ShortDesc = _product.ShortDesc;
                // A barcode or product image is shown only when the stored URL starts with "http";
                // any other value leaves the image null. Caching is turned off for the barcode
                // image, so it is fetched again rather than served from the image cache.
                ShowBarcode = _product.BarcodeUrl?.StartsWith("http") ?? false;
                BarcodeImage = _product.BarcodeUrl?.StartsWith("http") ?? false
                    ? new UriImageSource { Uri = new Uri(_product.BarcodeUrl), CachingEnabled = false }
                    : null;
                Code = _previousCode = _product.Code;
                MeasuringUnit = _product.MeasuringUnit.ToString();
                Class = _product.Class;
                ClassDesc = _product.ClassDescription;
                Fineline = _product.Fineline;
                FinelineDesc = _product.FinelineDescription;
                ImageUrl = _product.ImageUrl;
                ProductImage = _product.ImageUrl?.StartsWith("http") ?? false
                    ? ImageSource.FromUri(new Uri(_product.ImageUrl))
                    : null;
                Department = _product.Department;
                DepartmentDesc = _product.DepartmentDescription;
                Manufacturer = _product.Manufacturer;
                ManufacturerDept = _product.ManufacturerDepartment;
                ManufacturerPartNumber = _product.ManufacturerPartNumber;
                Vendor = _product.Vendor;
                VendorStockNumber = _product.VendorStockNumber;
                // Unit and quantity values are formatted with no decimals, so CheckDetailsFilled's
                // int.TryParse on the unit fields succeeds for loaded values.
                SellingUnit = _product.SellingUnit.ToString("0");
                StockingUnit = _product.StockingUnit.ToString("0");
                PurchasingUnit = _product.PurchasingUnit.ToString("0");
                Cost = _product.Cost.ToString("0.00");
                // Order matters here. Setting Price runs OnChangePrice while TaxPercent is still
                // unset, so tax counts as 0 and TotalPrice briefly equals Price. Setting
                // TaxPercent then recomputes TotalPrice through OnChangeTax. The explicit
                // TotalPrice below repeats the same formula, and its callback does nothing because
                // IsTaxIncluded is still false.
                Price = _product.Price.ToString("0.00");
                TaxPercent = _product.TaxPercent.ToString("0.00");
                // Worked example: price 200 and tax 18 give 200 * 118 / 100 = 236.00.
                TotalPrice =
                    ((_product.Price * (_product.TaxPercent + 100)) / 100).ToString("0.00");
                RetailPrice = _product.RetailPrice.ToString("0.00");
                OnHand = _product.OnHandQuantity.ToString("0");
                OnOrder = _product.OnOrderQuantity.ToString("0");
                Reserved = _product.ReservedQuantity.ToString("0");
                Backorder = _product.BackorderQuantity.ToString("0");
                Intransit = _product.InTransitQuantity.ToString("0");
                Lost = _product.LostQuantity.ToString("0");
                MinBuyQty = _product.MinBuyQuantity.ToString("0");
                MaxStockQty = _product.MaxStockQuantity.ToString("0");
                ReorderMin = _product.ReorderMin.ToString("0");
                ReorderPoint = _product.ReorderPoint.ToString("0");
                HSN = _product.HSN;
                Color = _product.Color;
                Size = _product.Size;
                IsAvailableForExternalSale = _product.IsAvailableForExternalSale;
            }
            else
            {
                // New products start with units of 1, all quantities at 0, Piece as the unit and
                // inventory tracking on; CanDelete is false because there is nothing stored to
                // delete yet.
                SellingUnit = "1";
                StockingUnit = "1";
                PurchasingUnit = "1";
                OnHand = "0";
                OnOrder = "0";
                Reserved = "0";
                MeasuringUnit = MeasuringUnitTypes.Piece.ToString();
                Backorder = "0";
                Intransit = "0";
                Lost = "0";
                MinBuyQty = "0";
                MaxStockQty = "0";
                ReorderMin = "0";
                ReorderPoint = "0";
                TrackInventory = true;
                CanDelete = false;
            }
            // Called explicitly because a setter's callback runs only when the value actually
            // changes, so fields left at their defaults would otherwise never trigger validation.
            CheckDetailsFilled();
            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // A non-blank Barcode parameter replaces Code; the Code setter then reruns the
            // duplicate-code check.
            var barcode = parameters.GetValue<string>("Barcode");
            if (!string.IsNullOrWhiteSpace(barcode))
            {
                Code = barcode;
            }
            base.OnNavigatedTo(parameters);
        }

        async void ScanBarcode()
        {
            // Desktop devices return at once. When the HandheldScanner preference is true the
            // method also does nothing, and the camera page opens only after camera permission is
            // granted.
            if (DeviceInfo.Idiom == DeviceIdiom.Desktop) return;

            if (!Preferences.Get("HandheldScanner", false))
            {
                var camera = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
                // The permission is requested only if the first check did not report Granted; if
                // the request is denied too, the method returns without navigating.
                if (camera != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    camera = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                }

                if (camera != Plugin.Permissions.Abstractions.PermissionStatus.Granted) return;

                await NavigationService.NavigateAsync("BarcodePage");
            }
        }

        async void SelectImage()
        {
            try
            {
                CanSelectImage = false;

                // A cancelled pick returns null, which leaves ImageUrl and ProductImage unchanged.
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                    PhotoSize = PhotoSize.Full,
                    RotateImage = true,
                    SaveMetaData = false
                });

                if (file != null)
                {
                    // ImageUrl receives the string that Utils.ConvertToBase64 returns for the file
                    // stream, and Save sends it as the product's ImageUrl; ProductImage previews
                    // the same file from its local path.
                    ImageUrl = Utils.ConvertToBase64(file.GetStream());
                    ProductImage = ImageSource.FromFile(file.Path);
                }
                CheckDetailsFilled();
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(ex.Message,
                    AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanSelectImage = true;
            }
        }

        void ShowPopup()
        {
            // Switches to tax-inclusive mode, so edits to TotalPrice now derive Price;
            // CloseTaxCalculation switches back.
            IsTaxIncluded = true;
        }
        void OnChangeTotalPrice()
        {
            // Runs only in tax-inclusive mode. Text that does not parse counts as 0, so an empty
            // total gives a price and tax amount of 0.00.
            if (IsTaxIncluded)    
            {
                var tax = decimal.TryParse(TaxPercent, out var t) ? t : decimal.Zero;
                var totalPrice = decimal.TryParse(TotalPrice, out var amount) ? amount : decimal.Zero;
                // Worked example: a total of 236 with tax 18 gives 236 / 118 * 100 = 200, so Price
                // becomes 200.00 and TaxAmount becomes 36.00.
                var unitPrice = (totalPrice / (tax + 100)) * 100;
                // Setting Price runs OnChangePrice, which stops at once because IsTaxIncluded is
                // true, so the two callbacks do not loop.
                Price = unitPrice.ToString("0.00");
                TaxAmount = (totalPrice - unitPrice).ToString("0.00");
                CheckDetailsFilled();
            }
        }
        void OnChangePrice()
        {
            // Mirror of OnChangeTotalPrice for tax-exclusive mode: the unit price is the input and
            // the total is derived from it.
            if (!IsTaxIncluded)
            {
                var tax = decimal.TryParse(TaxPercent, out var t) ? t : decimal.Zero;
                var unitPrice = decimal.TryParse(Price, out var amount) ? amount : decimal.Zero;
                var totalPrice = (unitPrice * (tax + 100)) / 100;
                // Setting TotalPrice runs OnChangeTotalPrice, which does nothing while
                // IsTaxIncluded is false.
                TotalPrice = totalPrice.ToString("0.00");
                TaxAmount = (totalPrice - unitPrice).ToString("0.00");
                CheckDetailsFilled();
            }
        }
        void OnChangeTax()
        {
            // All three values are parsed up front, so the tax amount below is computed from
            // whichever of Price or TotalPrice was just derived and the other as last entered.
            var totalPrice = decimal.TryParse(TotalPrice, out var t) ? t : decimal.Zero;
            var tax = decimal.TryParse(TaxPercent, out var tt) ? tt : decimal.Zero;
            var unitPrice = decimal.TryParse(Price, out var pp) ? pp : decimal.Zero;
            // In tax-inclusive mode the total is kept and the unit price is recomputed; otherwise
            // the unit price is kept and the total is recomputed. For example, at a price of 200,
            // changing tax from 18 to 5 gives a total of 210.00 and a tax amount of 10.00.
            if (IsTaxIncluded)
            {
                unitPrice = (totalPrice / (tax + 100)) * 100;
                Price = unitPrice.ToString("0.00");
            }
            else
            {
                totalPrice = (unitPrice * (tax + 100)) / 100;
                TotalPrice = totalPrice.ToString("0.00");
            }
            TaxAmount = (totalPrice - unitPrice).ToString("0.00");
            CheckDetailsFilled();
        }

        void CloseTaxCalculation()
        {
            IsTaxIncluded = false;
        }

        async void Save()
        {
            // Tracks whether this call created _product, so the failure paths can clear it again.
            bool isNew = false;
            try
            {
                // CanNavigate is cleared before the confirmation dialog; the finally block
                // restores it even when the user answers No and the method returns early.
                CanNavigate = false;
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm,
                    AppResources.StringYes, AppResources.StringNo))
                {
                    return;
                }
                UserDialogs.Instance.ShowLoading();

                // A null _product means this is a new product. _product is assigned before the
                // request, so if the request fails, it is cleared again and a retry is still sent
                // as a new product.
                if (_product == null)
                {
                    isNew = true;
                    _product = new Product { BusinessId = App.BusinessEntityConfiguration.Id };
                }
                // Same country-code test as the constructor. For other codes the unit is forced to
                // Piece whatever the form shows. Enum.Parse throws on a name that is not a member,
                // which the catch block reports.
                if (LocalSettings.CountryCode == "+91" || LocalSettings.CountryCode == "+971")
                {
                    _product.MeasuringUnit = (MeasuringUnitTypes)Enum.Parse(typeof(MeasuringUnitTypes), MeasuringUnit);
                }
                else
                {
                    _product.MeasuringUnit = MeasuringUnitTypes.Piece;
                }
                // Service and its timing fields are always reset, because this page saves only
                // stock products.
                _product.Service = false;
                _product.ServiceTime = decimal.Zero;
                _product.PostServiceTime = decimal.Zero;
                _product.Default = Default;
                _product.TrackInventory = TrackInventory;
                _product.Active = Active;
                _product.Description = Description?.Trim();
                _product.ShortDesc = ShortDesc?.Trim();
                // The code is trimmed and upper-cased before sending, while CodeChanged compares
                // the raw Code text with the value loaded at Initialize.
                _product.Code = Code?.Trim().ToUpper();
                _product.CodeChanged = Code != _previousCode;
                _product.Class = !EnterNewCategory ? Class?.Trim() : NewProductCategory?.Trim();
                _product.ClassDescription = ClassDesc?.Trim();
                _product.Fineline = Fineline?.Trim();
                _product.FinelineDescription = FinelineDesc?.Trim();
                _product.ImageUrl = ImageUrl;
                _product.Department = !EnterNewDepartment ? Department?.Trim() : NewProductDepartment?.Trim();
                _product.DepartmentDescription = DepartmentDesc?.Trim();
                _product.Manufacturer = Manufacturer?.Trim();
                _product.ManufacturerDepartment = ManufacturerDept?.Trim();
                _product.ManufacturerPartNumber = ManufacturerPartNumber?.Trim();
                _product.Vendor = Vendor?.Trim();
                _product.VendorStockNumber = VendorStockNumber?.Trim();
                // Fallbacks when a field does not parse: the three unit fields and Price default
                // to 1, Cost and TaxPercent to 0.
                _product.SellingUnit = decimal.TryParse(SellingUnit, out var sellingUnit) ? sellingUnit : decimal.One;
                _product.StockingUnit = decimal.TryParse(StockingUnit, out var stockingUnit) ? stockingUnit : decimal.One;
                _product.PurchasingUnit = decimal.TryParse(PurchasingUnit, out var purchasingUnit) ? purchasingUnit : decimal.One;
                _product.Cost = decimal.TryParse(Cost, out var cost) ? cost : decimal.Zero;
                _product.Price = decimal.TryParse(Price, out var price) ? price : decimal.One;
                // With IsIndiaSelected true the retail price is not edited separately and is
                // copied from the parsed Price.
                _product.RetailPrice = IsIndiaSelected ? _product.Price : (decimal.TryParse(RetailPrice, out var retailPrice) ? retailPrice : decimal.One);
                // Quantities are parsed as whole numbers, so text such as "2.5" does not parse and
                // is saved as 0.
                _product.OnHandQuantity = int.TryParse(OnHand, out var onHand) ? onHand : 0;
                _product.OnOrderQuantity = int.TryParse(OnOrder, out var onOrder) ? onOrder : 0;
                _product.ReservedQuantity = int.TryParse(Reserved, out var reserved) ? reserved : 0;
                _product.BackorderQuantity = int.TryParse(Backorder, out var backOrder) ? backOrder : 0;
                _product.InTransitQuantity = int.TryParse(Intransit, out var inTransit) ? inTransit : 0;
                _product.LostQuantity = int.TryParse(Lost, out var lost) ? lost : 0;
                _product.MinBuyQuantity = int.TryParse(MinBuyQty, out var minBuyQuantity) ? minBuyQuantity : 0;
                _product.MaxStockQuantity = int.TryParse(MaxStockQty, out var maxStockQuantity) ? maxStockQuantity : 0;
                _product.ReorderMin = int.TryParse(ReorderMin, out var minReorder) ? minReorder : 0;
                _product.ReorderPoint = int.TryParse(ReorderPoint, out var reOrder) ? reOrder : 0;
                _product.TaxPercent = decimal.TryParse(TaxPercent, out var tax) ? tax : decimal.Zero;
                _product.HSN = HSN?.Trim();
                _product.Color = Color?.Trim();
                _product.Size = Size?.Trim();
                _product.IsAvailableForExternalSale = IsAvailableForExternalSale;

                // The request carries NewProduct = isNew, so the server is told whether this call
                // created the product.
                var response = await ServiceClient.PostAsync<ProductRequest, ProductResponse>(MethodOperations.Post,
                    "Post", "{0}/Product/SaveProduct",
                    new ProductRequest { BusinessId = App.BusinessEntityConfiguration.Id, NewProduct = isNew, Product = _product }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();
                if (response != null)
                {
                    isNew = false;
                    // The server's product list replaces the cached one, which also feeds the
                    // category and department lists and the duplicate-code check the next time the
                    // page is built.
                    LocalSettings.Products = response.Products.ToList();
                    await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo,
                        AppResources.StringOK);
                    await NavigationService.GoBackAsync();
                }
                else if (isNew)
                {
                    _product = null;
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                if (isNew)
                    _product = null;

                // Errors are sent to App Center and shown with the exception message only while
                // the device reports internet access; otherwise a generic offline message is shown
                // and nothing is tracked.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                    return;
                }
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline,
                    AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        async void Delete()
        {
            try
            {
                // Follows the same pattern as Save: CanNavigate is cleared, the user confirms, a
                // loading indicator is shown and CanNavigate is restored in finally.
                CanNavigate = false;
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteProduct, AppResources.StringConfirm,
                    AppResources.StringYes, AppResources.StringNo))
                {
                    return;
                }
                UserDialogs.Instance.ShowLoading();

                // The whole current product is sent with Delete set to true. In edit mode the
                // command is available only when CanDelete is true, as set in Initialize.
                var response = await ServiceClient.PostAsync<ProductRequest, ProductResponse>(MethodOperations.Post,
                    "Post", "{0}/Product/DeleteProduct",
                    new ProductRequest { BusinessId = App.BusinessEntityConfiguration.Id, Delete = true, Product = _product }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();
                // On success the cached product list is replaced and the page goes back without a
                // confirmation alert; a null response leaves the page open and shows no message.
                if (response != null)
                {
                    LocalSettings.Products = response.Products.ToList();
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                    return;
                }
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline,
                    AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        private void CheckDetailsFilled()
        {
            // Cost and Price must parse and be greater than 0; RetailPrice is checked the same way
            // unless IsIndiaSelected is true.
            var priceLength = double.TryParse(Cost, out var cost);
            var unitPricelength = double.TryParse(Price, out var unitPrice);
            // Code.Trim() in the duplicate check cannot see a null Code, because the earlier
            // IsNullOrWhiteSpace(Code) test short-circuits the chain first.
            IsDetailsFilled = !string.IsNullOrWhiteSpace(Description)
                              && !string.IsNullOrWhiteSpace(ShortDesc)
                              && !string.IsNullOrWhiteSpace(Code)
                              && priceLength && cost > 0
                              && unitPricelength && unitPrice > 0
                              && (IsIndiaSelected
                                  || double.TryParse(RetailPrice, out var retailPriceLength) && retailPriceLength > 0)
                              && ((_product != null && LocalSettings.Products != null
                                                    && !LocalSettings.Products.Any(
                                                        c => c.Id != _product.Id && string.Equals(c.Code?.Trim(), Code.Trim(), StringComparison.OrdinalIgnoreCase)))
                                  || (_product == null && LocalSettings.Products != null
                                                       && !LocalSettings.Products.Any(c => string.Equals(c.Code?.Trim(), Code.Trim(), StringComparison.OrdinalIgnoreCase))))
                              && (!TrackInventory ||
                                  (int.TryParse(SellingUnit, out var sellingUnitLength) && sellingUnitLength > 0
                                                                                        && int.TryParse(
                                                                                            StockingUnit,
                                                                                            out var stockingUnitLength)
                                                                                        && stockingUnitLength > 0
                                                                                        && int.TryParse(PurchasingUnit,
                                                                                            out var purchasingUnitLength)
                                                                                        && purchasingUnitLength > 0));
        }
    }
}
