/*
 * Drives a checkout screen that builds sale lines (ServiceItems) from the cached product catalog.
 * A product picked from the list, a class filter, a barcode, a returned product list or the custom
 * form is loaded into the editor fields and queued in SelectedServiceItems; AddServiceItem turns
 * the queue into lines and recomputes TotalPrice, Tax and Total, which Payment sends on.
 * Initialize builds the product and class lists, OnNavigatedTo handles results returned by other
 * pages and loads an open visit, and OnNavigatedFrom hands the visit on. Commands observe
 * CanNavigate or CanLookUp, which most methods turn off while they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Acr.UserDialogs;
using System.Windows.Input;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Xamarin.Essentials;

using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;

using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class CheckOutPageViewModel : ViewModelBase
    {
        #region Fields

        private decimal _cost;
        private decimal _price;
        private decimal _discount;
        private decimal _tax;
        private decimal _total;
        private decimal _retailPrice;
        private decimal _quantity;
        /// <summary>
        /// Sum over the lines in ServiceItems, not the editor: the lines' TotalPrice in a US
        /// branch, their TotalPriceIncludingTax elsewhere.
        /// </summary>
        private decimal _totalPrice;
        /// <summary>
        /// Amount shown for what the editor holds: Price times Quantity, or after a barcode match
        /// the queued items' totals plus their tax.
        /// </summary>
        private decimal _totalAmount;

        /// <summary>
        /// _quantityEntry and _priceEntry pick the field that the keypad's OK writes to; EditPrice
        /// and EditQuantity each set exactly one of them.
        /// </summary>
        private bool _quantityEntry;
        private bool _priceEntry;

        private bool _showKeypad;
        private bool _isPaymentEnabled;
        private bool _isAddItemEnabled;
        private bool _showShortCut;

        /// <summary>
        /// Both flags come from the Initialize parameters: the first is forwarded to the payment
        /// page, the second stops the tablet refresh message after a booking.
        /// </summary>
        private bool _fromSelectCheckout;
        private bool _fromCheckIn;

        private bool _service;

        private string _productId;
        private string _description;

        private string _productClass;
        private string _productFineline;
        private string _productDepartment;

        /// <summary>
        /// Keypad digits kept as a string; reset to "0" on Initialize, on starting an edit and
        /// after OK.
        /// </summary>
        private string _keypadValue;
        /// <summary>
        /// Bound barcode text; ScanAdd looks it up by product Code and clears it after each lookup.
        /// </summary>
        private string _barcode;
        private string _productCode;

        private decimal _serviceTime;
        private decimal _taxPercent;
        private string _hsn;

        private bool _scanEnabled;

        /// <summary>
        /// The visit being checked out: taken from the parameters in edit mode, loaded from storage
        /// in OnNavigatedTo, or replaced by a PaymentCompletedVisit parameter; sent to the payment
        /// page and passed on in OnNavigatedFrom.
        /// </summary>
        private CustomerVisit _visit;
        private CustomerViewModel _pass;
        private ProductViewModel _selectedProduct;

        /// <summary>
        /// The sale lines shown on the page and sent to payment; AddServiceItem keeps one line per
        /// product id.
        /// </summary>
        private ObservableCollection<ServiceItem> _serviceItems = new ObservableCollection<ServiceItem>();
        private ObservableCollection<ProductViewModel> _products = new ObservableCollection<ProductViewModel>();
        private ObservableCollection<SelectProductViewModel> _classList = new ObservableCollection<SelectProductViewModel>();
        /// <summary>
        /// Queued picks not yet turned into lines; AddServiceItem consumes and empties it. Being a
        /// plain List, changes to it raise no collection notifications.
        /// </summary>
        private List<ServiceItem> _selectedServiceItems = new List<ServiceItem>();

        private bool _material;

        /// <summary>
        /// Toggled by CommandToggleCustomProductEntry; the form's inputs are held as strings in
        /// _anonymousProduct and parsed by SaveAnonymousProduct.
        /// </summary>
        private bool _showCustomProductEntry = false;
        private AnonymousProductViewModel _anonymousProduct = new AnonymousProductViewModel();

        #endregion

        #region Commands

        /// <summary>
        /// Assigned from outside to move focus to the barcode entry; every call site checks it for
        /// null.
        /// </summary>
        public Action BarcodeFocus { get; set; }

        public ICommand CommandProductDetails
        {
            // Each read builds a new Command; each ProductViewModel created here receives one,
            // which opens ProductDetailPage for that product.
            get { return new Command(ProductDetails); }
        }

        public DelegateCommand CommandScan { get; private set; }

        public DelegateCommand CommandClear { get; private set; }

        public DelegateCommand CommandReset { get; private set; }

        public DelegateCommand CommandLookup { get; private set; }

        public DelegateCommand CommandPayment { get; private set; }

        public DelegateCommand CommandScanAdd { get; private set; }

        public DelegateCommand CommandEditPrice { get; private set; }

        public DelegateCommand CommandEditQuantity { get; private set; }

        public DelegateCommand CommandAddServiceItem { get; private set; }

        public DelegateCommand CommandIncreasePrice { get; private set; }

        public DelegateCommand CommandDecreasePrice { get; private set; }

        public DelegateCommand CommandIncreaseQuantity { get; private set; }

        public DelegateCommand CommandDecreaseQuantity { get; private set; }

        public DelegateCommand<ServiceItem> CommandSelectServiceItem { get; private set; }
        public DelegateCommand<ServiceItem> CommandDeleteServiceItem { get; private set; }

        public DelegateCommand<string> CommandKeypad { get; private set; }

        public DelegateCommand<ProductViewModel> CommandServiceSelected { get; private set; }

        public DelegateCommand<SelectProductViewModel> CommandSelectClass { get; private set; }

        public DelegateCommand CommandToggleCustomProductEntry { get; private set; }

        public DelegateCommand CommandSaveCustomProduct { get; private set; }

        public DelegateCommand CommandViewInvoice { get; private set; }
        public DelegateCommand CommandCloseInvoice { get; private set; }

        /// <summary>
        /// Can-execute condition of CommandScan and CommandLookup; a plain auto-property, while the
        /// other commands observe CanNavigate.
        /// </summary>
        public bool CanLookUp { get; set; } = true;

        #endregion

        #region Constructor

        public CheckOutPageViewModel(INavigationService navigationService,
                                     IServiceClient serviceClient,
                                     IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Each command is bound to a method below through ObservesCanExecute: scan and lookup
            // observe CanLookUp, all the others CanNavigate.
            CommandScan = new DelegateCommand(Scan).ObservesCanExecute(() => CanLookUp);
            CommandClear = new DelegateCommand(Clear).ObservesCanExecute(() => CanNavigate);
            CommandReset = new DelegateCommand(Reset).ObservesCanExecute(() => CanNavigate);

            CommandKeypad = new DelegateCommand<string>(KeypadAction).ObservesCanExecute(() => CanNavigate);
            CommandLookup = new DelegateCommand(SearchProduct).ObservesCanExecute(() => CanLookUp);
            CommandPayment = new DelegateCommand(Payment).ObservesCanExecute(() => CanNavigate);
            CommandScanAdd = new DelegateCommand(ScanAdd).ObservesCanExecute(() => CanNavigate);

            CommandEditPrice = new DelegateCommand(EditPrice).ObservesCanExecute(() => CanNavigate);
            CommandEditQuantity = new DelegateCommand(EditQuantity).ObservesCanExecute(() => CanNavigate);
            CommandIncreasePrice = new DelegateCommand(IncreasePrice).ObservesCanExecute(() => CanNavigate);
            CommandDecreasePrice = new DelegateCommand(DecreasePrice).ObservesCanExecute(() => CanNavigate);
            CommandAddServiceItem = new DelegateCommand(AddServiceItem).ObservesCanExecute(() => CanNavigate);
            CommandServiceSelected = new DelegateCommand<ProductViewModel>(FrequentlyUsedServiceItem).ObservesCanExecute(() => CanNavigate);
            CommandIncreaseQuantity = new DelegateCommand(IncreaseQuantity).ObservesCanExecute(() => CanNavigate);
            CommandDecreaseQuantity = new DelegateCommand(DecreaseQuantity).ObservesCanExecute(() => CanNavigate);

            CommandSelectServiceItem = new DelegateCommand<ServiceItem>(SelectServiceItem).ObservesCanExecute(() => CanNavigate);
            CommandDeleteServiceItem = new DelegateCommand<ServiceItem>(DeleteServiceItem).ObservesCanExecute(() => CanNavigate);

            CommandSelectClass = new DelegateCommand<SelectProductViewModel>(SelectClass).ObservesCanExecute(() => CanNavigate);
            CommandToggleCustomProductEntry = new DelegateCommand(ToggleCustomProductEntry).ObservesCanExecute(() => CanNavigate);
            CommandSaveCustomProduct = new DelegateCommand(SaveAnonymousProduct).ObservesCanExecute(() => CanNavigate);

            CommandViewInvoice = new DelegateCommand(ViewInvoice).ObservesCanExecute(() => CanNavigate);
            CommandCloseInvoice = new DelegateCommand(CloseInvoice).ObservesCanExecute(() => CanNavigate);
        }

        #endregion

        #region Override Methods

        /// <summary>
        /// Reads the entry parameters and rebuilds the catalog lists from LocalSettings.Products
        /// before base.Initialize runs. A missing parameter comes back as its type's default from
        /// GetValue, so absent flags read false and Pass may be null. Only products marked Default
        /// are listed, ordered by ShortDesc; with an empty or null cache all three lists stay
        /// empty.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            _fromCheckIn = parameters.GetValue<bool>("FromCheckIn");
            _fromSelectCheckout = parameters.GetValue<bool>("FromSelectCheckout");
            Pass = parameters.GetValue<CustomerViewModel>("Pass");
            _vehicleDetails = parameters.GetValue<VehicleDetails>("VehicleDetails");

            // The editor starts at one unit, with the keypad showing zero.
            KeypadValue = "0";
            Quantity = 1M;

            // IsAutomobile and IsUsBusiness are set here; CloseInvoice recomputes IsAutomobile the
            // same way after ViewInvoice has cleared it.
            IsAutomobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;

            IsUsBusiness = App.Branch.IsBusinessCountryUSA();

            // All three collections are emptied first, so running Initialize again rebuilds them
            // rather than appending.
            Products.Clear();
            ClassList.Clear();
            ServiceItems.Clear();

            if (LocalSettings.Products?.Any() == true)
            {
                List<SelectProductViewModel> classList = new List<SelectProductViewModel>();

                #region List

                var query = from c in LocalSettings.Products
                            where c.Default == true
                            orderby c.ShortDesc
                            select c;

                foreach (var product in query)
                {
                    Products.Add(new ProductViewModel(CommandProductDetails, product));

                    // One class entry per distinct Class value, described by the first product
                    // seen with that value in ShortDesc order; for example products with classes
                    // A, B, A yield two entries.
                    if (!classList.Any(c => c.Value == product.Class))
                    {
                        classList.Add(new SelectProductViewModel(null, new CampaignProduct()
                        {
                            Category = CampaignProductCategories.Class,
                            Description = product.ClassDescription,
                            Value = product.Class
                        }
                        , null));
                    }
                }

                // The "All" entry comes first and is selected, so the list starts unfiltered; the
                // real classes follow sorted by description. SelectClass treats the value "All" as
                // matching every product.
                ClassList.Add(new SelectProductViewModel(null, new CampaignProduct()
                {
                    Category = CampaignProductCategories.Class,
                    Description = "All",
                    Value = "All"
                }
                , null)
                { Selected = true });

                foreach (var item in from c in classList
                                     orderby c.Description
                                     select c)
                {
                    ClassList.Add(item);
                }

                #endregion
            }

            // The invoice preview is offered only for India and UAE branches.
            CanViewInvoice = App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE();

            // Only in edit mode is the visit taken from the parameters; otherwise OnNavigatedTo
            // may load one later.
            _isVisitEdit = parameters.GetValue<bool>("IsVisitEdit");
            if (_isVisitEdit)
            {
                _visit = parameters.GetValue<CustomerVisitViewModel>("Visit");
            }

            base.Initialize(parameters);
        }

        /// <summary>
        /// Runs each time the page is shown, including on return from another page with parameters.
        /// PayLater and Booked results end here: the page either goes back again or, on a tablet
        /// with a pass not opened from check-in, broadcasts the updated pass and stays. Only the
        /// remaining path calls base.OnNavigatedTo. Being async void, the steps after the awaited
        /// storage read complete after the caller has already returned.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            // Read on every appearance, so a scanner setting changed elsewhere takes effect on
            // return.
            ScanEnabled = Preferences.Get("HandheldScanner", false);

            if (parameters.GetValue<bool>("PayLater"))
            {
                // The same parameters are forwarded, so the previous page receives the PayLater
                // flag as well.
                await NavigationService.GoBackAsync(parameters);
            }
            else
            {
                if (parameters.GetValue<bool>("Booked"))
                {
                    if (DeviceInfo.Idiom == DeviceIdiom.Tablet
                        && !_fromCheckIn
                        && Pass != null)
                    {
                        // The UpdatedPass is sent under "RefreshCustomer" with
                        // LocalSettings.DummyObject as sender; a subscriber must match both the
                        // sender type and the message name to receive it.
                        MessagingCenter.Send(LocalSettings.DummyObject, "RefreshCustomer", parameters.GetValue<CustomerPass>("UpdatedPass"));
                    }
                    else
                    {
                        await NavigationService.GoBackAsync(parameters);
                    }
                }
                else
                {
                    // A returned product list replaces the queue; each product is queued and then
                    // all are added as lines at once, with products already listed following
                    // AddServiceItem's update rule.
                    var list = parameters.GetValue<List<Product>>("ProductList");

                    if (list != null
                        && list.Count > 0)
                    {
                        SelectedServiceItems.Clear();

                        foreach (var product in list)
                        {
                            AddSelectedServiceItems(new ProductViewModel(CommandProductDetails, product));
                        }

                        AddServiceItem();
                    }

                    var barcode = parameters.GetValue<string>("Barcode");
                    // A returned barcode is only loaded into the editor and queued; it becomes a
                    // line when the user adds it.
                    if (!string.IsNullOrWhiteSpace(barcode))
                    {
                        if (LocalSettings.Products?.Any(c => c.Code == barcode) == true)
                        {
                            // Matching is on Code against the whole cached catalog, not only the
                            // Default products shown in the list.
                            ServiceItemSelected(new ProductViewModel(CommandProductDetails, LocalSettings.Products.FirstOrDefault(c => c.Code == barcode)));
                        }
                        else
                        {
                            // The alert runs on the main thread; once the user dismisses it, the
                            // barcode is cleared and focus returns to the entry.
                            async void func()
                            {
                                await UserDialogs.Instance.AlertAsync(string.Format(AppMessages.ProductNotFound, barcode), AppResources.StringInfo, AppResources.StringOK);

                                Barcode = string.Empty;
                                BarcodeFocus?.Invoke();
                            }

                            Device.BeginInvokeOnMainThread(func);
                        }
                    }

                    // An open visit is loaded only when all hold: the pass is reserved at this
                    // branch, for the date Utils.GetStartDate gives, is not checked out and
                    // carries a visit id. Its stored lines then replace the current list.
                    if (Pass != null
                        && Pass.ReservationBranch == App.Branch.BranchId
                        && Pass.Reservation.ToLocalTime().Date == Utils.GetStartDate()
                        && Pass.CheckOut == default(DateTime)
                        && !string.IsNullOrWhiteSpace(Pass.VisitId))
                    {
                        ServiceItems.Clear();

                        UserDialogs.Instance.ShowLoading();

                        // Read by visit id and customer id; a null result or a visit with no lines
                        // leaves the list empty, since it was cleared above.
                        _visit = await StorageClient.GetAsync<CustomerVisit>(Pass.VisitId, Pass.CustomerId);

                        if (_visit?.ServiceItems?.Any() == true)
                        {
                            foreach (var item in _visit.ServiceItems)
                            {
                                ServiceItems.Add(item);
                            }

                            // Totals rule used in every recompute: TotalPrice sums line TotalPrice
                            // in a US branch and TotalPriceIncludingTax elsewhere, Tax comes from
                            // CalculateTax, and only a US Total adds Tax on top. For example US
                            // lines of 40 and 60 at a 10 percent rate give TotalPrice 100, Tax 10
                            // and Total 110.
                            TotalPrice = ServiceItems.Sum(c => App.Branch.IsBusinessCountryUSA() ? c.TotalPrice : c.TotalPriceIncludingTax);
                            Tax = CalculateTax();
                            Total = TotalPrice + (IsUsBusiness ? Tax : 0);

                            // Passing false lets the country rules decide; only Clear forces
                            // payment off.
                            CheckPaymentEnabled(false);
                        }
                    }

                    // In edit mode the visit from Initialize fills the list only if nothing was
                    // loaded above; ServiceItems?.Any() == false holds just for an existing empty
                    // collection.
                    if (_isVisitEdit && _visit != null)
                    {
                        if (ServiceItems?.Any() == false)
                        {
                            foreach (var item in _visit.ServiceItems)
                            {
                                ServiceItems.Add(item);
                            }

                            TotalPrice = ServiceItems.Sum(c => App.Branch.IsBusinessCountryUSA() ? c.TotalPrice : c.TotalPriceIncludingTax);
                            Tax = CalculateTax();
                            Total = TotalPrice + (IsUsBusiness ? Tax : 0);

                            CheckPaymentEnabled(false);
                        }
                    }

                    // A visit passed back under PaymentCompletedVisit replaces the current one, so
                    // OnNavigatedFrom hands it on.
                    var visit = parameters.GetValue<CustomerVisitViewModel>("PaymentCompletedVisit");
                    if (visit != null)
                    {
                        _visit = visit;
                    }

                    base.OnNavigatedTo(parameters);
                }
            }
        }

        /// <summary>
        /// Whenever a visit is held, it is wrapped in a new CustomerVisitViewModel and added to the
        /// outgoing parameters under PaymentCompletedVisit.
        /// </summary>
        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
            if (_visit != null)
            {
                parameters.Add("PaymentCompletedVisit", new CustomerVisitViewModel(_visit));
            }

            base.OnNavigatedFrom(parameters);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Payment is enabled for a US branch only when TotalPrice is positive, for India or UAE
        /// when at least one line exists, and never for other countries or when forced off. For
        /// example an India list holding one line priced 0 still enables payment, while a US list
        /// totalling 0 does not.
        /// </summary>
        private void CheckPaymentEnabled(bool forceDisablePayment = false)
        {
            IsPaymentEnabled = !forceDisablePayment &&
                (
                    (App.Branch.IsBusinessCountryUSA() && TotalPrice > 0)
                    ||
                    ((App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE()) && ServiceItems?.Any() == true)
                );
        }

        private void ToggleCustomProductEntry()
        {
            ShowCustomProductEntry = !ShowCustomProductEntry;
        }

        /// <summary>
        /// Builds a one-off Product from the custom form's string fields and adds it to the list
        /// along with anything already queued. Text that does not parse falls back to 0 for price,
        /// cost and tax percent, to Number for the unit and to 1 for quantity; Labour is set only
        /// for a service. The new Guid id matches no line, so AddServiceItem appends it with the
        /// form's own quantity and price, and the form is then replaced with an empty one.
        /// </summary>
        private void SaveAnonymousProduct()
        {
            var product = new Product()
            {
                Id = Guid.NewGuid().ToString(),
                ShortDesc = AnonymousProduct.Name,
                Description = AnonymousProduct.Name,
                Price = decimal.TryParse(AnonymousProduct.Price, out var tempPrice) ? tempPrice : 0,
                Cost = decimal.TryParse(AnonymousProduct.Cost, out var tempCost) ? tempCost : 0,
                TaxPercent = decimal.TryParse(AnonymousProduct.TaxPercent, out var tempTaxPercent) ? tempTaxPercent : 0,
                MeasuringUnit = Enum.TryParse(AnonymousProduct.MeasuringUnit, out MeasuringUnitTypes measuringUnit) ? measuringUnit : MeasuringUnitTypes.Number,
                Service = AnonymousProduct.IsService,
                Labour = AnonymousProduct.IsService && AnonymousProduct.IsLabour,
                IsMaterial = AnonymousProduct.IsMaterial
            };

            var quantity = decimal.TryParse(AnonymousProduct.Quantity, out var quantityTemp) ? quantityTemp : 1;


            AddItemsToSelectionList(new ProductViewModel(CommandProductDetails, product), quantity, true);
            AddServiceItem();
            AnonymousProduct = new AnonymousProductViewModel();
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Opens the detail page for the tapped product while CanLookUp is off; a null argument
        /// only toggles the flag.
        /// </summary>
        private async void ProductDetails(object product)
        {
            CanLookUp = false;

            if (product != null)
            {
                await NavigationService.NavigateAsync("ProductDetailPage",
                new NavigationParameters()
                {
                    { "Product", (ProductViewModel)product}
                });
            }

            CanLookUp = true;
        }

        /// <summary>
        /// Marks only the chosen class, then rebuilds Products from the Default catalog entries
        /// whose Class equals its value, or from all of them for "All". The rebuilt list keeps
        /// catalog order; Initialize is where the list is sorted by ShortDesc.
        /// </summary>
        private void SelectClass(SelectProductViewModel selectProductViewModel)
        {
            CanNavigate = false;

            foreach (var item in ClassList)
            {
                item.Selected = false;
            }

            selectProductViewModel.Selected = true;

            Products.Clear();

            var query = from c in LocalSettings.Products
                        where c.Default == true
                        && ClassList.Any(d => d.Selected == true && (d.Value == "All" || d.Value == c.Class))
                        select c;

            foreach (var product in query)
            {
                Products.Add(new ProductViewModel(CommandProductDetails, product));
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Sends the pass, visit, vehicle details, both entry flags and the lines to the payment
        /// page; the lines go as a new List holding the same ServiceItem objects, so the discounts
        /// cleared above are cleared there too.
        /// </summary>
        private async void Payment()
        {
            CanNavigate = false;

            //To avoid auto applying of campaign on posting the items
            foreach (var item in ServiceItems)
            {
                item.Discounts.Clear();
            }

            await NavigationService.NavigateAsync("PaymentPage",
                    new NavigationParameters
                    {
                                    { "Pass", Pass },
                                    { "ServiceItems", ServiceItems.ToList() },
                                    { "Visit", _visit },
                                    { "SentFromSelectCheckout",  _fromSelectCheckout },
                                    { "VehicleDetails", _vehicleDetails },
                                    { "IsVisitEdit", _isVisitEdit }
                    });

            CanNavigate = true;
        }

        /// <summary>
        /// CanLookUp stays off while the lookup page is being opened.
        /// </summary>
        private async void SearchProduct()
        {
            CanLookUp = false;

            await NavigationService.NavigateAsync("ProductLookupPage");

            CanLookUp = true;
        }

        /// <summary>
        /// Turns the queue into lines, recomputes totals and payment state, then empties the queue
        /// and resets the editor. With nothing queued the loop does nothing, but the totals are
        /// still recomputed and the editor reset.
        /// </summary>
        private void AddServiceItem()
        {
            // Returns without change only when both hold: some queued item has a null or empty
            // product id, and the queued prices sum to zero or less. A queue with an id-less item
            // priced above zero passes.
            if (SelectedServiceItems.Any( x =>string.IsNullOrEmpty(x.ProductId ) ) && SelectedServiceItems.Sum(x => x.Price) <=0)
            {
                return;
            }

            CanNavigate = false;

            foreach (var item in SelectedServiceItems)
            {
                // Each product appears once in ServiceItems. A product not yet listed becomes a
                // new line, taking the editor's price and quantity only when it is the product loaded
                // there. One already listed is updated in place from the editor fields, and no
                // second line is added.
                if(!ServiceItems.Any(c => c.ProductId == item.ProductId))
                {
                    // Price and quantity come from the editor only when it holds this product and
                    // the value is positive, and a custom product always keeps its own quantity.
                    // Sequence numbers lines from 1 in the order they are added. In a US branch
                    // the branch tax rate replaces the product's.
                    var si = new ServiceItem()
                    {
                        Cost = item.Cost,
                        Description = item.Description,
                        ProductHSN = item.ProductHSN,
                        Price = Price > 0 && item.ProductId == ProductId ? Price : item.Price,
                        ProductClass = item.ProductClass,
                        ProductCode = item.ProductCode,
                        ProductDepartment = item.ProductDepartment,
                        ProductFineline = item.ProductFineline,
                        ProductId = item.ProductId,
                        Quantity = item.IsAnonymous ? item.Quantity : Quantity > 0 && item.ProductId == ProductId ? Quantity : item.Quantity,
                        RetailPrice = item.RetailPrice,
                        MeasuringUnit = item.MeasuringUnit,
                        Service = item.Service,
                        Labour = item.Labour,
                        Material = item.Material,
                        ServiceTime = item.ServiceTime,
                        Sequence = ServiceItems.Count + 1,
                        TaxPercent = App.Branch.IsBusinessCountryUSA() ? App.Branch.TaxPercent : item.TaxPercent,
                        IsAnonymous = item.IsAnonymous,
                    };

                    // TotalPrice is rounded to two places while TaxAmount is kept unrounded; for
                    // example price 9.99, quantity 3 at 18 percent gives TotalPrice 29.97 and
                    // TaxAmount 5.3946.
                    si.TotalPrice = decimal.Round(si.Price * si.Quantity, 2);
                    si.TaxAmount = si.Price * si.Quantity * (App.Branch.IsBusinessCountryUSA() ? (App.Branch.TaxPercent / 100) : (si.TaxPercent / 100));

                    ServiceItems.Add(si);
                }
                else
                {
                    // The line updated is the one matching the editor's ProductId, which
                    // SelectServiceItem sets to the id of the line it queued.
                    var serviceItem = ServiceItems.FirstOrDefault(c => c.ProductId == ProductId);

                    if (serviceItem != null)
                    {
                        // Quantity passes through Utils.UpdateQuantityBasedOnUnit with the line's
                        // unit; price and retail price come straight from the editor.
                        serviceItem.Quantity = Utils.UpdateQuantityBasedOnUnit(serviceItem.MeasuringUnit, Quantity);
                        serviceItem.MeasuringUnit = serviceItem.MeasuringUnit;
                        serviceItem.RetailPrice = RetailPrice;
                        serviceItem.Price = Price;

                        serviceItem.TaxAmount = serviceItem.Price * serviceItem.Quantity * (App.Branch.IsBusinessCountryUSA() ? (App.Branch.TaxPercent / 100) : (serviceItem.TaxPercent / 100));
                        serviceItem.TotalPrice = decimal.Round(serviceItem.Price * serviceItem.Quantity, 2);

                        // Removing and re-adding makes the ObservableCollection raise change
                        // events for the edited line; it also moves the line to the end, while its
                        // Sequence stays as it was.
                        ServiceItems.Remove(serviceItem);
                        ServiceItems.Add(serviceItem);
                    }
                }
            }

            TotalPrice = ServiceItems.Sum(c => App.Branch.IsBusinessCountryUSA() ? c.TotalPrice : c.TotalPriceIncludingTax);
            Tax = CalculateTax();
            Total = TotalPrice + (IsUsBusiness ? Tax : 0);

            CheckPaymentEnabled(false);
            // The pending selection has been added, so it is emptied before the next pick. Reset
            // clears the editor fields.
            SelectedServiceItems.Clear();
            Reset();

            CanNavigate = true;
        }

        private decimal CalculateTax(IEnumerable<ServiceItem> serviceItems = null)
        {
            // Each line's TotalPrice (of the listed lines, or of the items given) is multiplied by
            // its own percentage or the branch percentage, depending on the branch setting, and
            // the sum is rounded once. For example, lines of 100 and 50 at 18 give 18 + 9 = 27.00.
            return decimal.Round((serviceItems ?? ServiceItems).Select(c => c.TotalPrice * (App.Branch.CalculateTaxAtProductLevel() ? (c.TaxPercent / 100) : (App.Branch.TaxPercent / 100))).Sum(d => d), 2);
        }

        /// <summary>
        /// Loads an existing line back into the editor and queues the line itself. Because its
        /// product id is already listed, a following AddServiceItem updates this line from the
        /// editor rather than adding one. In a US branch the branch rate is kept for tax. Selecting
        /// several lines queues each of them.
        /// </summary>
        private void SelectServiceItem(ServiceItem serviceItem)
        {
            ProductId = serviceItem.ProductId;
            ProductClass = serviceItem.ProductClass;
            ProductDepartment = serviceItem.ProductDepartment;
            ProductFineline = serviceItem.ProductFineline;
            Description = serviceItem.Description;
            Quantity = serviceItem.Quantity;
            Cost = serviceItem.Cost;
            Price = serviceItem.Price;
            RetailPrice = serviceItem.RetailPrice;
            TotalAmount = Price * Quantity;
            _productCode = serviceItem.ProductCode;
            _serviceTime = serviceItem.ServiceTime;
            _taxPercent = App.Branch.IsBusinessCountryUSA() ? App.Branch.TaxPercent : serviceItem.TaxPercent;
            _hsn = serviceItem.ProductHSN;
            _service = serviceItem.Service;
            _material = serviceItem.Material;

            IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;

            SelectedServiceItems.Add(serviceItem);
        }

        /// <summary>
        /// Loads the product into the editor and replaces the queue with just this product, unlike
        /// ServiceItemSelected, which appends to the queue.
        /// </summary>
        private void FrequentlyUsedServiceItem(ProductViewModel product)
        {
            SetServiceItems(product);
            SelectedServiceItems.Clear();

            AddSelectedServiceItems(product);

            IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;

        }

        /// <summary>
        /// Used for barcode matches: loads the product into the editor, appends it to the queue and
        /// shows how many more are queued. For example with three items queued and ShortDesc "Oil"
        /// the description becomes "Oil +2". TotalAmount then becomes the queue's line totals plus
        /// their tax, replacing the Price times Quantity set by SetServiceItems.
        /// </summary>
        private void ServiceItemSelected(ProductViewModel product)
        {
            SetServiceItems(product);

            AddSelectedServiceItems(product);

            var additional = SelectedServiceItems.Count > 1 ? " +" + Convert.ToString(SelectedServiceItems.Count - 1) : string.Empty;

            Description = $"{product.ShortDesc}{additional}";

            TotalAmount = SelectedServiceItems.Sum(c => c.TotalPrice) + CalculateTax(SelectedServiceItems);

            // Adding needs a non-empty queue with no item whose id equals string.Empty; a null id
            // does not block it here.
            IsAddItemEnabled = SelectedServiceItems.Count > 0 && ! SelectedServiceItems.Any(x => x.ProductId == string.Empty);
        }

        /// <summary>
        /// Copies the product into the editor fields and marks it as the only selected product in
        /// the list. A SellingUnit of zero or less counts as one unit. Code, service time, tax
        /// percent and similar values go into private fields rather than bound properties.
        /// </summary>
        private void SetServiceItems(ProductViewModel product)
        {
            SelectedProduct = product;

            foreach (var item in Products)
            {
                item.Selected = false;
            }

            product.SetSelection();

            ProductId = product.Id;
            ProductClass = product.Class;
            ProductDepartment = product.Department;
            ProductFineline = product.Fineline;
            Description = product.ShortDesc;
            Quantity = product.SellingUnit <= 0 ? 1 : product.SellingUnit;
            Cost = product.Cost;
            Price = product.Price;

            RetailPrice = product.RetailPrice;
            TotalAmount = Price * Quantity;
            _productCode = product.Code;
            _serviceTime = product.ServiceTime;
            _taxPercent = product.TaxPercent;
            _hsn = product.HSN;
            _service = product.Service;
            _material = product.IsMaterial;
        }

        /// <summary>
        /// Queues a catalog product with its selling-unit quantity.
        /// </summary>
        private void AddSelectedServiceItems(ProductViewModel product)
        {
            AddItemsToSelectionList(product, 1, false);
        }

        /// <summary>
        /// Builds a queued ServiceItem from a product. The quantity argument is used only for a
        /// custom product; otherwise SellingUnit applies, or one when it is zero or less.
        /// TotalPrice comes from the editor's current Price and Quantity, which SetServiceItems has
        /// set from the same product when it ran first.
        /// </summary>
        private void AddItemsToSelectionList(ProductViewModel product, decimal quantity = 1, bool anonymous = false)
        {
            SelectedServiceItems.Add(new ServiceItem()
            {
                Cost = product.Cost,
                Description = product.ShortDesc,
                ProductHSN = product.HSN,
                Price = product.Price,
                ProductClass = product.Class,
                ProductCode = product.Code,
                ProductDepartment = product.Department,
                ProductFineline = product.Fineline,
                ProductId = product.Id,
                Quantity = anonymous ? quantity : product.SellingUnit <= 0 ? 1 : product.SellingUnit,
                RetailPrice = product.RetailPrice,
                MeasuringUnit = product.MeasuringUnit,
                Service = product.Service,
                Labour = product.Labour,
                Material = product.IsMaterial,
                ServiceTime = product.ServiceTime,
                TaxPercent = product.TaxPercent,
                TotalPrice = decimal.Round(Price * Quantity, 2),
                IsAnonymous = anonymous
            });
        }

        /// <summary>
        /// Desktop devices skip scanning. Without the HandheldScanner preference the camera
        /// permission is checked, requested if missing, and BarcodePage opens only once it is
        /// granted; with the preference, the barcode entry gets focus and ScanEnabled is set.
        /// </summary>
        private async void Scan()
        {
            if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                return;
            }

            Barcode = string.Empty;

            if (!Preferences.Get("HandheldScanner", false))
            {
                CanLookUp = false;

                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync<Plugin.Permissions.CameraPermission>();

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    status = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionAsync<Plugin.Permissions.CameraPermission>();
                }

                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    return;
                }

                await NavigationService.NavigateAsync("BarcodePage");

                CanLookUp = true;
            }
            else
            {
                BarcodeFocus?.Invoke();
                ScanEnabled = true;
            }
        }

        /// <summary>
        /// Looks the typed barcode up by Code in the cached catalog first. On a miss, a server
        /// query for this business and code runs on the main thread, and any products it returns
        /// are appended to LocalSettings.Products, so later scans of that code are found locally.
        /// An error is shown as an alert, and the lookup still goes on to the not-found check.
        /// </summary>
        public void ScanAdd()
        {
            if (LocalSettings.Products.Any(c => c.Code == Barcode))
            {
                ServiceItemSelected(new ProductViewModel(CommandProductDetails, LocalSettings.Products.First(c => c.Code == Barcode)));

                Barcode = string.Empty;
                BarcodeFocus?.Invoke();

                return;
            }

            // Copied before dispatch because the deferred function runs later, when Barcode may
            // already hold something else.
            var barcode = Barcode;

            async void func()
            {
                UserDialogs.Instance.ShowLoading();

                try
                {
                    IEnumerable<Product> products = await StorageClient.GetListAsync<Product>("ProductByBusinessAndCode",
                                                                            new List<string>() { App.BusinessEntityConfiguration.Id, barcode });

                    if (products != null && products.Any())
                    {
                        LocalSettings.Products.AddRange(products);
                    }
                }
                catch (Exception exception)
                {
                    UserDialogs.Instance.HideLoading();

                    await UserDialogs.Instance.AlertAsync(exception.Message, AppResources.StringError, AppResources.StringOK);
                }
                finally
                {
                    UserDialogs.Instance.HideLoading();
                }

                // The cache is checked again, so a product appended just above is selected;
                // otherwise the not-found alert is shown.
                if (LocalSettings.Products.Any(c => c.Code == barcode))
                {
                    ServiceItemSelected(new ProductViewModel(CommandProductDetails, LocalSettings.Products.First(c => c.Code == barcode)));
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(string.Format(AppMessages.ProductNotFound, barcode), AppResources.StringInfo, AppResources.StringOK);
                }

                Barcode = string.Empty;
                BarcodeFocus?.Invoke();
            }

            Device.BeginInvokeOnMainThread(func);
        }

        /// <summary>
        /// Hides the invoice view and restores CanViewInvoice and IsAutomobile from branch country
        /// and business category, undoing what ViewInvoice changed.
        /// </summary>
        private void CloseInvoice()
        {
            CanNavigate = false;

            IsWebviewVisible = false;

            CanViewInvoice = App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE();
            IsAutomobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;

            WebContent = string.Empty;

            CanNavigate = true;
        }

        /// <summary>
        /// With no lines it shows an alert and stops. Otherwise it asks ProvisionalInvoiceHelper
        /// for HTML built from the lines and the pass's customer id; only non-blank content shows
        /// the web view and turns off CanViewInvoice and IsAutomobile until CloseInvoice.
        /// </summary>
        private async void ViewInvoice()
        {
            CanNavigate = false;

            if (ServiceItems?.Any() == false)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.AlertAddItems, AppResources.StringAlerts, AppResources.StringOK);

                CanNavigate = true;

                return;
            }

            var htmlContent = await ProvisionalInvoiceHelper.GenerateProvisionalInvoice(ServiceClient, ServiceItems?.ToList(), Pass?.CustomerId);

            WebContent = htmlContent;

            if (!string.IsNullOrWhiteSpace(WebContent))
            {
                IsWebviewVisible = true;
                CanViewInvoice = false;
                IsAutomobile = false;
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Price steps by one; TotalAmount is recomputed, and adding is enabled once a product id
        /// is loaded.
        /// </summary>
        private void IncreasePrice()
        {
            CanNavigate = false;

            Price += 1;
            TotalAmount = Price * Quantity;
            IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;

            CanNavigate = true;
        }

        private void DecreasePrice()
        {
            CanNavigate = false;

            // Price never drops below zero: 0.50 becomes 0, not -0.50.
            Price = Math.Max(Price - 1, 0);
            TotalAmount = Price * Quantity;
            IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;

            CanNavigate = true;
        }

        private void IncreaseQuantity()
        {
            CanNavigate = false;

            // Steps by one whole unit whatever the product's measuring unit.
            Quantity += 1;
            TotalAmount = Price * Quantity;
            IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;

            CanNavigate = true;
        }

        private void DecreaseQuantity()
        {
            CanNavigate = false;

            // Quantity never drops below one through this button: 1.5 becomes 1.
            Quantity = Math.Max(Quantity - 1, 1);
            TotalAmount = Price * Quantity;
            IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;

            CanNavigate = true;
        }

        /// <summary>
        /// Prepares the keypad to write the price: the entry starts at "0", the keypad's visibility
        /// toggles, and ShowShortCut is set, which EditQuantity clears.
        /// </summary>
        private void EditPrice()
        {
            CanNavigate = false;

            KeypadValue = "0";
            QuantityEntry = false;
            PriceEntry = true;

            ShowKeypad = !ShowKeypad;
            ShowShortCut = true;

            CanNavigate = true;
        }

        private void EditQuantity()
        {
            CanNavigate = false;

            KeypadValue = "0";
            PriceEntry = false;
            QuantityEntry = true;

            ShowKeypad = !ShowKeypad;
            ShowShortCut = false;

            CanNavigate = true;
        }

        /// <summary>
        /// Empties both the lines and the queue, zeroes the totals and forces payment off. Of the
        /// editor, only Description, TotalAmount, the add button and product selection are cleared;
        /// product id, price and quantity stay as they were.
        /// </summary>
        private void Clear()
        {
            CanNavigate = false;

            ServiceItems.Clear();
            SelectedServiceItems.Clear();

            Tax = 0;
            Total = 0;
            TotalPrice = 0;

            CanNavigate = true;

            CheckPaymentEnabled(true);

            Description = string.Empty;
            TotalAmount = 0;
            IsAddItemEnabled = false;

            foreach (var item in Products)
            {
                item.Selected = false;
            }
        }

        /// <summary>
        /// Returns the editor to an empty product with quantity one, deselects the product list and
        /// refocuses the barcode entry; lines and totals are untouched.
        /// </summary>
        private void Reset()
        {
            Cost = 0;
            Description = string.Empty;
            Price = 0;
            ProductClass = string.Empty;
            ProductDepartment = string.Empty;
            ProductFineline = string.Empty;
            ProductId = string.Empty;
            _productCode = string.Empty;
            Quantity = 1;
            Price = 0;
            TotalAmount = 0;
            IsAddItemEnabled = false;

            foreach (var item in Products)
            {
                item.Selected = false;
            }

            Barcode = string.Empty;
            BarcodeFocus?.Invoke();
        }

        /// <summary>
        /// Removes the line and every queued item with the same product id, then recomputes totals;
        /// the remaining lines keep their Sequence numbers.
        /// </summary>
        private void DeleteServiceItem(ServiceItem serviceItem)
        {
            CanNavigate = false;

            ServiceItems.Remove(serviceItem);
            SelectedServiceItems.RemoveAll(s => s.ProductId == serviceItem.ProductId);

            TotalPrice = ServiceItems.Sum(c => App.Branch.IsBusinessCountryUSA() ? c.TotalPrice : c.TotalPriceIncludingTax);
            Tax = CalculateTax();
            Total = TotalPrice + (IsUsBusiness ? Tax : 0);

            CheckPaymentEnabled(false);

            CanNavigate = true;
        }

        /// <summary>
        /// "OK" commits KeypadValue to the field chosen by EditPrice or EditQuantity, "Clear"
        /// empties the entry, and any other key is appended. An unparsable price commits 0 and an
        /// unparsable quantity 1; with neither mode set, OK only hides the keypad.
        /// </summary>
        private void KeypadAction(string action)
        {
            if (action.Equals("OK"))
            {
                if (PriceEntry)
                {
                    Price = decimal.TryParse(KeypadValue, out var taxPrice) ? taxPrice : 0;
                    TotalAmount = Price * Quantity;
                    IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;
                }
                else if (QuantityEntry)
                {
                    Quantity = decimal.TryParse(KeypadValue, out var taxQuantity) ? taxQuantity : 1;
                    TotalAmount = Price * Quantity;
                    IsAddItemEnabled = string.IsNullOrWhiteSpace(ProductId) ? false : true;
                }

                ShowKeypad = false;
                KeypadValue = "0";
            }
            else if (action.Equals("Clear"))
            {
                KeypadValue = "";
            }
            else
            {
                try
                {
                    // A lone "." is replaced by the key; otherwise the key is appended, and the
                    // result is kept only if it parses as a number. For example "0" then "5" gives
                    // "05", which OK commits as 5, while in a culture using "." as the decimal
                    // point "1.5" then "." fails and resets the whole entry to "0".
                    var displayValue = (KeypadValue == ".") ? action : KeypadValue + action;

                    if (!Double.TryParse(displayValue, out var number))
                    {
                        KeypadValue = "0";
                    }
                    else
                    {
                        KeypadValue = displayValue;
                    }
                }
                catch
                {
                    KeypadValue = "0";
                }
            }
        }

        #endregion

        #region Bindable Properties

        public bool IsPaymentEnabled
        {
            get => _isPaymentEnabled;
            set => SetProperty(ref _isPaymentEnabled, value);
        }

        public bool IsAddItemEnabled
        {
            get => _isAddItemEnabled;
            set => SetProperty(ref _isAddItemEnabled, value);
        }

        public string ProductId
        {
            get => _productId;
            set => SetProperty(ref _productId, value);
        }

        public decimal Cost
        {
            get => _cost;
            set => SetProperty(ref _cost, value);
        }

        /// <summary>
        /// Editor price for the product being entered, not a line's price; AddServiceItem copies it
        /// into a new line only when it is positive and the product matches.
        /// </summary>
        public decimal Price
        {
            get => _price;
            set => SetProperty(ref _price, value);
        }

        public decimal Discount
        {
            get => _discount;
            set => SetProperty(ref _discount, value);
        }

        /// <summary>
        /// Tax over all lines from CalculateTax, rounded to two places.
        /// </summary>
        public decimal Tax
        {
            get => _tax;
            set => SetProperty(ref _tax, value);
        }

        /// <summary>
        /// TotalPrice plus Tax in a US business, TotalPrice alone elsewhere.
        /// </summary>
        public decimal Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        public decimal TotalPrice
        {
            get => _totalPrice;
            set => SetProperty(ref _totalPrice, value);
        }

        public decimal RetailPrice
        {
            get => _retailPrice;
            set => SetProperty(ref _retailPrice, value);
        }

        /// <summary>
        /// Editor quantity; the buttons keep it at one or more, but the keypad can commit any
        /// parsed value, including zero.
        /// </summary>
        public decimal Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }

        public decimal TotalAmount
        {
            get => _totalAmount;
            set => SetProperty(ref _totalAmount, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string ProductClass
        {
            get => _productClass;
            set => SetProperty(ref _productClass, value);
        }

        public string ProductFineline
        {
            get => _productFineline;
            set => SetProperty(ref _productFineline, value);
        }

        public string ProductDepartment
        {
            get => _productDepartment;
            set => SetProperty(ref _productDepartment, value);
        }

        public bool PriceEntry
        {
            get => _priceEntry;
            set => SetProperty(ref _priceEntry, value);
        }

        public bool QuantityEntry
        {
            get => _quantityEntry;
            set => SetProperty(ref _quantityEntry, value);
        }

        public bool ShowKeypad
        {
            get => _showKeypad;
            set => SetProperty(ref _showKeypad, value);
        }

        public bool ShowShortCut
        {
            get => _showShortCut;
            set => SetProperty(ref _showShortCut, value);
        }

        public bool ScanEnabled
        {
            get => _scanEnabled;
            set => SetProperty(ref _scanEnabled, value);
        }

        public string KeypadValue
        {
            get => _keypadValue;
            set => SetProperty(ref _keypadValue, value);
        }

        public string Barcode
        {
            get => _barcode;
            set => SetProperty(ref _barcode, value);
        }

        public CustomerViewModel Pass
        {
            get => _pass;
            set => SetProperty(ref _pass, value);
        }

        public ProductViewModel SelectedProduct
        {
            get => _selectedProduct;
            set => SetProperty(ref _selectedProduct, value);
        }

        public ObservableCollection<ProductViewModel> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }

        public ObservableCollection<ServiceItem> ServiceItems
        {
            get => _serviceItems;
            set => SetProperty(ref _serviceItems, value);
        }

        public ObservableCollection<SelectProductViewModel> ClassList
        {
            get => _classList;
            set => SetProperty(ref _classList, value);
        }

        public List<ServiceItem> SelectedServiceItems
        {
            get => _selectedServiceItems;
            set => SetProperty(ref _selectedServiceItems, value);
        }

        public bool ShowCustomProductEntry
        {
            get => _showCustomProductEntry;
            set => SetProperty(ref _showCustomProductEntry, value);
        }

        public AnonymousProductViewModel AnonymousProduct
        {
            get => _anonymousProduct;
            set => SetProperty(ref _anonymousProduct, value);
        }

        public bool IsAutomobile
        {
            get => _isAutomobile;
            set => SetProperty(ref _isAutomobile, value);
        }

        public string WebContent
        {
            get => _webContent;
            set => SetProperty(ref _webContent, value);
        }

        public bool CanViewInvoice
        {
            get => _canViewInvoice;
            set => SetProperty(ref _canViewInvoice, value);
        }

        public bool IsWebviewVisible
        {
            get => _isWebviewVisible;
            set => SetProperty(ref _isWebviewVisible, value);
        }

        /// <summary>
        /// Set in Initialize; decides whether Tax is added to Total.
        /// </summary>
        public bool IsUsBusiness
        {
            get => _isUsBusiness;
            set => SetProperty(ref _isUsBusiness, value);
        }
        #endregion

        private bool _isAutomobile;
        /// <summary>
        /// Taken from the Initialize parameters and forwarded unchanged to the payment page.
        /// </summary>
        private VehicleDetails _vehicleDetails;
        private string _webContent;
        private bool _canViewInvoice;
        private bool _isWebviewVisible;
        private bool _isUsBusiness;
        /// <summary>
        /// Edit-mode flag from Initialize: it gates taking the visit from the parameters and
        /// filling the list from it, and is forwarded to the payment page.
        /// </summary>
        private bool _isVisitEdit;
    }
}
