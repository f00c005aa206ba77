/*
 * Drives the page for creating, editing or deleting a material product (called a consumable for
 * beauty and spa businesses). The constructor builds the commands and the category and department
 * pick lists from the cached product list. Initialize then fills the form from an optional
 * "Product" navigation parameter and builds the staff and customer group selections. Property
 * setters feed CheckDetailsFilled, which recomputes the form's validity flag, and the price
 * setters keep net price, tax percent, total price and tax amount in step. Save and Delete post
 * the product to the service, replace the cached product list with the server's reply and navigate
 * back.
 */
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
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.AppCenter.Crashes;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class MaterialSetupPageViewModel : ViewModelBase
    {
        private bool _isDetailsFilled;
        private bool _default;
        private bool _active;
        private bool _canDelete;
        private bool _showGroups;
        private bool _enterNewCategory;
        private bool _enterNewType;
        private bool _isUSBusiness;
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
        private string _materialSetupDescription;
        private string _codeTitle;
        private string _newMaterialCategory;
        private string _newMaterialType;
        private string _totalPrice;
        private string _taxAmount;
        /// <summary>
        /// The product being edited. It is null while creating a new one, and CheckDetailsFilled
        /// and Save both branch on that.
        /// </summary>
        private Product _product;
        private ImageSource _serviceImage;
        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }
        public DelegateCommand CommandSelectImage { get; set; }
        public bool CanSelectImage { get; set; } = true;
        public DelegateCommand CommandShowPopup { get; set; }
        public DelegateCommand CommandCloseTaxCalculation { get; set; }

        /// <summary>
        /// Rebuilt in Initialize from the cached staff list. Entries with Selected set become the
        /// product's staff on save.
        /// </summary>
        private ObservableCollection<ServiceStaffViewModel> _staff = new ObservableCollection<ServiceStaffViewModel>();
        private ObservableCollection<CustomerGroupViewModel> _groups = new ObservableCollection<CustomerGroupViewModel>();
        /// <summary>
        /// Distinct non-blank Class values of existing materials, offered as choices unless
        /// EnterNewCategory is set.
        /// </summary>
        private List<string> _materialCategories = new List<string>();
        private List<string> _materialDepartments = new List<string>();

        public DelegateCommand<ServiceStaffViewModel> CommandSelectStaff { get; set; }
        public DelegateCommand<CustomerGroupViewModel> CommandSelectGroup { get; set; }

        public MaterialSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Save, delete, selection and popup commands are all gated on CanNavigate, which Save
            // and Delete clear while a request is running. Image picking has its own
            // CanSelectImage flag.
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(Delete).ObservesCanExecute(() => CanNavigate);
            CommandSelectImage = new DelegateCommand(SelectImage).ObservesCanExecute(() => CanSelectImage);
            CommandSelectStaff = new DelegateCommand<ServiceStaffViewModel>(SelectStaff).ObservesCanExecute(() => CanNavigate);
            CommandSelectGroup = new DelegateCommand<CustomerGroupViewModel>(SelectGroup).ObservesCanExecute(() => CanNavigate);
            CommandShowPopup = new DelegateCommand(ShowPopup).ObservesCanExecute(() => CanNavigate);
            CommandCloseTaxCalculation = new DelegateCommand(CloseTaxCalculation).ObservesCanExecute(() => CanNavigate);

            MaterialSetupDescription = App.BusinessEntityConfiguration.Category ==
                                       BusinessCategories.BeautySpa ? AppResources.StringConsumablesSetup : AppResources.StringMaterialSetup;


            // Materials are products flagged IsMaterial that are neither services nor labour.
            // Blank Class or Department values are dropped, and Distinct leaves one entry per
            // value for the pickers.
            var materialsQuery = LocalSettings.Products.Where(p => !p.Service && p.IsMaterial && !p.Labour);
            MaterialCategories = materialsQuery.Where(p => !string.IsNullOrWhiteSpace(p.Class)).Select(p => p.Class).Distinct().ToList();
            MaterialDepartments = materialsQuery.Where(p => !string.IsNullOrWhiteSpace(p.Department)).Select(p => p.Department).Distinct().ToList();

        }

        /// <summary>
        /// Runs once when the page opens. It starts in create mode, switches to edit mode when a
        /// product is passed, loads the staff and group caches if they are empty, then builds the
        /// selection lists and computes validity.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            // A new material is active by default. For an edited product this is overwritten from
            // the product below.
            Active = true;
            // With no existing categories or departments there is nothing to pick, so the form
            // starts in free-entry mode and Save reads NewMaterialCategory or NewMaterialType
            // instead.
            EnterNewCategory = !MaterialCategories.Any();
            EnterNewType = !MaterialDepartments.Any();

            IsUSBusiness = App.Branch.IsBusinessCountryUSA();

            CodeTitle = App.BusinessEntityConfiguration.Category ==
            BusinessCategories.BeautySpa ? AppResources.StringConsumableCode : AppResources.StringMaterialCode;


            _product = parameters.GetValue<Product>("Product");
            if (_product != null)
            {
                // Only provider administrators may delete, and only an existing product.
                CanDelete = LocalSettings.User.Role == UserRoles.ProviderAdministrator;
                Default = _product.Default;
                Active = _product.Active;
                Description = _product.Description;
                ShortDesc = _product.ShortDesc;
                Code = _product.Code;
                ImageUrl = _product.ImageUrl;
                // A stored image is previewed only when its URL starts with "http". Any other
                // value, such as a base64 string, leaves no preview, so IsImageSelected stays
                // true.
                ServiceImage = _product.ImageUrl?.StartsWith("http") == true
                    ? ImageSource.FromUri(new Uri(_product.ImageUrl))
                    : null;
                ServiceType = _product.Department;
                ServiceTypeDesc = _product.DepartmentDescription;
                ServiceCategory = _product.Class;
                ServiceCategoryDesc = _product.ClassDescription;
                // Setting Price triggers OnChangePrice while TaxPercent is still unset, so
                // TotalPrice briefly equals Price. Setting TaxPercent then triggers OnChangeTax,
                // which recomputes TotalPrice and TaxAmount. For example, price 10.00 at 20.00
                // percent gives 12.00 total and 2.00 tax.
                Cost = _product.Cost.ToString("0.00");
                Price = _product.Price.ToString("0.00");
                RetailPrice = _product.RetailPrice.ToString("0.00");
                TaxPercent = _product.TaxPercent.ToString("0.00");
                // Assigned again explicitly. OnChangeTotalPrice ignores it because IsTaxIncluded
                // is false at this point, so Price is not recomputed from it.
                TotalPrice = (_product.Price * (_product.TaxPercent + 100) / 100).ToString("0.00");
                ServiceTime = _product.ServiceTime.ToString("0");
                PostServiceTime = _product.PostServiceTime.ToString("0");
            }

            // The staff and group lists are fetched only when the caches are null or empty. A null
            // reply becomes an empty list, so the loops below never see null.
            if (LocalSettings.Staff == null || !LocalSettings.Staff.Any())
            {
                LocalSettings.Staff = (await StorageClient.GetListAsync<UserProfile>("AllUsersForBusiness", new List<string> { App.BusinessEntityConfiguration.Id }))?.ToList() ?? new List<UserProfile>();
            }
            if (LocalSettings.CustomerGroups == null || !LocalSettings.CustomerGroups.Any())
            {
                LocalSettings.CustomerGroups = (await StorageClient.GetListAsync<CustomerGroup>("AllGroupsForBusiness", new List<string> { App.BusinessEntityConfiguration.Id }))?.ToList() ?? new List<CustomerGroup>();
            }

            Groups.Clear();
            foreach (var group in LocalSettings.CustomerGroups)
            {
                // A group starts selected only when the edited product already lists its Id. In
                // create mode every group starts unselected.
                Groups.Add(new CustomerGroupViewModel(group, _product?.CustomerGroups?.Any(c => c == group.Id) ?? false));
            }
            ShowGroups = Groups.Any();

            Staff.Clear();
            // Only users flagged as service staff appear, and only if they are administrators or
            // belong to the current branch.
            foreach (var user in LocalSettings.Staff.Where(c => c.ServiceStaff && (c.Role == UserRoles.ProviderAdministrator || c.BranchId == App.Branch.BranchId)))
            {
                // Per-staff values come from the product's existing entry for this user, then from
                // the product's own values, then 0. In create mode every field is 0.
                var serviceStaff = _product?.Staff?.FirstOrDefault(c => c.Id == user.Id);
                // The second argument is the initial selection. Every listed user is selected for
                // a new product, but only users already on an edited product are selected when
                // editing.
                Staff.Add(new ServiceStaffViewModel(new ServiceStaff()
                {
                    Cost = serviceStaff?.Cost ?? _product?.Cost ?? 0,
                    Id = user.Id,
                    Name = user.UserName,
                    PostServiceTime = serviceStaff?.PostServiceTime ?? _product?.PostServiceTime ?? 0,
                    Price = serviceStaff?.Price ?? _product?.Price ?? 0,
                    RetailPrice = serviceStaff?.RetailPrice ?? _product?.RetailPrice ?? 0,
                    ServiceTime = serviceStaff?.ServiceTime ?? _product?.ServiceTime ?? 0
                }, _product == null || (_product.Staff?.Any(c => c.Id == user.Id) ?? false)));
            }

            // Validity is computed once more after all fields are loaded, because it depends on
            // Code and on the cached product list.
            CheckDetailsFilled();
            base.Initialize(parameters);
        }
        /// <summary>
        /// Toggles the tapped staff member in or out of the set Save sends.
        /// </summary>
        private void SelectStaff(ServiceStaffViewModel serviceStaffViewModel)
        {
            serviceStaffViewModel.Selected = !serviceStaffViewModel.Selected;
        }

        private void SelectGroup(CustomerGroupViewModel customerGroupViewModel)
        {
            customerGroupViewModel.Selected = !customerGroupViewModel.Selected;
        }

        /// <summary>
        /// Opens the photo picker. CanSelectImage is cleared for the duration and restored in
        /// finally, even after an error. A cancelled pick returns null and leaves the current image
        /// unchanged.
        /// </summary>
        private async void SelectImage()
        {
            try
            {
                CanSelectImage = false;
                var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions()
                {
                    ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen,
                    PhotoSize = PhotoSize.Full,
                    RotateImage = true,
                    SaveMetaData = false
                });

                if (file != null)
                {
                    // The base64 text of the picked file is what Save sends as ImageUrl. The file
                    // path is used only for the on-screen preview.
                    ImageUrl = file.GetStream().ConvertToBase64();
                    ServiceImage = ImageSource.FromFile(file.Path);
                }

                CheckDetailsFilled();
            }
            catch (Exception x)
            {
                await UserDialogs.Instance.AlertAsync(x.Message, AppResources.StringError, AppResources.StringOK);
            }
            finally
            {
                CanSelectImage = true;
            }
        }

        /// <summary>
        /// Switches tax entry to tax-included mode, in which TotalPrice is the input and Price is
        /// derived.
        /// </summary>
        private void ShowPopup()
        {
            IsTaxIncluded = true;
        }

        /// <summary>
        /// In tax-included mode, back-calculates the net price from the gross total. For example,
        /// total 12.00 at 20 percent gives 12 / 120 * 100 = 10.00 price and 2.00 tax. Setting Price
        /// re-enters OnChangePrice, which returns at once in this mode, so the two fields do not
        /// keep updating each other.
        /// </summary>
        private void OnChangeTotalPrice()
        {
            if (IsTaxIncluded)
            {
                // A text that fails to parse is treated as 0.
                decimal.TryParse(TaxPercent, out var tax);
                _ = decimal.TryParse(TotalPrice, out var totalPrice);
                var price = totalPrice / (tax + 100) * 100;
                Price = price.ToString("0.00");
                TaxAmount = (totalPrice - price).ToString("0.00");
                CheckDetailsFilled();
            }
        }
        /// <summary>
        /// In tax-excluded mode, Price is the input and TotalPrice is derived, for example 10.00 at
        /// 20 percent gives 12.00. The TotalPrice assignment calls OnChangeTotalPrice, which does
        /// nothing in this mode.
        /// </summary>
        private void OnChangePrice()
        {
            if (!IsTaxIncluded)
            {
                decimal.TryParse(TaxPercent, out var tax);
                _ = decimal.TryParse(Price, out var price);

                var totalPrice = price * (tax + 100) / 100;
                TotalPrice = totalPrice.ToString("0.00");
                TaxAmount = (totalPrice - price).ToString("0.00");
                CheckDetailsFilled();
            }
        }

        /// <summary>
        /// A tax change recomputes whichever price is derived in the current mode and keeps the
        /// entered one. Unparseable fields count as 0.
        /// </summary>
        private void OnChangeTax()
        {
            _ = decimal.TryParse(TotalPrice, out var totalPrice);
            decimal.TryParse(TaxPercent, out var tax);
            _ = decimal.TryParse(Price, out var price);

            if (IsTaxIncluded)
            {
                price = totalPrice / (tax + 100) * 100;
                Price = price.ToString("0.00");
            }
            else
            {
                totalPrice = price * (tax + 100) / 100;
                TotalPrice = totalPrice.ToString("0.00");
            }

            // In either branch, both local values are current here, so the tax amount is their
            // difference.
            TaxAmount = (totalPrice - price).ToString("0.00");
            CheckDetailsFilled();
        }

        /// <summary>
        /// Returns tax entry to tax-excluded mode. Existing values are not recalculated when the
        /// mode changes.
        /// </summary>
        private void CloseTaxCalculation()
        {
            IsTaxIncluded = false;
        }

        /// <summary>
        /// Builds or updates _product from the form and posts it. The method returns early if the
        /// user declines the confirmation, and finally still restores CanNavigate.
        /// </summary>
        private async void Save()
        {
            var newProduct = false;
            try
            {
                CanNavigate = false;

                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges,
                        AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                // A missing _product means this is a create. _product is assigned before the
                // request is sent, so a failed save clears it again and the next attempt is
                // still a create.
                if (_product == null)
                {
                    newProduct = true;
                    _product = new Product()
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id
                    };
                }

                // Fields that fail to parse fall back to defaults: 0 for times, cost and tax, and
                // 1 for price. Code is stored trimmed and upper-cased, matching the comparison in
                // CheckDetailsFilled.
                _product.ServiceTime = int.TryParse(ServiceTime, out var serviceTime) ? serviceTime : 0;
                _product.PostServiceTime = int.TryParse(PostServiceTime, out var postTime) ? postTime : 0;
                _product.Default = Default;
                _product.TrackInventory = false;
                _product.Active = Active;
                _product.Description = Description?.Trim();
                _product.ShortDesc = ShortDesc?.Trim();
                _product.Code = Code?.Trim().ToUpper();
                _product.ImageUrl = ImageUrl;
                // In free-entry mode the typed category or type is saved, and any picker value is
                // ignored.
                _product.Class = EnterNewCategory ? NewMaterialCategory?.Trim() : ServiceCategory?.Trim();
                _product.ClassDescription = ServiceCategoryDesc?.Trim();
                _product.Department = EnterNewType ? NewMaterialType?.Trim() : ServiceType?.Trim();
                _product.DepartmentDescription = ServiceTypeDesc?.Trim();
                _product.Cost = decimal.TryParse(Cost, out var cost) ? cost : 0;
                _product.Price = decimal.TryParse(Price, out var price) ? price : 1;
                // Outside the US the retail price is forced to equal the price. For US businesses
                // the entered retail price is used, or 1 if it does not parse.
                _product.RetailPrice = !IsUSBusiness ? _product.Price : (decimal.TryParse(RetailPrice, out var retailPrice) ? retailPrice : 1);
                _product.TaxPercent = decimal.TryParse(TaxPercent, out var taxPercent) ? taxPercent : 0;
                // Selected staff view models are sent directly as the product's ServiceStaff
                // entries.
                _product.Staff = Staff.Where(c => c.Selected).ToList<ServiceStaff>() ?? new List<ServiceStaff>();
                _product.CustomerGroups = Groups.Where(c => c.Selected).Select(c => c.Id).ToList() ??
                                          new List<string>();
                _product.IsMaterial = true;

                // The escaped braces send the literal text "{0}/Product/SaveProduct" to PostAsync.
                // NewProduct tells the service whether to create or update.
                var request = await
                    ServiceClient.PostAsync<ProductRequest, ProductResponse>(MethodOperations.Service, "Post",
                        $"{{0}}/Product/SaveProduct", new ProductRequest
                        {
                            BusinessId = App.BusinessEntityConfiguration.Id,
                            NewProduct = newProduct,
                            Product = _product
                        }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();
                if (request != null)
                {
                    newProduct = false;
                    // The server returns the full product list, which replaces the local cache
                    // that the pickers and the duplicate-code check read.
                    LocalSettings.Products = request.Products.ToList();
                    await UserDialogs.Instance.AlertAsync(AppMessages.SaveChangesSuccess, AppResources.StringInfo, AppResources.StringOK);
                    await NavigationService.GoBackAsync();
                }
                else if (newProduct)
                {
                    _product = null;
                }
            }
            catch (Exception x)
            {
                UserDialogs.Instance.HideLoading();
                // After an exception, a product created in this attempt is dropped so that a retry
                // is still a create.
                if (newProduct)
                    _product = null;
                // With internet access the error is reported to App Center Crashes and its message
                // is shown. Without access, only the offline message is shown.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(x);
                    await UserDialogs.Instance.AlertAsync(x.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Posts the current product with Delete set and, on a non-null reply, refreshes the
        /// product cache and goes back without a success alert. Failure handling matches Save.
        /// </summary>
        private async void Delete()
        {
            try
            {
                CanNavigate = false;

                if (!await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteProduct,
                        AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    return;
                }

                UserDialogs.Instance.ShowLoading();

                var request = await
                    ServiceClient.PostAsync<ProductRequest, ProductResponse>(MethodOperations.Service, "Post",
                        $"{{0}}/Product/DeleteProduct", new ProductRequest
                        {
                            BusinessId = App.BusinessEntityConfiguration.Id,
                            Delete = true,
                            Product = _product
                        }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();
                if (request != null)
                {
                    LocalSettings.Products = request.Products.ToList();
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception x)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Crashes.TrackError(x);
                    await UserDialogs.Instance.AlertAsync(x.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline, AppResources.StringOK);
                }
            }
            finally
            {
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Sets IsDetailsFilled, which the page can use to enable saving. Description, short
        /// description and code must be non-blank. Price checks are skipped entirely when the
        /// country code is "+1". Otherwise cost and price must parse above 0, and retail price must
        /// also do so for US businesses. The trimmed, upper-cased code must not match any cached
        /// product, ignoring the edited product's own Id. For example, "ab1 " fails if another
        /// product holds "AB1". A null product cache always yields false. The earlier non-blank
        /// check on Code keeps Code.Trim() from running on null.
        /// </summary>
        private void CheckDetailsFilled()
        {
            IsDetailsFilled = !string.IsNullOrWhiteSpace(Description) &&
                              !string.IsNullOrWhiteSpace(ShortDesc) &&
                              !string.IsNullOrWhiteSpace(Code) &&
                              (LocalSettings.CountryCode == "+1" ||
                               double.TryParse(Cost, out var cost) && cost > 0 &&
                               double.TryParse(Price, out var price) && price > 0 &&
                               (!IsUSBusiness ||
                                double.TryParse(RetailPrice, out var retailPrice) && retailPrice > 0)) &&
                              (_product != null && LocalSettings.Products != null &&
                               !LocalSettings.Products.Any(
                                   c => c.Id != _product.Id && c.Code == Code.Trim().ToUpper()) ||
                               _product == null && LocalSettings.Products != null &&
                               !LocalSettings.Products.Any(c => c.Code == Code.Trim().ToUpper()));
        }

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

        /// <summary>
        /// Each setter that passes CheckDetailsFilled re-validates the form after the value is
        /// stored.
        /// </summary>
        public bool Default
        {
            get => _default;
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

        public string CodeTitle
        {
            get => _codeTitle;
            set => SetProperty(ref _codeTitle, value);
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

        /// <summary>
        /// Price routes to OnChangePrice rather than directly to CheckDetailsFilled. OnChangePrice
        /// validates only in tax-excluded mode, so in tax-included mode a Price change is validated
        /// by the callback that derived it.
        /// </summary>
        public string Price
        {
            get => _price;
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

        /// <summary>
        /// TaxPercent routes to OnChangeTax, which recomputes the derived price and then validates.
        /// </summary>
        public string TaxPercent
        {
            get => _taxPercent;
            set => SetProperty(ref _taxPercent, value, OnChangeTax);
        }

        public ImageSource ServiceImage
        {
            get => _serviceImage;
            // IsImageSelected is derived from ServiceImage, so its change is raised alongside it.
            set
            {
                SetProperty(ref _serviceImage, value);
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
        /// True when no preview image is set.
        /// </summary>
        public bool IsImageSelected => ServiceImage == null;

        public string MaterialSetupDescription
        {
            get => _materialSetupDescription;
            set => SetProperty(ref _materialSetupDescription, value);
        }

        /// <summary>
        /// Typed value used in free-entry mode. Its setter does not re-run validation.
        /// </summary>
        public string NewMaterialCategory
        {
            get => _newMaterialCategory;
            set => SetProperty(ref _newMaterialCategory, value);
        }

        public string NewMaterialType
        {
            get => _newMaterialType;
            set => SetProperty(ref _newMaterialType, value);
        }

        /// <summary>
        /// When true, Save reads NewMaterialCategory instead of ServiceCategory.
        /// </summary>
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

        public List<string> MaterialCategories
        {
            get => _materialCategories;
            set => SetProperty(ref _materialCategories, value);
        }

        public List<string> MaterialDepartments
        {
            get => _materialDepartments;
            set => SetProperty(ref _materialDepartments, value);
        }

        /// <summary>
        /// Selects the US pricing rules, under which retail price is entered separately and
        /// validated.
        /// </summary>
        public bool IsUSBusiness
        {
            get => _isUSBusiness;
            set => SetProperty(ref _isUSBusiness, value);
        }

        /// <summary>
        /// Routes to OnChangeTotalPrice, which acts only in tax-included mode.
        /// </summary>
        public string TotalPrice
        {
            get => _totalPrice;
            set => SetProperty(ref _totalPrice, value, OnChangeTotalPrice);
        }

        public string TaxAmount
        {
            get => _taxAmount;
            set => SetProperty(ref _taxAmount, value);
        }

        /// <summary>
        /// Decides which of Price and TotalPrice is the input in the tax calculations. ShowPopup
        /// and CloseTaxCalculation set it.
        /// </summary>
        public bool IsTaxIncluded
        {
            get => _isTaxIncluded;
            set => SetProperty(ref _isTaxIncluded, value);
        }
    }
}
