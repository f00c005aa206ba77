/*
 * A view model for a screen that creates or edits one service (or labour) product. The constructor
 * builds the category and department pickers from the cached products that are services or labour
 * and not materials. Initialize fills the fields from a Product passed under the "Product" key, or
 * sets defaults for a new one. It then loads staff and customer groups into LocalSettings if they
 * are missing and builds selectable rows for them. Most property setters rerun CheckDetailsFilled,
 * and the price, tax percent and total price setters keep one another in step. Save and Delete
 * post to the service, replace the cached product list with the response, and navigate back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    /// <summary>
    /// Holds its editable state as strings so entry fields bind directly to it. Values are parsed
    /// only when prices are recalculated, when the form is validated and when the product is saved.
    /// </summary>
    public class ServiceSetupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Rows are rebuilt in place by Initialize, using Clear and then Add, so the bound
        /// collection instance stays the same.
        /// </summary>
        private ObservableCollection<ServiceStaffViewModel> _staff = new ObservableCollection<ServiceStaffViewModel>();
        private ObservableCollection<CustomerGroupViewModel> _groups = new ObservableCollection<CustomerGroupViewModel>();
        /// <summary>
        /// Written only by CheckDetailsFilled; it reports whether the form currently passes every
        /// save rule.
        /// </summary>
        private bool _isDetailsFilled;
        private bool _default;
        private bool _active;
        private bool _canDelete;
        private bool _showGroups;
        private bool _blockTimeOnCalendar;
        private bool _availableForReservation;
        private bool _enterNewCategory;
        private bool _enterNewType;
        private bool _isUSBusiness;
        private bool _labour;
        private bool _isAutomobile;
        private bool _isTaxIncluded;
        private string _description;
        private string _shortDesc;
        private string _code;
        private string _imageUrl;
        private string _serviceCategory;
        private string _serviceCategoryDesc;
        private string _serviceType;
        private string _serviceTypeDesc;
        private string _cost;
        private string _price;
        private string _retailPrice;
        private string _serviceTime;
        private string _postServiceTime;
        private string _taxPercent;
        private string _newServiceCategory;
        private string _newServiceType;
        private string _serviceSetupDescription;
        private string _taxAmount;
        private string _totalPrice;
        /// <summary>
        /// Stays null for a new service until Save creates it, and goes back to null if that first
        /// save fails. CheckDetailsFilled and the staff defaults both branch on whether it is null.
        /// </summary>
        private Product _product;
        private ImageSource _serviceImage;
        /// <summary>
        /// Distinct non-blank Class values of service and labour products, filled in the
        /// constructor.
        /// </summary>
        private List<string> _serviceCategories = new List<string>();
        /// <summary>
        /// Distinct non-blank Department values of the same products.
        /// </summary>
        private List<string> _serviceDepartments = new List<string>();

        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }
        public DelegateCommand CommandSelectImage { get; set; }
        public DelegateCommand CommandShowPopup { get; set; }
        public DelegateCommand CommandCloseTaxCalculation { get; set; }
        public DelegateCommand<ServiceStaffViewModel> CommandSelectStaff { get; set; }
        public DelegateCommand<CustomerGroupViewModel> CommandSelectGroup { get; set; }
        /// <summary>
        /// Set to false while the photo picker is open and back to true afterwards, so the picker
        /// cannot be opened twice.
        /// </summary>
        public bool CanSelectImage { get; set; } = true;

        public ServiceSetupPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // These commands run only while CanNavigate is true. Save and Delete set it to false
            // for the whole of their work and restore it in finally.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(Delete).ObservesCanExecute(() => CanNavigate);
            CommandSelectImage = new DelegateCommand(SelectImage).ObservesCanExecute(() => CanSelectImage);
            CommandSelectStaff = new DelegateCommand<ServiceStaffViewModel>(SelectStaff).ObservesCanExecute(() => CanNavigate);
            CommandSelectGroup = new DelegateCommand<CustomerGroupViewModel>(SelectGroup).ObservesCanExecute(() => CanNavigate);
            CommandShowPopup = new DelegateCommand(ShowPopup).ObservesCanExecute(() => CanNavigate);
            CommandCloseTaxCalculation = new DelegateCommand(CloseTaxCalculation).ObservesCanExecute(() => CanNavigate);

            //picker data

            var products = LocalSettings.Products.Where(p => (p.Service || p.Labour) && !p.IsMaterial);

            // The products query is deferred, so it is evaluated once here and again for the
            // departments below. Both runs use the same cached list.
            ServiceCategories = products.Where(p => !string.IsNullOrWhiteSpace(p.Class)).Select(p => p.Class).Distinct().ToList();

            ServiceDepartments = products.Where(p => !string.IsNullOrWhiteSpace(p.Department)).Select(p => p.Department).Distinct().ToList();

        }

        /// <summary>
        /// Runs as async void, so it returns at the first await, and exceptions from the staff or
        /// group fetch are not caught here. The order of assignments matters: setting Price runs
        /// OnChangePrice while TaxPercent is still empty, which is treated as 0. Setting TaxPercent
        /// then runs OnChangeTax, which recomputes TotalPrice and TaxAmount. For example, price 50
        /// and tax 10 end with TotalPrice 55.00 and TaxAmount 5.00.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            ServiceSetupDescription = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile
                ? AppResources.StringServiceLabourSetup
                : AppResources.StringServiceSetup;

            // A new service starts active; an existing one overwrites this from the product below.
            Active = true;

            // With no existing categories or departments to pick from, the form switches to typing
            // a new value, and Save then reads NewServiceCategory or NewServiceType instead.
            EnterNewCategory = !ServiceCategories.Any();
            EnterNewType = !ServiceDepartments.Any();
            IsAutomobile = App.BusinessEntityConfiguration.Category == BusinessCategories.Automobile;
            // Prism returns null here when no product was passed, which is how the screen knows it
            // is creating a new service.
            _product = parameters.GetValue<Product>("Product");
            IsUSBusiness = App.Branch.IsBusinessCountryUSA();

            if (_product != null)
            {
                // Deleting needs both an existing product and the user's delete permission.
                CanDelete = UserControlHelper.UserHasAccessToDelete();
                Default = _product.Default;
                Active = _product.Active;
                Description = _product.Description;
                ShortDesc = _product.ShortDesc;
                Code = _product.Code;
                ImageUrl = _product.ImageUrl;
                // Only a value starting with "http" (which includes https) is loaded as a remote
                // image. Any other stored value is kept in ImageUrl but shows no preview.
                ServiceImage = _product.ImageUrl?.StartsWith("http") == true ? ImageSource.FromUri(new Uri(_product.ImageUrl)) : null;
                ServiceType = _product.Department;
                ServiceTypeDesc = _product.DepartmentDescription;
                ServiceCategory = _product.Class;
                ServiceCategoryDesc = _product.ClassDescription;
                // Decimals are formatted with two places in the current culture, so 12.5 becomes
                // "12.50".
                Cost = _product.Cost.ToString("0.00");
                Price = _product.Price.ToString("0.00");
                RetailPrice = _product.RetailPrice.ToString("0.00");
                TaxPercent = _product.TaxPercent.ToString("0.00");
                // Computed directly with the same formula OnChangePrice uses: price 100 and tax 8
                // give "108.00". OnChangeTotalPrice does nothing here because IsTaxIncluded is
                // false.
                TotalPrice = (_product.Price * (_product.TaxPercent + 100) / 100).ToString("0.00");
                ServiceTime = _product.ServiceTime.ToString("0");
                PostServiceTime = _product.PostServiceTime.ToString("0");
                AvailableForReservation = _product.AvailableForReservation;
                BlockTimeOnCalendar = _product.BlockTimeOnCalendar;
                Labour = _product.Labour;
            }
            else
            {
                // A new service defaults to being bookable and to blocking time on the calendar.
                BlockTimeOnCalendar = AvailableForReservation = true;
                CanDelete = false;
            }

            // Staff are fetched only when the cache is null or empty. A null result is stored as
            // an empty list, so the Where below never runs on null.
            if (LocalSettings.Staff == null || !LocalSettings.Staff.Any())
                LocalSettings.Staff =
                    (await StorageClient.GetListAsync<UserProfile>("AllUsersForBusiness",
                        new List<string> { App.BusinessEntityConfiguration.Id }))?.ToList() ??
                    new List<UserProfile>();

            // Customer groups are cached in the same way as staff.
            if (LocalSettings.CustomerGroups == null || !LocalSettings.CustomerGroups.Any())
                LocalSettings.CustomerGroups =
                    (await StorageClient.GetListAsync<CustomerGroup>("AllGroupsForBusiness",
                        new List<string> { App.BusinessEntityConfiguration.Id }))?.ToList() ??
                    new List<CustomerGroup>();

            // Clearing first keeps a second Initialize call from duplicating the rows.
            Groups.Clear();

            foreach (var group in LocalSettings.CustomerGroups)
            {
                // A group starts selected only when the product already lists its Id, so for a new
                // service no group is selected.
                Groups.Add(new CustomerGroupViewModel(group, _product?.CustomerGroups?.Any(x => x == group.Id) == true));
            }

            // Hides the group section when the business has no customer groups.
            ShowGroups = Groups.Any();

            Staff.Clear();

            // Only service staff who are business admins or belong to the current branch are
            // offered.
            foreach (var user in LocalSettings.Staff.Where(c => c.ServiceStaff && ( c.Role == UserRoles.BusinessAdmin || c.BranchId == App.Branch.BranchId )))
            {
                // The staff-specific pricing and timing already saved on the product for this
                // user, if there is any.
                var user1 = _product?.Staff?.FirstOrDefault(c => c.Id == user.Id);

                // Each value falls back from the user's own saved value to the product-wide value
                // and then to 0. Every offered staff member starts selected on a new service. On
                // an existing one, only those already in its Staff list start selected.
                Staff.Add(new ServiceStaffViewModel(new ServiceStaff
                {
                    Cost = user1?.Cost ?? _product?.Cost ?? 0,
                    Id = user.Id,
                    Name = user.UserName,
                    PostServiceTime = user1?.PostServiceTime ?? _product?.PostServiceTime ?? 0,
                    Price = user1?.Price ?? _product?.Price ?? 0,
                    RetailPrice = user1?.RetailPrice ?? _product?.RetailPrice ?? 0,
                    ServiceTime = user1?.ServiceTime ?? _product?.ServiceTime ?? 0
                }, _product == null || (_product.Staff?.Any(c => c.Id == user.Id) ?? false)));
            }

            // Runs once more after every field and list is filled, so the save button's state
            // reflects the loaded product.
            CheckDetailsFilled();

            // Called last, after all fields and rows are populated.
            base.Initialize(parameters);
        }

        /// <summary>
        /// Flips the row's selection. Save later sends only the rows that are selected.
        /// </summary>
        private void SelectStaff(ServiceStaffViewModel serviceStaffViewModel)
        {
            serviceStaffViewModel.Selected = !serviceStaffViewModel.Selected;
        }

        /// <summary>
        /// Flips the group's selection. Save sends the Ids of the selected groups.
        /// </summary>
        private void SelectGroup(CustomerGroupViewModel customerGroupViewModel)
        {
            customerGroupViewModel.Selected = !customerGroupViewModel.Selected;
        }

        /// <summary>
        /// If the picker is cancelled it returns null, and the current image is left untouched. Any
        /// exception is shown in an alert and not rethrown.
        /// </summary>
        private async void SelectImage()
        {
            try
            {
                CanSelectImage = false;

                var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                {
                    SaveMetaData = false,
                    RotateImage = true,
                    PhotoSize = PhotoSize.Full
                });

                if (photo != null)
                {
                    // The image content is stored as base64 in ImageUrl, and that value is what
                    // Save sends. The preview instead reads the picked file from its path.
                    ImageUrl = Utils.ConvertToBase64(photo.GetStream());
                    ServiceImage = ImageSource.FromFile(photo.Path);
                }

                CheckDetailsFilled();
            }
            catch (Exception e)
            {
                await UserDialogs.Instance.AlertAsync(e.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                // Runs on success, cancel and error alike, so the picker can always be opened
                // again.
                CanSelectImage = true;
            }
        }

        /// <summary>
        /// Bound to enable saving; CheckDetailsFilled recomputes it.
        /// </summary>
        public bool IsDetailsFilled
        {
            get => _isDetailsFilled;
            set => SetProperty(ref _isDetailsFilled, value);
        }

        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }

        public bool Default
        {
            get => _default;
            // SetProperty runs the callback only when the value actually changes, so assigning an
            // equal value does not revalidate.
            set => SetProperty(ref _default, value, CheckDetailsFilled);
        }

        public bool Active
        {
            get => _active;
            set => SetProperty(ref _active, value, CheckDetailsFilled);
        }

        public bool ShowGroups
        {
            get => _showGroups;
            set => SetProperty(ref _showGroups, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value, CheckDetailsFilled);
        }

        public string ImageUrl
        {
            get => _imageUrl;
            set => SetProperty(ref _imageUrl, value, CheckDetailsFilled);
        }

        public string ShortDesc
        {
            get => _shortDesc;
            set => SetProperty(ref _shortDesc, value, CheckDetailsFilled);
        }

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value, CheckDetailsFilled);
        }

        public string ServiceType
        {
            get => _serviceType;
            set => SetProperty(ref _serviceType, value, CheckDetailsFilled);
        }

        public string ServiceTypeDesc
        {
            get => _serviceTypeDesc;
            set => SetProperty(ref _serviceTypeDesc, value, CheckDetailsFilled);
        }

        public string ServiceCategory
        {
            get => _serviceCategory;
            set => SetProperty(ref _serviceCategory, value, CheckDetailsFilled);
        }

        public string ServiceCategoryDesc
        {
            get => _serviceCategoryDesc;
            set => SetProperty(ref _serviceCategoryDesc, value, CheckDetailsFilled);
        }

        public string Cost
        {
            get => _cost;
            set => SetProperty(ref _cost, value, CheckDetailsFilled);
        }

        public string Price
        {
            get => _price;
            // Instead of CheckDetailsFilled this runs OnChangePrice, which revalidates only when
            // IsTaxIncluded is false.
            set => SetProperty(ref _price, value, OnChangePrice);
        }

        public string RetailPrice
        {
            get => _retailPrice;
            set => SetProperty(ref _retailPrice, value, CheckDetailsFilled);
        }

        public string ServiceTime
        {
            get => _serviceTime;
            set => SetProperty(ref _serviceTime, value, CheckDetailsFilled);
        }

        public string PostServiceTime
        {
            get => _postServiceTime;
            set => SetProperty(ref _postServiceTime, value, CheckDetailsFilled);
        }

        public string TaxPercent
        {
            get => _taxPercent;
            // OnChangeTax recomputes whichever of price or total is the derived side, and then
            // revalidates.
            set => SetProperty(ref _taxPercent, value, OnChangeTax);
        }

        public ImageSource ServiceImage
        {
            get => _serviceImage;
            set
            {
                SetProperty(ref _serviceImage, value);
                // IsImageSelected is computed from ServiceImage, so its change must be raised by
                // hand here.
                RaisePropertyChanged(nameof(IsImageSelected));
            }
        }

        public ObservableCollection<ServiceStaffViewModel> Staff
        {
            get => _staff;
            set => SetProperty(ref _staff, value);
        }

        public ObservableCollection<CustomerGroupViewModel> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        /// <summary>
        /// True while ServiceImage is null, that is, when no image has been chosen or loaded.
        /// </summary>
        public bool IsImageSelected => ServiceImage == null;

        public bool BlockTimeOnCalendar
        {
            get => _blockTimeOnCalendar;
            set => SetProperty(ref _blockTimeOnCalendar, value);
        }

        public bool AvailableForReservation
        {
            get => _availableForReservation;
            set => SetProperty(ref _availableForReservation, value);
        }

        /// <summary>
        /// Read by Save only when EnterNewCategory is true.
        /// </summary>
        public string NewServiceCategory
        {
            get => _newServiceCategory;
            set => SetProperty(ref _newServiceCategory, value);
        }

        /// <summary>
        /// Read by Save only when EnterNewType is true.
        /// </summary>
        public string NewServiceType
        {
            get => _newServiceType;
            set => SetProperty(ref _newServiceType, value);
        }

        public bool EnterNewCategory
        {
            get => _enterNewCategory;
            set => SetProperty(ref _enterNewCategory, value);
        }

        public bool EnterNewType
        {
            get => _enterNewType;
            set => SetProperty(ref _enterNewType, value);
        }

        public List<string> ServiceCategories
        {
            get => _serviceCategories;
            set => SetProperty(ref _serviceCategories, value);
        }

        public List<string> ServiceDepartments
        {
            get => _serviceDepartments;
            set => SetProperty(ref _serviceDepartments, value);
        }

        public bool IsUSBusiness
        {
            get => _isUSBusiness;
            set => SetProperty(ref _isUSBusiness, value);
        }

        public string ServiceSetupDescription
        {
            get => _serviceSetupDescription;
            set => SetProperty(ref _serviceSetupDescription, value);
        }

        public bool Labour
        {
            get => _labour;
            set => SetProperty(ref _labour, value);
        }

        public bool IsAutomobile
        {
            get => _isAutomobile;
            set => SetProperty(ref _isAutomobile, value);
        }

        /// <summary>
        /// Always derived as total minus price by the recalculation methods; it is never parsed
        /// back.
        /// </summary>
        public string TaxAmount
        {
            get => _taxAmount;
            set => SetProperty(ref _taxAmount, value);
        }

        public string TotalPrice
        {
            get => _totalPrice;
            // Runs OnChangeTotalPrice, which acts only while IsTaxIncluded is true.
            set => SetProperty(ref _totalPrice, value, OnChangeTotalPrice);
        }

        /// <summary>
        /// Chooses the direction of the price calculation. When true, TotalPrice is the input and
        /// Price is derived from it. When false, Price is the input and TotalPrice is derived.
        /// </summary>
        public bool IsTaxIncluded
        {
            get => _isTaxIncluded;
            set => SetProperty(ref _isTaxIncluded, value);
        }

        private void ShowPopup()
        {
            // Opening the tax popup switches entry to the tax-inclusive total; CloseTaxCalculation
            // switches it back.
            IsTaxIncluded = true;
        }

        /// <summary>
        /// Derives the net price from the total. For example, total 110 and tax 10 give 110 / 110 ×
        /// 100 = 100.00, with TaxAmount 10.00. Text that does not parse counts as 0. Setting Price
        /// triggers OnChangePrice, which skips because IsTaxIncluded is true, so the two setters do
        /// not loop.
        /// </summary>
        private void OnChangeTotalPrice()
        {
            if (IsTaxIncluded)
            {
                var tax = decimal.TryParse(TaxPercent, out var result) ? result : decimal.Zero;
                var totalPrice = decimal.TryParse(TotalPrice, out var result1) ? result1 : decimal.Zero;
                var price = totalPrice / ( tax + 100 ) * 100;
                Price = price.ToString("0.00");
                TaxAmount = ( totalPrice - price ).ToString("0.00");
                CheckDetailsFilled();
            }
        }

        /// <summary>
        /// Derives the total from the net price. For example, price 100 and tax 10 give 110.00,
        /// with TaxAmount 10.00. Setting TotalPrice triggers OnChangeTotalPrice, which returns at
        /// once because IsTaxIncluded is false.
        /// </summary>
        private void OnChangePrice()
        {
            if (!IsTaxIncluded)
            {
                var tax = decimal.TryParse(TaxPercent, out var result) ? result : decimal.Zero;
                var price = decimal.TryParse(Price, out var result1) ? result1 : decimal.Zero;
                var totalPrice = price * ( tax + 100 ) / 100;
                TotalPrice = totalPrice.ToString("0.00");
                TaxAmount = ( totalPrice - price ).ToString("0.00");
                CheckDetailsFilled();
            }
        }

        /// <summary>
        /// A change in tax keeps the input side fixed and recomputes the other side, with
        /// IsTaxIncluded choosing which side is fixed. All three fields are parsed first, and
        /// unparsable text counts as 0.
        /// </summary>
        private void OnChangeTax()
        {
            var totalPrice = decimal.TryParse(TotalPrice, out var result) ? result : decimal.Zero;
            var tax = decimal.TryParse(TaxPercent, out var result1) ? result1 : decimal.Zero;
            var price = decimal.TryParse(Price, out var result2) ? result2 : decimal.Zero;

            if (IsTaxIncluded)
            {
                price = totalPrice / ( tax + 100 ) * 100;
                Price = price.ToString("0.00");
            }
            else
            {
                totalPrice = price * ( tax + 100 ) / 100;
                TotalPrice = totalPrice.ToString("0.00");
            }

            // Uses the unrounded computed values. For example, a total of 100 at 7% gives price
            // 93.4579…, shown as Price "93.46" and TaxAmount "6.54".
            TaxAmount = ( totalPrice - price ).ToString("0.00");
            CheckDetailsFilled();
        }

        private void CloseTaxCalculation()
        {
            // Returns to price-driven entry; the values already computed are kept.
            IsTaxIncluded = false;
        }

        /// <summary>
        /// Copies every field into _product and posts it in one request. Runs as async void, so all
        /// failures are handled in the catch block below.
        /// </summary>
        private async void Save()
        {
            // Declared outside the try block so the catch block can tell whether _product was
            // created during this call.
            var isNew = false;
            try
            {
                CanNavigate = false;

                // Declining returns straight away; finally still re-enables the commands.
                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, okText: AppResources.StringYes, cancelText: AppResources.StringNo))
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                // A new Product is created only at save time, so the NewProduct flag below
                // reflects whether this screen opened without one. If the save fails, _product
                // is cleared again so a retry is still sent as a new product.
                if (_product == null)
                {
                    isNew = true;

                    _product = new Product
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id
                    };
                }

                // Every product saved from this screen is marked as a service.
                _product.Service = true;

                // Labour is kept only for automobile businesses and is cleared otherwise, whatever
                // the checkbox shows.
                _product.Labour = IsAutomobile && _product.Service && Labour;
                // Unparsable times are saved as 0.
                _product.ServiceTime = int.TryParse(ServiceTime, out var result3) ? result3 : 0;
                _product.PostServiceTime = int.TryParse(PostServiceTime, out var result4) ? result4 : 0;
                _product.Default = Default;
                _product.TrackInventory = false;
                _product.Active = Active;
                _product.Description = Description?.Trim();
                _product.ShortDesc = ShortDesc?.Trim();
                // Codes are stored trimmed and upper-cased. The uniqueness check in
                // CheckDetailsFilled ignores surrounding spaces and case to match.
                _product.Code = Code?.Trim().ToUpper();
                _product.ImageUrl = ImageUrl;
                // Takes the typed-in category when entering a new one, otherwise the picked one,
                // trimmed in both cases.
                _product.Class = EnterNewCategory ? NewServiceCategory?.Trim() : ServiceCategory?.Trim();
                _product.ClassDescription = ServiceCategoryDesc?.Trim();
                _product.Department = EnterNewType ? NewServiceType?.Trim() : ServiceType?.Trim();
                _product.DepartmentDescription = ServiceTypeDesc?.Trim();
                // Unparsable cost is saved as 0, but unparsable prices fall back to 1.
                _product.Cost = decimal.TryParse(Cost, out var result6) ? result6 : decimal.Zero;
                _product.Price = decimal.TryParse(Price, out var result7) ? result7 : decimal.One;
                // Outside the US, the retail price is always saved equal to Price, and the
                // RetailPrice field is ignored.
                _product.RetailPrice = !IsUSBusiness ? _product.Price : decimal.TryParse(RetailPrice, out var result8) ? result8 : decimal.One;
                _product.TaxPercent = decimal.TryParse(TaxPercent, out var result9) ? result9 : decimal.Zero;

                // The selected row view models themselves are stored as ServiceStaff items,
                // carrying each row's cost, price and timing.
                _product.Staff =
                    Staff.Where(c => c.Selected)?.ToList<ServiceStaff>() ?? new List<ServiceStaff>();

                // Only the Ids of the selected groups are stored on the product.
                _product.CustomerGroups =
                    Groups.Where(c => c.Selected)?.Select(c => c.Id)?.ToList() ?? new List<string>();

                _product.AvailableForReservation = AvailableForReservation;
                _product.BlockTimeOnCalendar = BlockTimeOnCalendar;

                // NewProduct tells the service whether to insert or update; it is true only when
                // _product was created above.
                var response = await ServiceClient.PostAsync<ProductRequest, ProductResponse>(MethodOperations.Update, "Post", "{0}/Product/SaveProduct",
                            new ProductRequest
                            {
                                BusinessId = App.BusinessEntityConfiguration.Id,
                                NewProduct = isNew,
                                Product = _product
                            }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                // A non-null response means success. The cached product list is replaced with the
                // server's list, which keeps later code-uniqueness checks current. A null response
                // on a new product discards the unsaved instance.
                if (response != null)
                {
                    // Cleared so that if the alert or navigation below throws, the catch block
                    // keeps the now-saved product instead of discarding it.
                    isNew = false;
                    LocalSettings.Products = response.Products.ToList();
                    await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);
                    await NavigationService.GoBackAsync();
                }
                else if (isNew)
                {
                    _product = null;
                }
            }
            catch (Exception e)
            {
                // The loading indicator has to be hidden here because the exception skipped the
                // HideLoading above.
                UserDialogs.Instance.HideLoading();

                if (isNew)
                    _product = null;

                // Errors raised while online are reported to App Center and shown with their
                // message; when offline, a generic offline alert is shown instead.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Sends the loaded product with the Delete flag set. On a non-null response it refreshes
        /// the cached products and goes back. On a null response the screen stays open.
        /// </summary>
        private async void Delete()
        {
            try
            {
                CanNavigate = false;

                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteProduct, AppResources.StringConfirm, okText: AppResources.StringYes, cancelText: AppResources.StringNo))
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                var response = await ServiceClient.PostAsync<ProductRequest, ProductResponse>(MethodOperations.Update, "Post", "{0}/Product/DeleteProduct",
                   new ProductRequest
                   {
                       BusinessId = App.BusinessEntityConfiguration.Id,
                       Delete = true,
                       Product = _product
                   }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    // Replacing the cache removes the deleted product from later pickers and code
                    // checks.
                    LocalSettings.Products = response.Products.ToList();
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception e)
            {
                // Error handling matches Save, apart from the product reset.
                UserDialogs.Instance.HideLoading();

                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(e);
                    await UserDialogs.Instance.AlertAsync(e.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// The form passes only if description, short description and code are non-blank and Price
        /// parses above 0. US businesses must also have Cost and RetailPrice above 0. The code must
        /// also not match any other cached product, ignoring case and surrounding spaces. The
        /// edited product is excluded from that check by Id. A null product cache always fails. For
        /// example, code "svc1" is rejected if another product has "SVC1 ". Code.Trim() cannot see
        /// null because the blank check before it short-circuits.
        /// </summary>
        private void CheckDetailsFilled()
        {
            IsDetailsFilled = !string.IsNullOrWhiteSpace(Description)
                            && !string.IsNullOrWhiteSpace(ShortDesc)
                            && !string.IsNullOrWhiteSpace(Code)
                            && ( !IsUSBusiness || double.TryParse(Cost, out var cost) && cost > 0 )
                            && double.TryParse(Price, out var price) && price > 0
                            && ( !IsUSBusiness || double.TryParse(RetailPrice, out var retail) && retail > 0 )
                            && ( ( _product != null && LocalSettings.Products != null && !LocalSettings.Products.Any(c => c.Id != _product.Id && string.Equals(c.Code?.Trim(), Code.Trim(), StringComparison.OrdinalIgnoreCase)) )
                                || ( _product == null && LocalSettings.Products != null && !LocalSettings.Products.Any(c => string.Equals(c.Code?.Trim(), Code.Trim(), StringComparison.OrdinalIgnoreCase)) ) );
        }
    }
}
