/*
 * Shows one customer visit as a receipt: line items, discounts, refunds, points redeemed, totals
 * and payment descriptions, all taken from a CustomerVisitViewModel passed in as a navigation
 * parameter. Initialize and OnNavigatedTo both clear ServiceItems and then call PopulateDetails,
 * which rebuilds the rows and totals from Visit. Changing the customer takes two steps:
 * ChangeCustomer opens SelectCustomerPage, and when that page returns with "CustomerSelection",
 * OnNavigatedTo posts the change through UpdateCustomer. CanNavigate is turned off during each
 * async step, which disables both commands while it runs.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class VisitDetailsPageViewModel : ViewModelBase
    {
        private decimal _subtotal;
        private decimal _total;
        private decimal _tax;
        private string _cardDesc;
        private string _cashDesc;
        private string _refundDesc;
        private string _nameOnCard;
        private CustomerVisitViewModel _customerVisit;
        private bool _isProfitVisible;
        private bool _isUsBusiness;

        public DelegateCommand CommandEditVisit { get; private set; }

        public DelegateCommand CommandChangeCustomer { get; private set; }

        private ObservableCollection<ServiceItemViewModel> _serviceItems = new ObservableCollection<ServiceItemViewModel>();

        public VisitDetailsPageViewModel(INavigationService navigationService,
                        IStorageClient storageClient,
                        IServiceClient serviceClient) : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute ties each command's enabled state to CanNavigate, so setting
            // CanNavigate to false in a handler also blocks a second tap.
            CommandEditVisit = new DelegateCommand(EditVisit).ObservesCanExecute(() => CanNavigate);
            CommandChangeCustomer = new DelegateCommand(ChangeCustomer).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // PopulateDetails only appends, so the collection must be emptied first or rows would
            // be listed twice.
            ServiceItems.Clear();

            IsUsBusiness = App.Branch.IsBusinessCountryUSA();
            // Visit must be set before PopulateDetails runs, because every row and total is read
            // from it.
            Visit = parameters.GetValue<CustomerVisitViewModel>("Visit");
            IsProfitVisible = parameters.GetValue<bool>("IsProfitVisible");

            PopulateDetails();

            base.Initialize(parameters);
        }
        /// <summary>
        /// Handles two kinds of return: a customer chosen on SelectCustomerPage, and an updated
        /// visit passed back under "PaymentCompletedVisit".
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {
            //---------------------- Customer Selection ----------------------//

            if (parameters.GetValue<bool>("CustomerSelection"))
            {
                var selectedCustomer = parameters.GetValue<CustomerViewModel>("Pass");

                if (selectedCustomer != null)
                {
                    await UpdateCustomer(selectedCustomer);
                }
            }

            // When the parameter is present, the visit is wrapped in a new view model and the
            // whole receipt is rebuilt from it.
            var visit = parameters.GetValue<CustomerVisit>("PaymentCompletedVisit");

            if (visit != null)
            {
                ServiceItems.Clear();
                Visit = new CustomerVisitViewModel(visit);

                PopulateDetails();
            }

            base.OnNavigatedTo(parameters);
        }

        /// <summary>
        /// Sends the current visit and the chosen customer to the ChangeCustomer endpoint. If the
        /// call succeeds, it shows a confirmation and goes back, passing the updated visit as
        /// "PaymentCompletedVisit". If the response is not a success, nothing is shown. If the call
        /// throws, the loading overlay is hidden and the exception goes no further.
        /// </summary>
        async Task UpdateCustomer(CustomerPass customer)
        {
            CanNavigate = false;

            try
            {
                UserDialogs.Instance.ShowLoading();

                var editResponse = await ServiceClient.PostAsync<EditVisitRequest, EditVisitResponse>(MethodOperations.Post,
                      string.Empty, "{0}/customer/ChangeCustomer",
                      new EditVisitRequest()
                      {
                          Visit = _customerVisit,
                          CustomerPass = customer
                      }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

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
                // Runs on every path, so the commands are always enabled again.
                CanNavigate = true;
            }
          
        }

        async void ChangeCustomer()
        {
            CanNavigate = false;

            try
            {
                UserDialogs.Instance.ShowLoading();
                // AllowNewCustomer is false, so the picker only offers existing customers. The
                // chosen customer comes back through OnNavigatedTo.
                await NavigationService.NavigateAsync(nameof(SelectCustomerPage), new NavigationParameters() { { "AllowNewCustomer", false } });
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        async void EditVisit()
        {
            CanNavigate = false;

            try
            {
                // Phones and desktops push CheckOutPage onto the current stack. Other idioms
                // navigate by the "MainNavPage/" path. Either way, CheckOutPage opens in edit mode
                // for this visit.
                if (DeviceInfo.Idiom == DeviceIdiom.Phone || DeviceInfo.Idiom == DeviceIdiom.Desktop)
                {
                    await NavigationService.NavigateAsync(nameof(CheckOutPage), new NavigationParameters() { { "Visit", _customerVisit },
                                                                                                              { "IsVisitEdit", true } });
                }
                else
                {
                    await NavigationService.NavigateAsync("MainNavPage/" + nameof(CheckOutPage), new NavigationParameters() { { "Visit", _customerVisit },
                                                                                                                               { "IsVisitEdit", true } });
                }
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
                CanNavigate = true;
            }
        }

        /// <summary>
        /// Builds the rows in sequence order. Each item's row comes first, then its item-level
        /// discounts, then a refund row if one exists. Discount and refund rows carry negated
        /// totals, so they show as deductions.
        /// </summary>
        private void PopulateDetails()
        {
            foreach (var item in Visit.ServiceItems.OrderBy(c => c.Sequence))
            {
                ServiceItems.Add(new ServiceItemViewModel(item.Quantity, item.Description, string.Empty, item.Price, item.TotalPrice, false, item.TaxPercent));

                foreach (var item2 in item.Discounts.Where(c => !c.OrderLevel))
                {
                    ServiceItems.Add(new ServiceItemViewModel(item2.Quantity, item2.Description, item2.DescriptionDetail, item2.DiscountValue, item2.DiscountTotal * -1, true, 0));
                }

                if (item.RefundPrice > 0)
                {
                    ServiceItems.Add(new ServiceItemViewModel(item.Quantity, item.Description, "*** Refund ***", item.Price, item.RefundPrice * -1, true, 0));
                }
            }

            // List order level discounts
            foreach (var item in Visit.ServiceItems.OrderBy(c => c.Sequence).SelectMany(c => c.Discounts).Where(c => c.OrderLevel && !c.PointsRedemption).GroupBy(d => d.Description))
            {
                ServiceItems.Add(new ServiceItemViewModel(item.Sum(c => c.Quantity), item.Key, item.First().DescriptionDetail, item.First().DiscountValue, item.Sum(c => c.DiscountTotal) * -1, true, 0));
            }

            // Points get a single row, using PointsRedeemed as both the quantity and the unit
            // value.
            if (Visit.PointsValue > 0)
            {
                ServiceItems.Add(new ServiceItemViewModel(Visit.PointsRedeemed, AppResources.StringPointsRedeemed, string.Empty, Visit.PointsRedeemed, Visit.PointsValue * -1, true, 0));
            }

            // Tax-free visits show zero tax even when Visit.Tax holds a value.
            Tax = Visit.TaxFree ? 0 : Visit.Tax;
            SubTotal = Visit.Spend - Visit.Discount;
            // Example: Spend 100, Discount 10, Tax 8, Tip 5 and Fees 2 with IncludeFees true give
            // SubTotal 90 and Total 105. With IncludeFees false, the total is 103.
            Total = SubTotal + Tax + Visit.Tip + (Visit.IncludeFees ? Visit.Fees : 0);
            // This label needs a positive CashPayment. It reads "Upi" when UpiPayment is also
            // positive, otherwise the cash label; with no cash it is empty.
            CashDesc = Visit.CashPayment > 0 ? Visit.UpiPayment > 0 ? "Upi" : AppResources.StringCash : string.Empty;
            // A Klarna network, matched case-insensitively, takes priority over the
            // last-four-digits text. A null CardNetwork falls through to the CardPayment check.
            CardDesc = Visit.CardNetwork?.ToLower() == "klarna" ? "Klarna payment" : Visit.CardPayment > 0 ? $"{AppResources.StringStringLast4DigitWithColon} {Visit.CardLast4}" : string.Empty;
            // The refund reason is shown in single quotes after the label, only when RefundAmount
            // is positive.
            RefundDesc = Visit.RefundAmount > 0 ? AppResources.StringRefundissued + " '" + Visit.RefundReason + "'" : string.Empty;
            NameOnCard = Visit.NameOnCard;
        }

        public decimal Tax
        {
            get { return _tax; }
            set { SetProperty(ref _tax, value); }
        }
        public decimal Total
        {
            get { return _total; }
            set { SetProperty(ref _total, value); }
        }
        public decimal SubTotal
        {
            get { return _subtotal; }
            set { SetProperty(ref _subtotal, value); }
        }
        public string CardDesc
        {
            get { return _cardDesc; }
            set { SetProperty(ref _cardDesc, value); }
        }
        public string CashDesc
        {
            get { return _cashDesc; }
            set { SetProperty(ref _cashDesc, value); }
        }
        public string RefundDesc
        {
            get { return _refundDesc; }
            set { SetProperty(ref _refundDesc, value); }
        }
        public CustomerVisitViewModel Visit
        {
            get { return _customerVisit; }
            set { SetProperty(ref _customerVisit, value); }
        }
        /// <summary>
        /// The setter replaces the collection and raises a change notification, but the methods
        /// here only clear and refill the existing instance.
        /// </summary>
        public ObservableCollection<ServiceItemViewModel> ServiceItems
        {
            get { return _serviceItems; }
            set { SetProperty(ref _serviceItems, value); }
        }

        public bool IsProfitVisible
        {
            get { return _isProfitVisible; }
            set { SetProperty(ref _isProfitVisible, value); }
        }
        public string NameOnCard
        {
            get { return _nameOnCard; }
            set { SetProperty(ref _nameOnCard, value); }
        }

        /// <summary>
        /// Set from the branch's business country when the page is initialized.
        /// </summary>
        public bool IsUsBusiness
        {
            get { return _isUsBusiness; }
            set { SetProperty(ref _isUsBusiness, value); }
        }
    }
}
