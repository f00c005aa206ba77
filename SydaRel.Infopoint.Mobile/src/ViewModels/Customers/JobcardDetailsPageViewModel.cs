/*
 * Presents one completed vehicle service visit (a jobcard) for reading. Initialize takes the visit
 * from the navigation parameters and turns it into display strings, payment and total figures,
 * technician and image lists, and three line-item lists split by the Service and Material flags.
 * Each command observes CanNavigate from the base class, and the longer actions set it to false
 * while they run and back to true afterwards, so the other commands stay disabled in between.
 * Changing the customer happens in two steps: ChangeCustomer opens the customer selection page,
 * and when that page returns, OnNavigatedTo posts the change and navigates back with the updated
 * visit.
 */
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Acr.UserDialogs;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using System.Globalization;
using Xamarin.Forms;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base;
using Map = Xamarin.Forms.Maps.Map;

namespace SydaRel.Infopoint.Mobile.ViewModels.Customers
{
    /// <summary>
    /// View model behind the jobcard details page; every bindable property raises change
    /// notification through SetProperty from the base class.
    /// </summary>
    public class JobcardDetailsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Each of these three flags goes true only when its Populate method receives at least one
        /// item, and Initialize resets them first.
        /// </summary>
        private bool _isSpareAdded;
        private bool _isServiceAdded;
        private bool _isConsumableAdded;
        private bool _isFourWheeler;
        private bool _isPointsRedeemed;
        private bool _showMap;
        private bool _isServiveLocationAvailable;
        private bool _isProfitVisible;
        private bool _showEnlargedImage;

        private bool _displayCardDetails;

        /// <summary>
        /// Each category total is the sum of TotalPrice over that category's items only, so
        /// discount and refund rows added to the lists do not change it.
        /// </summary>
        private decimal _sparesTotal;
        private decimal _servicesTotal;
        private decimal _consumablesTotal;
        private decimal _subtotal;
        private decimal _total;

        private string _paymentDescription;
        private string _milage;
        private string _model;
        private string _nextServiceOn;
        private string _invoiceDT;
        private string _serviceStartLocation;
        private string _serviceEndLocation;
        private string _jobcardOpenedDT;
        private string _jobcardClosedDT;
        private string _selectedImage;
        private string _nameOnCard;
        private string _cardLastFour;

        private int _daysRemaining;
        private int _serviceItemsCount;

        /// <summary>
        /// Backing list for Technicians; Initialize adds one entry per technician on the visit,
        /// each already marked selected.
        /// </summary>
        private ObservableCollection<TechnicianViewModel> _selectedtechnicians = new ObservableCollection<TechnicianViewModel>();
        private ObservableCollection<ServiceItemViewModel> _spares = new ObservableCollection<ServiceItemViewModel>();
        private ObservableCollection<ServiceItemViewModel> _services = new ObservableCollection<ServiceItemViewModel>();
        private ObservableCollection<ServiceItemViewModel> _consumables = new ObservableCollection<ServiceItemViewModel>();
        /// <summary>
        /// Image URLs from the visit's service details, shown as thumbnails and passed to
        /// EnlargePicture.
        /// </summary>
        private ObservableCollection<string> _images = new ObservableCollection<string>();

        private Map _location;

        /// <summary>
        /// The visit everything on the page is derived from; EditVisit and UpdateCustomer send this
        /// field as it stands.
        /// </summary>
        private CustomerVisitViewModel _customerVisit;

        public DelegateCommand CommandOpenServiceLocations { get; set; }
        public DelegateCommand CommandCloseMaps { get; set; }
        public DelegateCommand<string> CommandEnlargePicture { get; private set; }
        public DelegateCommand CommandHidePicture { get; private set; }
        public DelegateCommand CommandOpenJobcard { get; private set; }
        public DelegateCommand CommandPictureOpenExternal { get; private set; }
        public DelegateCommand CommandEditVisit { get; private set; }
        public DelegateCommand CommandChangeCustomer { get; private set; }

