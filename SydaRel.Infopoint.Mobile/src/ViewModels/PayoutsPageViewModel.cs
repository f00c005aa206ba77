/*
 * Backs a payouts list page. It loads payment records from local storage, groups them into one row
 * per local creation day and settled state, and works out a per-type payout breakdown for each
 * row. Without search text, only the last month is loaded; with search text, the start date is the
 * default DateTime and rows are filtered by paid/unpaid status or date text. Selecting rows
 * updates the pay button state and total, and Pay posts a settlement for the selected visits' ids,
 * then runs Search again. All commands are gated on the shared CanNavigate flag.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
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
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{


    /// <summary>
    /// Search, Pay and GetPayments share the _payments field, and each day group reuses the
    /// PayoutAmount property as scratch space before handing a final collection to its row.
    /// </summary>
    public class PayoutsPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Rows shown on the page; Search clears and rebuilds this collection, and Selected and Pay
        /// read the Selected flags on its rows.
        /// </summary>
        private ObservableCollection<PayoutViewModel> _payouts = new ObservableCollection<PayoutViewModel>();
        private ObservableCollection<PayoutAmountViewModel> _payoutAmount = new ObservableCollection<PayoutAmountViewModel>();
        private bool _isRefreshing;
        private bool _multiPay;
        private string _searchText;
        private string _stringPay;
        /// <summary>
        /// Raw records from the last load; Search nulls this before each load, so it stays null if
        /// GetPayments fails and no rows are built.
        /// </summary>
        private List<Payment> _payments;
        public DelegateCommand CommandPay { get; set; }
        public DelegateCommand CommandSearch { get; private set; }
        public DelegateCommand CommandRefresh { get; set; }
        public DelegateCommand<PayoutViewModel> CommandVisits { get; set; }
        public DelegateCommand<PayoutViewModel> CommandSelected { get; set; }
        /// <summary>
        /// Each command's CanExecute follows CanNavigate, so all five disable while a handler has
        /// set it to false.
        /// </summary>
        public PayoutsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandPay = new DelegateCommand(Pay).ObservesCanExecute(() => CanNavigate);
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandVisits = new DelegateCommand<PayoutViewModel>(Visits).ObservesCanExecute(() => CanNavigate);
            CommandSelected = new DelegateCommand<PayoutViewModel>(Selected).ObservesCanExecute(() => CanNavigate);
        }
        /// <summary>
        /// Rebuilds the list every time the page is navigated to, using the current SearchText.
        /// </summary>
        public async override void OnNavigatedTo(INavigationParameters parameters)
        {         
            Search();
            base.OnNavigatedTo(parameters);
        }
        /// <summary>
        /// CanNavigate is set to false and then back to true around the call to Search.
        /// </summary>
        private async void Refresh()
        {
            CanNavigate = false;

            Search();

            CanNavigate = true;
        }
        /// <summary>
        /// CanNavigate stays false until navigation finishes, so a second tap cannot push another
        /// visits page.
        /// </summary>
        private async void Visits(PayoutViewModel payoutViewModel)
        {
            CanNavigate = false;

            // Phones push VisitsPage on the current stack; other idioms navigate the
            // MainNavPage/VisitsPage path, and both pass the row's visit ids under the key
            // "VisitIds".
            if (Xamarin.Essentials.DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                await NavigationService.NavigateAsync(nameof(Views.VisitsPage), new NavigationParameters { { "VisitIds", payoutViewModel.VisitIds } });
            }
            else
            {
                await NavigationService.NavigateAsync($"{nameof(Views.MainNavPage)}/{nameof(Views.VisitsPage)}", new NavigationParameters { { "VisitIds", payoutViewModel.VisitIds } });
            }


            CanNavigate = true;
        }
        /// <summary>
        /// MultiPay turns on when at least one row is selected, and the label sums the selected
        /// rows' Payout values in currency format with two decimals, e.g. rows of 12.50 and 7.25
        /// give the label followed by 19.75 in the current culture's currency.
        /// </summary>
        private void Selected(PayoutViewModel payoutViewModel)
        {
            payoutViewModel.SetSelection();

            MultiPay = Payouts.Any(c => c.Selected);
            StringPay = $"{AppResources.StringPay} {Payouts.Where(c => c.Selected).Sum(c => c.Payout):C2}";
        }

        /// <summary>
        /// Both branches build rows the same way and differ only in the start date and the text
        /// filter; the inline tax calculation also differs.
        /// </summary>
        private async void Search()
        {
            Payouts.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                _payments = null;

                // Loads payments created since one month before now.
                await GetPayments(DateTime.Now.AddMonths(-1).ToLocalTime(), true);

                if (_payments != null)
                {
                    // Settled means FeeSettled is true for cash payments, and Settled with a
                    // non-zero SettledAmount otherwise, so one day can produce two rows: a settled
                    // one and an unsettled one. Newest days come first.
                    foreach (var g in (_payments.GroupBy(c => new { Settled = c.Cash ? c.FeeSettled.HasValue && c.FeeSettled.Value : c.Settled && c.SettledAmount != 0M, PaymentDate = c.CreatedDT.ToLocalTime().Date })).OrderByDescending(o => o.Key.PaymentDate).ToList())
                    {
                        // A fresh collection per day group, so amounts from one day never leak
                        // into another row.
                        PayoutAmount = new ObservableCollection<PayoutAmountViewModel>();
                        foreach (var payment in g)
                        {
                            // Finds the visit this payment paid for among its attached visits;
                            // SingleOrDefault throws if two visits share that id.
                            var customerVisit = payment.PaidByVisits.SingleOrDefault(x => x.Id == payment.PaidByCustomerVisitId);
                            if (payment.Payouts.Any())
                            {
                                // Payouts with no type count as Product, and each type's amount is
                                // the settled total minus the refunded total, e.g. settled 50 and
                                // 30 with a refund of 5 give 75.
                                foreach (var p in payment.Payouts.GroupBy(d => d.PayoutType).Select(x => new { Type = x.Key ?? PayoutType.Product.ToString(), Amount = x.Sum(z => z.SettledAmount) - x.Sum(z => z.RefundAmount) }))
                                    PayoutAmount.Add(new PayoutAmountViewModel { Type = p.Type, Amount = p.Amount });

                                // PayoutAmount spans the whole day, so index 0 is the day's first
                                // entry and collects the fees of every visit that includes fees.
                                if (PayoutAmount != null && PayoutAmount.Count > 0)
                                    PayoutAmount[0].VisitFees += customerVisit != null && customerVisit.IncludeFees ? customerVisit.Fees : 0;
                            }
                            else if (customerVisit != null)
                            {
                                // With no payouts recorded, amounts are estimated per service item
                                // from the visit itself.
                                decimal amount = 0;

                                // Counts the items already processed; only the first item carries
                                // the tip, the fee constant and the visit fees.
                                int f = 0;
                                foreach (var i in customerVisit.ServiceItems)
                                {
                                    var type = PayoutType.Product;
                                    var type_definition = type.ToString();
                                    if (i.Service)
                                    {
                                        type = PayoutType.Service;
                                        type_definition = type.ToString();
                                    }

                                    decimal tip = customerVisit.Tip;
                                    var visitFeeConstant = customerVisit.FeeMethod?.Constant;
                                    var visitFees = customerVisit.Fees;

                                    if (f > 0)
                                    {
                                        tip = 0;
                                        visitFeeConstant = 0;
                                        visitFees = 0;
                                    }

                                    // The discount is rounded to cents and capped at the item
                                    // price, so an item never goes negative from discount alone.
                                    decimal spend = i.TotalPrice;
                                    decimal discount = Math.Min(Math.Round(i.DiscountTotal, 2), spend);
                                    decimal tax = i.TaxAmount;

                                    // Fees apply only when the item total is positive: a fixed fee
                                    // is FeeMethod.Value, and a mixed fee is that percent of the
                                    // total plus the constant. For example, total 104 at 3% plus
                                    // 0.30 gives 3.42; any other or missing fee method gives 0.
                                    decimal? visitFeesSubTotal = (spend - discount + tax + tip) > 0 ? (customerVisit.FeeMethod?.Type == FeeTypes.Fixed ? customerVisit.FeeMethod?.Value : customerVisit.FeeMethod?.Type == FeeTypes.Mixed ? (spend - discount + tax + tip) * (customerVisit.FeeMethod?.Value / 100M) + visitFeeConstant : 0) : 0;
                                    // With spend 100, discount 10, tax 9, tip 5 and fee 3.42, not
                                    // tax-free and fees not included, the result is 100.58.
                                    decimal? amountSubTotal = spend - discount + (customerVisit.TaxFree ? 0 : tax) + tip + (customerVisit.IncludeFees ? visitFees : 0) - visitFeesSubTotal;

                                    // A cash item only records the negative fee, e.g. -3.42. A
                                    // card item records the subtotal minus what the payment
                                    // already settled, e.g. 100.58 - 0 = 100.58.
                                    if (payment.Cash)
                                        amount = visitFeesSubTotal.Value * -1;
                                    else
                                        amount = ((amountSubTotal.Value - payment.SettledAmount) - (payment.Cash ? visitFeesSubTotal : 0)).Value;

                                    PayoutAmount.Add(new PayoutAmountViewModel { Type = type_definition, Amount = amount });
                                    f++;
                                }

                                if (PayoutAmount != null && PayoutAmount.Count > 0)
                                    PayoutAmount[0].VisitFees += customerVisit != null && customerVisit.IncludeFees ? customerVisit.Fees : 0;
                            }
                        }

                        // Days whose payments yield no amount entries get no row.
                        if (PayoutAmount.Any())
                        {
                            // Merges the day's entries into one line per type, summing both Amount
                            // and VisitFees.
                            var PayoutGroups = PayoutAmount.GroupBy(x => x.Type).Select(x => new { Type = x.Key, Amount = x.Sum(z => z.Amount), VisitFees = x.Sum(y => y.VisitFees) });
                            PayoutAmount = new ObservableCollection<PayoutAmountViewModel>();
                            foreach (var payoutGroup in PayoutGroups)
                            {
                                PayoutAmount.Add(new PayoutAmountViewModel { Type = payoutGroup.Type, Amount = payoutGroup.Amount, VisitFees = payoutGroup.VisitFees });
                            }

                            // The row gets these values in order: the day's visit ids; the first
                            // payment's first payout id and status, or empty strings; the date and
                            // settled flag; the payment count; the sums of spend, discount, tax
                            // and fees; the visit fees; cash collected net of refunds; the total
                            // amount; and the type breakdown.
                            Payouts.Add(new PayoutViewModel(g.Select(c => c.PaidByCustomerVisitId).ToList(), g.FirstOrDefault()?.Payouts.FirstOrDefault()?.PayoutId ?? string.Empty, g.FirstOrDefault()?.Payouts.FirstOrDefault()?.PayoutStatus ?? string.Empty, g.Key.PaymentDate, g.Key.Settled, g.Count(), g.Sum(c => c.Spend), g.Sum(c => c.Discount), g.Sum(c => c.Tax), g.Sum(c => c.Fees), PayoutAmount.Sum(x => x.VisitFees), g.Where(c => c.Cash)?.Sum(c => c.CashAmount - c.RefundAmount) ?? 0, PayoutAmount.Sum(c => c.Amount), PayoutAmount));
                        }
                    }
                }
            }
            else
            {
                _payments = null;

                // Passes the default DateTime as the start, instead of a one-month cutoff, when
                // searching.
                await GetPayments(new DateTime().ToLocalTime(), true);

                if (_payments != null)
                {
                    // Keeps a payment when the search text equals "paid" or "unpaid" ignoring
                    // case, or when the uppercased date text contains the uppercased search text,
                    // e.g. a partial month name. Status here means Settled plus either cash or a
                    // non-zero SettledAmount, which is not the same test as the grouping key.
                    foreach (var g in (_payments.Where(b => ((b.Settled && (b.Cash || (b.SettledAmount != 0M)) ? "paid" : "unpaid").Equals(SearchText, StringComparison.InvariantCultureIgnoreCase) || b.CreatedDT.GetLocalDateString("MMM dd, yyyy").ToUpper().Contains(SearchText?.ToUpper())))
                        .GroupBy(c => new { Settled = c.Cash ? c.FeeSettled.HasValue && c.FeeSettled.Value : c.Settled && c.SettledAmount != 0M, PaymentDate = c.CreatedDT.ToLocalTime().Date }))
                        .OrderByDescending(o => o.Key.PaymentDate).ToList())
                    {
                        PayoutAmount = new ObservableCollection<PayoutAmountViewModel>();
                        foreach (var payment in g)
                        {
                            var customerVisit = payment.PaidByVisits.SingleOrDefault(x => x.Id == payment.PaidByCustomerVisitId);
                            if (payment.Payouts.Any())
                            {
                                foreach (var p in payment.Payouts.GroupBy(d => d.PayoutType).Select(x => new { Type = x.Key ?? PayoutType.Product.ToString(), Amount = x.Sum(z => z.SettledAmount) - x.Sum(z => z.RefundAmount) }))
                                    PayoutAmount.Add(new PayoutAmountViewModel { Type = p.Type, Amount = p.Amount });

                                // The visit fees are added to the first entry of the day.
                                if (PayoutAmount != null && PayoutAmount.Count > 0)
                                    PayoutAmount[0].VisitFees += customerVisit != null && customerVisit.IncludeFees ? customerVisit.Fees : 0;
                            }
                            else if (customerVisit != null)
                            {
                                decimal amount = 0;

                                int f = 0;
                                foreach (var i in customerVisit.ServiceItems)
                                {
                                    var type = PayoutType.Product;
                                    var type_definition = type.ToString();
                                    if (i.Service)
                                    {
                                        type = PayoutType.Service;
                                        type_definition = type.ToString();
                                    }

                                    decimal tip = customerVisit.Tip;
                                    var visitFeeConstant = customerVisit.FeeMethod?.Constant;
                                    var visitFees = customerVisit.Fees;

                                    if (f > 0)
                                    {
                                        tip = 0;
                                        visitFeeConstant = 0;
                                        visitFees = 0;
                                    }

                                    decimal spend = i.TotalPrice;
                                    decimal discount = Math.Min(Math.Round(i.DiscountTotal, 2), spend);
                                    // Tax is recomputed from the price less the unclamped
                                    // discount, using the item's TaxPercent when the branch taxes
                                    // at product level and the branch TaxPercent otherwise. For
                                    // example, 100 less 10 at 8% gives 7.20.
                                    decimal tax = Math.Round((i.TotalPrice - i.DiscountTotal) * (App.Branch.CalculateTaxAtProductLevel() ? i.TaxPercent / 100 : App.Branch.TaxPercent / 100), 2);

                                    decimal? visitFeesSubTotal = (spend - discount + tax + tip) > 0 ? (customerVisit.FeeMethod?.Type == FeeTypes.Fixed ? customerVisit.FeeMethod?.Value : customerVisit.FeeMethod?.Type == FeeTypes.Mixed ? (spend - discount + tax + tip) * (customerVisit.FeeMethod?.Value / 100M) + visitFeeConstant : 0) : 0;
                                    decimal? amountSubTotal = spend - discount + (customerVisit.TaxFree ? 0 : tax) + tip + (customerVisit.IncludeFees ? visitFees : 0) - visitFeesSubTotal;

                                    if (payment.Cash)
                                        amount = visitFeesSubTotal.Value * -1;
                                    else
                                        amount = ((amountSubTotal.Value - payment.SettledAmount) - (payment.Cash ? visitFeesSubTotal : 0)).Value;

                                    PayoutAmount.Add(new PayoutAmountViewModel { Type = type_definition, Amount = amount });
                                    f++;
                                }

                                if (PayoutAmount != null && PayoutAmount.Count > 0)
                                    PayoutAmount[0].VisitFees += customerVisit != null && customerVisit.IncludeFees ? customerVisit.Fees : 0;
                            }

                        }
                        if (PayoutAmount.Any())
                        {
                            var PayoutGroups = PayoutAmount.GroupBy(x => x.Type).Select(x => new { Type = x.Key, Amount = x.Sum(z => z.Amount), VisitFees = x.Sum(y => y.VisitFees) });
                            PayoutAmount = new ObservableCollection<PayoutAmountViewModel>();
                            foreach (var payoutGroup in PayoutGroups)
                            {
                                PayoutAmount.Add(new PayoutAmountViewModel { Type = payoutGroup.Type, Amount = payoutGroup.Amount, VisitFees = payoutGroup.VisitFees });
                            }

                            Payouts.Add(new PayoutViewModel(g.Select(c => c.PaidByCustomerVisitId).ToList(), g.FirstOrDefault()?.Payouts.FirstOrDefault()?.PayoutId ?? string.Empty, g.FirstOrDefault()?.Payouts.FirstOrDefault()?.PayoutStatus ?? string.Empty, g.Key.PaymentDate, g.Key.Settled, g.Count(), g.Sum(c => c.Spend), g.Sum(c => c.Discount), g.Sum(c => c.Tax), g.Sum(c => c.Fees), PayoutAmount.Sum(x => x.VisitFees), g.Where(c => c.Cash)?.Sum(c => c.CashAmount - c.RefundAmount) ?? 0, PayoutAmount.Sum(c => c.Amount), PayoutAmount));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both callers pass reload as true; with false, nothing is loaded and _payments keeps its
        /// current value.
        /// </summary>
        private async Task GetPayments(DateTime StartDate, bool reload)
        {
            // MultiPay is reset because Search has already cleared the rows, so no selection
            // survives a reload.
            IsRefreshing = true;
            MultiPay = false;

            try
            {


                if (reload)
                {
                    // Queries the "AllPaymentsWithVisits" aggregate by business id, branch id and
                    // the start date as a UTC string; a null result becomes an empty list, so an
                    // empty load is distinct from a failed one.
                    _payments = (await StorageClient.GetAggregateAsync<Payment>("AllPaymentsWithVisits", new List<string>() { App.BusinessEntityConfiguration.Id, App.Branch.BranchId, StartDate.GetUTCDateTimeString() }, false, false))?.ToList() ?? new List<Payment>();

                }


            }
            catch (Exception ex)
            {
                // When there is internet access, the failure is reported to App Center crash
                // tracking and its message is shown. Otherwise a generic offline alert is shown
                // and _payments stays unchanged.
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                }
            }

            // Runs after either path, so the refresh indicator stops even when the load fails.
            IsRefreshing = false;
        }

        /// <summary>
        /// The finally block re-enables navigation on every exit, including the early returns when
        /// the user declines.
        /// </summary>
        private async void Pay()
        {
            try
            {
                CanNavigate = false;

                string payout = string.Format("{0:C2}", Payouts.Where(c => c.Selected).Sum(c => c.Payout));

                // When payouts are disabled for the branch, an extra force-payout confirmation
                // comes before the normal one; declining either stops the payout.
                if (!App.Branch.PayoutsEnabled && !await UserDialogs.Instance.ConfirmAsync(string.Format(AppMessages.ConfirmForcePayout, payout), AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                    return;

                if (!await UserDialogs.Instance.ConfirmAsync(string.Format(AppMessages.ConfirmPayout, payout), AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                    return;

                UserDialogs.Instance.ShowLoading();

                // Sends the ids of every visit in every selected row, flattened into one list,
                // with the device token.
                var payoutsSettlement = await ServiceClient.PostAsync<PayoutRequest, PayoutResponse>(MethodOperations.Post, "Post", "{0}/Payout/SettlePayoutForVisits",
                    new PayoutRequest
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        BranchId = App.Branch.BranchId,
                        VisitIds = Payouts.Where(c => c.Selected).SelectMany(c => c.VisitIds).ToList()
                    }, LocalSettings.DeviceInfo.Token, "", null, "", false);

                UserDialogs.Instance.HideLoading();

                // A null response leaves the list as it is; otherwise selection is cleared and
                // Search runs again with the current SearchText, loading payments from storage.
                if (payoutsSettlement != null)
                {
                    _payments = payoutsSettlement.Payments.ToList();
                    MultiPay = false;
                    Search();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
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

        #region Bindable Properties



        /// <summary>
        /// Each bindable property stores its value through SetProperty so the page is notified of
        /// the change.
        /// </summary>
        public bool IsRefreshing
        {
            set { SetProperty(ref _isRefreshing, value); }
            get { return _isRefreshing; }
        }
        public bool MultiPay
        {
            set { SetProperty(ref _multiPay, value); }
            get { return _multiPay; }
        }
        public string SearchText
        {
            set { SetProperty(ref _searchText, value); }
            get { return _searchText; }
        }
        public string StringPay
        {
            set { SetProperty(ref _stringPay, value); }
            get { return _stringPay; }
        }

        public ObservableCollection<PayoutViewModel> Payouts
        {
            get { return _payouts; }
            set
            {
                SetProperty(ref _payouts, value);
            }
        }

        /// <summary>
        /// Scratch and result collection for Search; it is replaced once at the start of each day
        /// group and again after the per-type regrouping.
        /// </summary>
        public ObservableCollection<PayoutAmountViewModel> PayoutAmount
        {
            get { return _payoutAmount; }
            set
            {
                SetProperty(ref _payoutAmount, value);
            }
        }

        #endregion
    }
}