        public JobcardDetailsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Every command observes CanNavigate, so clearing that flag disables them all at once
            // until the running action sets it back.
            CommandOpenServiceLocations = new DelegateCommand(OpenServiceLocations).ObservesCanExecute(() => CanNavigate);
            CommandCloseMaps = new DelegateCommand(CloseMaps).ObservesCanExecute(() => CanNavigate);
            CommandEnlargePicture = new DelegateCommand<string>(EnlargePicture).ObservesCanExecute(() => CanNavigate);
            CommandHidePicture = new DelegateCommand(HidePicture).ObservesCanExecute(() => CanNavigate);
            CommandPictureOpenExternal = new DelegateCommand(OpenPictureExternal).ObservesCanExecute(() => CanNavigate);
            CommandOpenJobcard = new DelegateCommand(OpenJobcard).ObservesCanExecute(() => CanNavigate);
            CommandEditVisit = new DelegateCommand(EditVisit).ObservesCanExecute(() => CanNavigate);
            CommandChangeCustomer = new DelegateCommand(ChangeCustomer).ObservesCanExecute(() => CanNavigate);
        }

        /// <summary>
        /// Runs before the page appears; the line lists and section flags are cleared first because
        /// the Populate methods only add rows and only ever set flags to true.
        /// </summary>
        public override void Initialize(INavigationParameters parameters)
        {
            Spares.Clear();
            Services.Clear();
            Consumables.Clear();

            IsSpareAdded = IsServiceAdded = IsConsumableAdded = ShowMap = false;

            // With no visit in the parameters, all the derived properties keep their previous
            // values and only the cleared lists and flags change.
            Visit = parameters.GetValue<CustomerVisitViewModel>("Visit");

            if (Visit != null)
            {
                IsProfitVisible = parameters.GetValue<bool>("IsProfitVisible");

                // The location section needs the branch setting and at least one location that has
                // either a captured position or a non-blank address.
                IsServiveLocationAvailable = App.Branch.FetchServiceLocations && Visit.ServiceLocations != null && Visit.ServiceLocations.Any(x => x.LocationCaptured || !string.IsNullOrWhiteSpace(x.Address));

                if (IsServiveLocationAvailable)
                {
                    ServiceStartLocation = Visit.ServiceLocations.FirstOrDefault(x => x.ServiceLocationType == ServiceLocationTypes.ServiceStartLocation)?.Address;
                    ServiceEndLocation = Visit.ServiceLocations.FirstOrDefault(x => x.ServiceLocationType == ServiceLocationTypes.ServiceEndLocation)?.Address;
                }

                // Find and the null-conditional operators leave these strings null when there is
                // no location list or no start or end entry.
                JobcardOpenedDT = Visit.ServiceLocations?.Find(x => x.ServiceLocationType == ServiceLocationTypes.ServiceStartLocation)?.CapturedDT.GetLocalDateString();
                JobcardClosedDT = Visit.ServiceLocations?.Find(x => x.ServiceLocationType == ServiceLocationTypes.ServiceEndLocation)?.CapturedDT.GetLocalDateString();

                // The first positive amount wins in the order UPI, cash, card, net banking; a
                // visit with UPI 50 and cash 100 is shown as UPI, and with no positive amount the
                // type is empty.
                var paymentType = Visit.UpiPayment > 0 ? AppResources.StringUpi :
                                  Visit.CashPayment > 0 ? AppResources.StringCash :
                                  Visit.CardPayment > 0 ? AppResources.StringCard :
                                  Visit.NetBankingPayment > 0 ? AppResources.StringNetBanking : string.Empty;

                PaymentDescription = $"Paid with {paymentType}";
                // Shows the larger of the check-in and check-out readings, e.g. KmDriven 1200 with
                // KmDrivenOut 0 gives 1200, while KmDrivenOut 1250 gives 1250.
                Milage = Visit.VehicleDetails.KmDrivenOut >= Visit.VehicleDetails.KmDriven ? Visit.VehicleDetails.KmDrivenOut.ToString() : Visit.VehicleDetails.KmDriven.ToString();
                Model = Visit.VehicleDetails.Make + " " + Visit.VehicleDetails.Model;
                NextServiceOn = Visit.VehicleServiceDetails.NextServiceOn.ToString("d");
                // TimeSpan.Days truncates, so a service due in 10.5 days shows 10; once the date
                // has passed the value is clamped to 0 rather than going negative.
                DaysRemaining = DateTime.Now > Visit.VehicleServiceDetails.NextServiceOn.ToLocalTime() ? 0 : (Visit.VehicleServiceDetails.NextServiceOn.ToLocalTime() - DateTime.Now).Days;
                InvoiceDT = Visit.CheckOut.ToString();
                // Commercial vehicles get the same four-wheeler layout.
                IsFourWheeler = Visit.VehicleDetails.VehicleType == VehicleTypes.FourWheeler || Visit.VehicleDetails.VehicleType == VehicleTypes.Commercial;

                ServiceItemsCount = Visit.ServiceItems?.Count() ?? 0;

                // Spares have neither flag, services only Service, consumables only Material; an
                // item with both flags matches none of the three filters, and a null item list
                // passes null, which each Populate method ignores.
                List<ServiceItem> tempList = Visit.ServiceItems?.ToList();
                PopulateSpares(tempList?.Where(c => !c.Service && !c.Material).ToList());
                PopulateServices(tempList?.Where(c => c.Service && !c.Material).ToList());
                PopulateConsumables(tempList?.Where(c => !c.Service && c.Material).ToList());

                IsPointsRedeemed = Visit.PointsValue > 0;

                // For example Spend 1000 and Discount 100 give SubTotal 900, and with Tax 162 and
                // Tip 50 the Total is 1112.
                SubTotal = Visit.Spend - Visit.Discount;
                Total = SubTotal + Visit.Tax + Visit.Tip;

                NameOnCard = Visit.NameOnCard;
                CardLastFour = Visit.CardLast4;
                // The name and last four card digits are always copied, but the view shows them
                // only when part of the payment was by card.
                DisplayCardDetails = Visit.CardPayment > 0;

                foreach (var person in Visit.VehicleServiceDetails?.Technicians)
                {
                    Technicians.Add(new TechnicianViewModel()
                    {
                        TechnicianId = person.Id,
                        TechnitianName = person.Name,
                        Status = string.Empty,
                        IsSelected = true,
                    });
                }

                foreach (var url in Visit.VehicleServiceDetails.ImageUrls)
                {
                    Images.Add(url);
                }
            }

            base.Initialize(parameters);
        }

        /// <summary>
        /// Builds the spares list in display order: each item, then its item-level discounts as
        /// negative rows, then a negative refund row if one exists, and finally one combined row
        /// per order-level discount description.
        /// </summary>
        private void PopulateSpares(List<ServiceItem> serviceItems)
        {
            if (serviceItems != null && serviceItems.Any())
            {
                IsSpareAdded = true;

                foreach (var s in serviceItems)
                {
                    // The false flag marks a chargeable line; discount and refund rows pass true
                    // and a zero tax percent.
                    Spares.Add(new ServiceItemViewModel(s.Quantity, s.Description, string.Empty, s.Price, s.TotalPrice, false, s.TaxPercent));

                    foreach (var d in s.Discounts.Where(c => !c.OrderLevel))
                    {
                        Spares.Add(new ServiceItemViewModel(d.Quantity, d.Description, d.DescriptionDetail, d.DiscountValue, d.DiscountTotal * -1, true, 0));
                    }

                    if (s.RefundPrice > 0)
                    {
                        Spares.Add(new ServiceItemViewModel(s.Quantity, s.Description, "*** Refund ***", s.Price, s.RefundPrice * -1, true, 0));
                    }
                }

                // Order-level discounts, taken in item Sequence order and excluding points
                // redemptions, are merged by description; two items each carrying "Festive"
                // discounts of 20 and 30 yield a single row of -50, with quantities summed and the
                // detail and unit value taken from the first one.
                foreach (var group in serviceItems.OrderBy(c => c.Sequence).SelectMany(c => c.Discounts).Where(c => c.OrderLevel && !c.PointsRedemption).GroupBy(d => d.Description))
                {
                    Spares.Add(new ServiceItemViewModel(group.Sum(c => c.Quantity), group.Key, group.First().DescriptionDetail, group.First().DiscountValue, group.Sum(c => c.DiscountTotal) * -1, true, 0));
                }

                SparesTotal = serviceItems.Sum(s => s.TotalPrice);
            }
        }

        /// <summary>
        /// Same row layout as PopulateSpares, applied to items flagged as services.
        /// </summary>
        private void PopulateServices(List<ServiceItem> serviceItems)
        {
            if (serviceItems != null && serviceItems.Any())
            {
                IsServiceAdded = true;

                foreach (var s in serviceItems)
                {
                    Services.Add(new ServiceItemViewModel(s.Quantity, s.Description, string.Empty, s.Price, s.TotalPrice, false, s.TaxPercent));

                    foreach (var d in s.Discounts.Where(c => !c.OrderLevel))
                    {
                        Services.Add(new ServiceItemViewModel(d.Quantity, d.Description, d.DescriptionDetail, d.DiscountValue, d.DiscountTotal * -1, true, 0));
                    }

                    if (s.RefundPrice > 0)
                    {
                        Services.Add(new ServiceItemViewModel(s.Quantity, s.Description, "*** Refund ***", s.Price, s.RefundPrice * -1, true, 0));
                    }
                }

                // Each category merges only the order-level discounts attached to its own items,
                // so a description spread over several categories appears once in each.
                foreach (var group in serviceItems.OrderBy(c => c.Sequence).SelectMany(c => c.Discounts).Where(c => c.OrderLevel && !c.PointsRedemption).GroupBy(d => d.Description))
                {
                    Services.Add(new ServiceItemViewModel(group.Sum(c => c.Quantity), group.Key, group.First().DescriptionDetail, group.First().DiscountValue, group.Sum(c => c.DiscountTotal) * -1, true, 0));
                }

                ServicesTotal = serviceItems.Sum(s => s.TotalPrice);
            }
        }

        /// <summary>
        /// Same row layout as PopulateSpares, applied to items flagged as materials.
        /// </summary>
        private void PopulateConsumables(List<ServiceItem> serviceItems)
        {
            if (serviceItems != null && serviceItems.Any())
            {
                IsConsumableAdded = true;

                foreach (var s in serviceItems)
                {
                    Consumables.Add(new ServiceItemViewModel(s.Quantity, s.Description, string.Empty, s.Price, s.TotalPrice, false, s.TaxPercent));

                    foreach (var d in s.Discounts.Where(c => !c.OrderLevel))
                    {
                        Consumables.Add(new ServiceItemViewModel(d.Quantity, d.Description, d.DescriptionDetail, d.DiscountValue, d.DiscountTotal * -1, true, 0));
                    }

                    if (s.RefundPrice > 0)
                    {
                        Consumables.Add(new ServiceItemViewModel(s.Quantity, s.Description, "*** Refund ***", s.Price, s.RefundPrice * -1, true, 0));
                    }
                }

                foreach (var group in serviceItems.OrderBy(c => c.Sequence).SelectMany(c => c.Discounts).Where(c => c.OrderLevel && !c.PointsRedemption).GroupBy(d => d.Description))
                {
                    Consumables.Add(new ServiceItemViewModel(group.Sum(c => c.Quantity), group.Key, group.First().DescriptionDetail, group.First().DiscountValue, group.Sum(c => c.DiscountTotal) * -1, true, 0));
                }

                ConsumablesTotal = serviceItems.Sum(s => s.TotalPrice);
            }
        }

        /// <summary>
        /// This is where the customer selection page sends its result after ChangeCustomer opened
        /// it; only a return carrying the CustomerSelection flag and a non-null customer triggers
        /// the server update.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            if (parameters.GetValue<bool>("CustomerSelection"))
            {
                var customer = parameters.GetValue<CustomerViewModel>("Pass");

                if (customer != null)
                {
                    await UpdateCustomer(customer);
                }
            }

            base.OnNavigatedTo(parameters);
        }

        #region Picture

        /// <summary>
        /// Clearing SelectedImage here also makes OpenPictureExternal do nothing until another
        /// picture is enlarged.
        /// </summary>
        private void HidePicture()
        {
            SelectedImage = string.Empty;
            ShowEnlargedImage = false;
        }

        /// <summary>
        /// A string that is not an absolute URI makes the Uri constructor throw before any property
        /// is set, so only well-formed URLs reach the enlarged view.
        /// </summary>
        private void EnlargePicture(string obj)
        {
            if (obj is string url)
            {
                Uri test = new Uri(url);

                if (test != null)
                {
                    SelectedImage = url;
                    ShowEnlargedImage = true;
                }
            }
        }

        /// <summary>
        /// Opens the currently enlarged picture in the system browser; a blank selection is
        /// ignored.
        /// </summary>
        private async void OpenPictureExternal()
        {
            if (!string.IsNullOrWhiteSpace(SelectedImage))
            {
                await Browser.OpenAsync(SelectedImage, BrowserLaunchMode.SystemPreferred);
            }
        }

        #endregion

        #region Location

        /// <summary>
        /// Only hides the map; the Map object and its pins stay until the next OpenServiceLocations
        /// replaces them.
        /// </summary>
        private void CloseMaps()
        {
            ShowMap = false;
        }

        /// <summary>
        /// Builds a new map each time with one pin per service location, then fits the view to the
        /// pins' bounding box; desktop devices and visits without locations leave the map closed.
        /// </summary>
        private void OpenServiceLocations()
        {
            CanNavigate = false;

            if (DeviceInfo.Idiom == DeviceIdiom.Desktop || !IsServiveLocationAvailable)
            {
                CanNavigate = true;
                return;
            }

            ShowMap = true;

            Location = new Map()
            {
                IsEnabled = true,
            };

            // A bound still at zero is replaced by the next coordinate, so zero doubles as the
            // not-yet-set marker for all four bounds.
            double minLat = 0, maxLat = 0, minLon = 0, maxLon = 0;

            foreach (var s in Visit.ServiceLocations)
            {
                // Any type other than the start location is labelled as the end location.
                string purpose = s.ServiceLocationType == ServiceLocationTypes.ServiceStartLocation ? ServiceLocationTypes.ServiceStartLocation.ToString() : ServiceLocationTypes.ServiceEndLocation.ToString();

                Location.Pins.Add(new Pin
                {
                    Address = s.Address,
                    Label = Visit.JobcardNumber + " " + purpose,
                    Position = new Position(s.Latitude, s.Longitude),
                    Type = PinType.Place,
                });

                if (minLat == 0 || minLat > s.Latitude)
                {
                    minLat = s.Latitude;
                }

                if (maxLat == 0 || maxLat < s.Latitude)
                {
                    maxLat = s.Latitude;
                }

                if (minLon == 0 || minLon > s.Longitude)
                {
                    minLon = s.Longitude;
                }

                if (maxLon == 0 || maxLon < s.Longitude)
                {
                    maxLon = s.Longitude;
                }
            }

            // The span is the spread plus 30 percent, never below 0.3 degrees; latitudes 10.0 and
            // 10.2 give 0.2 + 0.06 = 0.26, raised to 0.3, and longitudes 20.0 and 20.4 give 0.52.
            double distanceLat = (maxLat - minLat) + ((maxLat - minLat) * 0.3);
            if (distanceLat < 0.3)
            {
                distanceLat = 0.3;
            }

            double distanceLon = (maxLon - minLon) + ((maxLon - minLon) * 0.3);
            if (distanceLon < 0.3)
            {
                distanceLon = 0.3;
            }

            // The centre is the midpoint shifted by a further tenth of the spread, so the example
            // above centres on 10.0 + 0.1 + 0.02 = 10.12 and 20.0 + 0.2 + 0.04 = 20.24.
            Location.MoveToRegion(new MapSpan(new Position(minLat + ((maxLat - minLat) / 2) + ((maxLat - minLat) * 0.1), minLon + ((maxLon - minLon) / 2) + ((maxLon - minLon) * 0.1)), distanceLat, distanceLon));
            CanNavigate = true;
        }

        #endregion

        /// <summary>
        /// Posts the current visit with the newly chosen customer to the ChangeCustomer endpoint
        /// using the device token; on success it confirms with the new user name and returns to the
        /// previous page, passing the updated visit as PaymentCompletedVisit.
        /// </summary>
        private async Task UpdateCustomer(CustomerPass customer)
        {
            CanNavigate = false;

            try
            {
                UserDialogs.Instance.ShowLoading();

                var editResponse = await ServiceClient.PostAsync<EditVisitRequest, EditVisitResponse>(MethodOperations.Edit, string.Empty, "{0}/customer/ChangeCustomer",
                    new EditVisitRequest
                    {
                        Visit = _customerVisit,
                        CustomerPass = customer,
                    }, LocalSettings.DeviceInfo.Token);

                // The loader is hidden before the alert is shown; the catch block hides it as
                // well, because an exception skips this line.
                UserDialogs.Instance.HideLoading();

                // An unsuccessful response closes the loader and otherwise leaves the page as it
                // is, with no message.
                if (editResponse.IsSuccess)
                {
                    await UserDialogs.Instance.AlertAsync(string.Format(AppMessages.MessageCustomerChangeSuccess, editResponse.CustomerPass.UserName), AppResources.StringInfo, AppResources.StringOK);
                    await NavigationService.GoBackAsync(new NavigationParameters
                    {
                        { "PaymentCompletedVisit", editResponse.Visit }
                    });
                }
            }
            catch
            {
                UserDialogs.Instance.HideLoading();
            }
            finally
            {
                // Runs on every path, including after the exception is swallowed, so the commands
                // are always enabled again.
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Only opens the selection page with new-customer creation turned off; the actual change
        /// happens later in OnNavigatedTo.
        /// </summary>
        private async void ChangeCustomer()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();

            await NavigationService.NavigateAsync("SelectCustomerPage", new NavigationParameters { { "AllowNewCustomer", false } });

            UserDialogs.Instance.HideLoading();
            CanNavigate = true;
        }

        /// <summary>
        /// Opens the check-in page in edit mode with this visit; phones and desktops get the single
        /// page, any other idiom gets the tabbed variant.
        /// </summary>
        private async void EditVisit()
        {
            CanNavigate = false;

            if (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
            {
                await NavigationService.NavigateAsync("AutomobileCheckInPage", new NavigationParameters { { "Visit", _customerVisit }, { "IsVisitEdit", true }, });
            }
            else
            {
                await NavigationService.NavigateAsync("AutomobileCheckInPageTab", new NavigationParameters { { "Visit", _customerVisit }, { "IsVisitEdit", true }, });
            }

            CanNavigate = true;
        }

        /// <summary>
        /// Opens the server-rendered jobcard in the browser, with culture, business entity,
        /// customer and visit ids, and a masking flag in the query string; a failure is reported in
        /// an alert together with the exception message.
        /// </summary>
        private async void OpenJobcard()
        {
            try
            {
                // The flag is 0 (unmasked) for admins or for users without masking turned on, and
                // 1 otherwise.
                var maskingValue = App.Admin || !LocalSettings.User.MaskCustomerDetails ? 0 : 1;
                var language = CountryHelper.GetCulture(App.Branch.CountryCode);

                await Browser.OpenAsync($"{Utils.GetServiceUrl()}/home/JobCard?culture={language}&bid={App.BusinessEntityConfiguration.Id}&cid={Visit.CustomerId}&vid={Visit.Id}&estimate=false" +
                    $" &m={maskingValue}", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync("Unable to Open Browser. Please try again. " + ex.Message, AppResources.StringError, AppResources.StringOK);
            }
        }

        /// <summary>
        /// Assigned by Initialize; the edit, change-customer and jobcard actions read the visit
        /// back from here or from its backing field.
        /// </summary>
        public CustomerVisitViewModel Visit
        {
            get { return _customerVisit; }
            set { SetProperty(ref _customerVisit, value); }
        }

        /// <summary>
        /// Despite its name, the backing field holds every technician on the visit, not a user
        /// selection.
        /// </summary>
        public ObservableCollection<TechnicianViewModel> Technicians
        {
            get { return _selectedtechnicians; }
            set { SetProperty(ref _selectedtechnicians, value); }
        }

        public string PaymentDescription
        {
            get { return _paymentDescription; }
            set { SetProperty(ref _paymentDescription, value); }
        }

        public string Milage
        {
            get { return _milage; }
            set { SetProperty(ref _milage, value); }
        }

        public string Model
        {
            get { return _model; }
            set { SetProperty(ref _model, value); }
        }

        public string NextServiceOn
        {
            get { return _nextServiceOn; }
            set { SetProperty(ref _nextServiceOn, value); }
        }

        public string InvoiceDT
        {
            get { return _invoiceDT; }
            set { SetProperty(ref _invoiceDT, value); }
        }

        /// <summary>
        /// Whole days left until the next service, zero once it is due.
        /// </summary>
        public int DaysRemaining
        {
            get { return _daysRemaining; }
            set { SetProperty(ref _daysRemaining, value); }
        }

        /// <summary>
        /// Counts all raw service items, regardless of the discount and refund rows added to the
        /// lists.
        /// </summary>
        public int ServiceItemsCount
        {
            get { return _serviceItemsCount; }
            set { SetProperty(ref _serviceItemsCount, value); }
        }

        /// <summary>
        /// Subtotal plus tax plus tip, as computed in Initialize.
        /// </summary>
        public decimal Total
        {
            get { return _total; }
            set { SetProperty(ref _total, value); }
        }

        /// <summary>
        /// Spend minus the visit-level discount.
        /// </summary>
        public decimal SubTotal
        {
            get { return _subtotal; }
            set { SetProperty(ref _subtotal, value); }
        }

        public decimal SparesTotal
        {
            get { return _sparesTotal; }
            set { SetProperty(ref _sparesTotal, value); }
        }

        public decimal ServicesTotal
        {
            get { return _servicesTotal; }
            set { SetProperty(ref _servicesTotal, value); }
        }

        public decimal ConsumablesTotal
        {
            get { return _consumablesTotal; }
            set { SetProperty(ref _consumablesTotal, value); }
        }

        /// <summary>
        /// True for four-wheeler and commercial vehicle types.
        /// </summary>
        public bool IsFourWheeler
        {
            get { return _isFourWheeler; }
            set { SetProperty(ref _isFourWheeler, value); }
        }

        public bool IsSpareAdded
        {
            get { return _isSpareAdded; }
            set { SetProperty(ref _isSpareAdded, value); }
        }

        public bool IsServiceAdded
        {
            get { return _isServiceAdded; }
            set { SetProperty(ref _isServiceAdded, value); }
        }

        public bool IsConsumableAdded
        {
            get { return _isConsumableAdded; }
            set { SetProperty(ref _isConsumableAdded, value); }
        }

        /// <summary>
        /// True when the visit carries a positive points value; points-redemption discounts are
        /// kept out of the merged discount rows.
        /// </summary>
        public bool IsPointsRedeemed
        {
            get { return _isPointsRedeemed; }
            set { SetProperty(ref _isPointsRedeemed, value); }
        }

        /// <summary>
        /// Spares, Services and Consumables each mix item rows with negative discount and refund
        /// rows that carry the discount flag.
        /// </summary>
        public ObservableCollection<ServiceItemViewModel> Spares
        {
            get { return _spares; }
            set { SetProperty(ref _spares, value); }
        }

        public ObservableCollection<ServiceItemViewModel> Services
        {
            get { return _services; }
            set { SetProperty(ref _services, value); }
        }

        public ObservableCollection<ServiceItemViewModel> Consumables
        {
            get { return _consumables; }
            set { SetProperty(ref _consumables, value); }
        }

        /// <summary>
        /// Replaced by a freshly built map on each OpenServiceLocations call, so pins never
        /// accumulate across openings.
        /// </summary>
        public Map Location
        {
            get { return _location; }
            set { SetProperty(ref _location, value); }
        }

        /// <summary>
        /// Set true only by OpenServiceLocations; Initialize and CloseMaps set it back to false.
        /// </summary>
        public bool ShowMap
        {
            get { return _showMap; }
            set { SetProperty(ref _showMap, value); }
        }

        /// <summary>
        /// The addresses of the first start and end locations, set only when the location section
        /// is available.
        /// </summary>
        public string ServiceStartLocation
        {
            get { return _serviceStartLocation; }
            set { SetProperty(ref _serviceStartLocation, value); }
        }

        public string ServiceEndLocation
        {
            get { return _serviceEndLocation; }
            set { SetProperty(ref _serviceEndLocation, value); }
        }

        /// <summary>
        /// Computed once in Initialize; it gates both the location fields and the map command.
        /// </summary>
        public bool IsServiveLocationAvailable
        {
            get { return _isServiveLocationAvailable; }
            set { SetProperty(ref _isServiveLocationAvailable, value); }
        }


        /// <summary>
        /// Local date strings for when the start and end locations were captured; null when the
        /// visit has no such location.
        /// </summary>
        public string JobcardOpenedDT
        {
            get { return _jobcardOpenedDT; }
            set { SetProperty(ref _jobcardOpenedDT, value); }
        }

        public string JobcardClosedDT
        {
            get { return _jobcardClosedDT; }
            set { SetProperty(ref _jobcardClosedDT, value); }
        }

        /// <summary>
        /// URL of the picture shown enlarged and opened externally; empty after HidePicture.
        /// </summary>
        public string SelectedImage
        {
            get { return _selectedImage; }
            set { SetProperty(ref _selectedImage, value); }
        }

        /// <summary>
        /// Taken directly from the IsProfitVisible navigation parameter, which defaults to false if
        /// absent.
        /// </summary>
        public bool IsProfitVisible
        {
            get { return _isProfitVisible; }
            set { SetProperty(ref _isProfitVisible, value); }
        }

        public ObservableCollection<string> Images
        {
            get { return _images; }
            set { SetProperty(ref _images, value); }
        }

        /// <summary>
        /// Drives the enlarged picture overlay; EnlargePicture sets it and HidePicture clears it.
        /// </summary>
        public bool ShowEnlargedImage
        {
            get { return _showEnlargedImage; }
            set { SetProperty(ref _showEnlargedImage, value); }
        }

        public string NameOnCard
        {
            get { return _nameOnCard; }
            set { SetProperty(ref _nameOnCard, value); }
        }

        public string CardLastFour
        {
            get { return _cardLastFour; }
            set { SetProperty(ref _cardLastFour, value); }
        }

        /// <summary>
        /// True only when some of the payment was by card, which controls whether the name and last
        /// four digits are shown.
        /// </summary>
        public bool DisplayCardDetails
        {
            get { return _displayCardDetails; }
            set { SetProperty(ref _displayCardDetails, value); }
        }
    }
}
