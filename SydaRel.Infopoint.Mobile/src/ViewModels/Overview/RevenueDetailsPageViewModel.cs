/*
 * Builds a breakdown of visit service items by product, category or department for a revenue or
 * profit popup. Initialize reads the profit flag and date range from navigation, fetches the
 * branch's customer visits once into _customerVisits and marks product grouping as selected. Later
 * commands only regroup that cached list and do not call the service again.
 * FilterProfitRevenueStats turns the IsProduct, IsCategory and IsDepartment flags into a grouping,
 * and ShowProfitRevenueStats rebuilds RevenueDetails from it. Each row is a
 * RevenueDetailsViewModel carrying summed quantity, revenue, cost and profit.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SydaRel.Infopoint.Mobile.ViewModels.Overview
{
    public class RevenueDetailsPageViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Date range read from the StartDT and EndDT navigation parameters and sent unchanged with
        /// the visits request.
        /// </summary>
        private DateTime _start;
        private DateTime _end;
        /// <summary>
        /// Only chooses the page title here; every row carries both revenue and profit.
        /// </summary>
        private bool _isProfit;
        private bool _isProduct;
        private bool _isCategory;
        private bool _isDepartment;
        private bool _isRefreshing;
        private string _pageTitle;

        #endregion

        #region Properties

        public DelegateCommand CommandFilterProfitRevenueStats { get; set; }
        public DelegateCommand CommandClose { get; set; }

        public IEnumerable<RevenueDetailsViewModel> RevenueDetails
        {
            get => _revenueDetails;
            set => SetProperty(ref _revenueDetails, value);
        }
        /// <summary>
        /// Holds a deferred LINQ query over _customerVisits, so the sums are computed again each
        /// time the view enumerates it.
        /// </summary>
        private IEnumerable<RevenueDetailsViewModel> _revenueDetails;

        public bool IsProduct
        {
            get => _isProduct;
            set => SetProperty(ref _isProduct, value);
        }

        public bool IsCategory
        {
            get => _isCategory;
            set => SetProperty(ref _isCategory, value);
        }

        public bool IsDepartment
        {
            get => _isDepartment;
            set => SetProperty(ref _isDepartment, value);
        }

        public bool IsProfit
        {
            get => _isProfit;
            set => SetProperty(ref _isProfit, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public string PageTitle
        {
            get => _pageTitle;
            set => SetProperty(ref _pageTitle, value);
        }

        /// <summary>
        /// Starts empty so that grouping requested before the visits load simply returns;
        /// GetCustomerVisits never returns null, so the list stays non-null after loading.
        /// </summary>
        List<CustomerVisit> _customerVisits = new List<CustomerVisit>();
        #endregion

        public RevenueDetailsPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Both commands share CanNavigate, so either one is disabled while the other's work is
            // running.
            CommandFilterProfitRevenueStats = new DelegateCommand(FilterProfitRevenueStats).ObservesCanExecute(() => CanNavigate);
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
        }

        #region Command Methods
         
        private void FilterProfitRevenueStats()
        {
            CanNavigate = false;

            // The flags are checked independently. If more than one is set, each call overwrites
            // RevenueDetails and the last one wins, with department over category over product. If
            // none is set, RevenueDetails is left unchanged.
            if (IsProduct == true)
            {
                ShowProfitRevenueStats(RevenueGroupByTypes.Product);
            }

            if (IsCategory == true)
            {
                ShowProfitRevenueStats(RevenueGroupByTypes.Category);
            }

            if (IsDepartment == true)
            {
                ShowProfitRevenueStats(RevenueGroupByTypes.Department);
            }

            // Restored here even if ShowProfitRevenueStats returned early without touching the
            // flag.
            CanNavigate = true;
        }

        private void ShowProfitRevenueStats(RevenueGroupByTypes groupBy)
        {
            // With no visits loaded, the previous RevenueDetails stays shown and CanNavigate is
            // left for the caller to restore.
            if (_customerVisits.Any() == false)
            {
                return;
            }

            CanNavigate = false;
            // Cleared first so a group type outside the three cases below leaves the list empty
            // rather than stale.
            RevenueDetails = null;

            switch (groupBy)
            {
                case RevenueGroupByTypes.Product:

                    // Groups by ProductId and takes description, class and department from the
                    // first item of each group. Per item, revenue is TotalPrice minus
                    // DiscountTotal minus RefundTotal, and cost is Quantity times Cost. For
                    // example, an item with TotalPrice 100, DiscountTotal 10, RefundTotal 5,
                    // Quantity 2 and Cost 20 adds 85 revenue, 40 cost and 45 profit.
                    RevenueDetails = _customerVisits?.SelectMany(x => x.ServiceItems)
                    .GroupBy(x => x.ProductId).Select(x => new RevenueDetailsViewModel
                    {
                        Description = x.First().Description,
                        Name = x.First().Description,
                        Class = x.First().ProductClass ?? string.Empty,
                        Department = x.First().ProductDepartment ?? string.Empty,
                        Quantity = x.Sum(a => a.Quantity),
                        Revenue = x.Sum(b => b.TotalPrice - b.DiscountTotal - b.RefundTotal),
                        Cost = x.Sum(c => c.Quantity * c.Cost),
                        Profit = x.Sum(d => d.TotalPrice - d.DiscountTotal - d.RefundTotal - (d.Quantity * d.Cost))
                    });

                    break;

                case RevenueGroupByTypes.Category:

                    // GroupBy keeps a null ProductClass as its own key, separate from an empty
                    // string, so items without a class can appear as two rows, both described with
                    // StringNoCategory.
                    var classRevenueStats = _customerVisits?.SelectMany(x => x.ServiceItems)
                    .GroupBy(x => x.ProductClass);

                    RevenueDetails = classRevenueStats.Select(x => new RevenueDetailsViewModel
                    {
                        Description = string.IsNullOrWhiteSpace(x.First().ProductClass) == true
                        ? AppResources.StringNoCategory
                        : x.First().ProductClass,
                        Name = x.First().ProductClass ?? string.Empty,
                        Class = x.First().ProductClass ?? string.Empty,
                        Department = x.First().ProductDepartment ?? string.Empty,
                        Quantity = x.Sum(a => a.Quantity),
                        Revenue = x.Sum(b => b.TotalPrice - b.DiscountTotal - b.RefundTotal),
                        Cost = x.Sum(c => c.Quantity * c.Cost),
                        Profit = x.Sum(d => d.TotalPrice - d.DiscountTotal - d.RefundTotal - (d.Quantity * d.Cost))
                    });
                    break;

                case RevenueGroupByTypes.Department:

                    // Same pattern keyed on ProductDepartment. Blank departments are described
                    // with StringNoDepartment, and Class comes from whichever item is first in the
                    // group.
                    RevenueDetails = _customerVisits?.SelectMany(x => x.ServiceItems)
                   .GroupBy(x => x.ProductDepartment).Select(x => new RevenueDetailsViewModel
                   {
                       Description = string.IsNullOrWhiteSpace(x.First().ProductDepartment) == true
                        ? AppResources.StringNoDepartment
                        : x.First().ProductDepartment,
                       Name = x.First().ProductDepartment ?? string.Empty,
                       Class = x.First().ProductClass ?? string.Empty,
                       Department = x.First().ProductDepartment ?? string.Empty,
                       Quantity = x.Sum(a => a.Quantity),
                       Revenue = x.Sum(b => b.TotalPrice - b.DiscountTotal - b.RefundTotal),
                       Cost = x.Sum(c => c.Quantity * c.Cost),
                       Profit = x.Sum(d => d.TotalPrice - d.DiscountTotal - d.RefundTotal - (d.Quantity * d.Cost))
                   });

                    break;
            }

            CanNavigate = true;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Because this is async void, the navigation framework does not wait for it:
        /// base.Initialize runs only after the visits request finishes or fails. The keys IsProfit,
        /// StartDT and EndDT must match what the opening page passes.
        /// </summary>
        public override async void Initialize(INavigationParameters parameters)
        {
            IsProfit = parameters.GetValue<bool>("IsProfit");
            PageTitle = IsProfit == true ? AppResources.StringProfit : AppResources.StringRevenue;
            _start = parameters.GetValue<DateTime>("StartDT");
            _end = parameters.GetValue<DateTime>("EndDT");

            // Fetched once each time the page opens; regrouping reuses this list.
            _customerVisits = await GetCustomerVisits();

            // Marks product grouping as the initial selection; setting the flag does not by itself
            // fill RevenueDetails here.
            IsProduct = true;

            base.Initialize(parameters);
        }

        /// <summary>
        /// Returns the visits for App.Branch between _start and _end. It returns an empty list when
        /// the response is null, has no visits or the call throws, so callers never receive null.
        /// </summary>
        private async Task<List<CustomerVisit>> GetCustomerVisits()
        {
            IsRefreshing = true;

            try
            {
                var request = new VisitsDataRequest
                {
                    BranchId = App.Branch.BranchId,
                    StartDT = _start,
                    EndDT = _end,
                };

                var data = await ServiceClient.PostAsync<
                    VisitsDataRequest,
                    VisitsDataResponse>
                (MethodOperations.Post, "post", "{0}/Business/GetCustomerVisitsData", request,
                    LocalSettings.DeviceInfo.Token);

                // Reset on success; the catch resets it on failure, so the refresh indicator stops
                // in both cases.
                IsRefreshing = false;

                if (data != null && data.Visits.Any() == true)
                {
                    return data.Visits;
                }
            }
            catch (Exception ex)
            {
                IsRefreshing = false;

                // With internet access, the error is reported to App Center and its message shown;
                // offline, a localized offline alert is shown instead.
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess,
                        AppResources.StringOffline, AppResources.StringOK);
                }
            }

            return new List<CustomerVisit>();
        }

        /// <summary>
        /// Clears the popup stack, closing this page; clearing CanNavigate blocks a second close
        /// while it is awaited.
        /// </summary>
        private async void Close()
        {
            CanNavigate = false;

            await NavigationService.ClearPopupStackAsync();

            CanNavigate = true;
        }
        #endregion
    }

    /// <summary>
    /// One grouped row of the breakdown. Description and the numeric totals raise change
    /// notifications, while Name, Department and Class are plain properties set when the row is
    /// built.
    /// </summary>
    public class RevenueDetailsViewModel : BindableBase
    {
        private string _description;
        private decimal _revenue;
        private decimal _profit;
        private decimal _quantity;
        private decimal _cost;

        public string Name { get; set; }
        public string Department { get; set; }
        public string Class { get; set; }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public decimal Revenue
        {
            get => _revenue;
            set => SetProperty(ref _revenue, value);
        }

        public decimal Profit
        {
            get => _profit;
            set => SetProperty(ref _profit, value);
        }

        public decimal Cost
        {
            get => _cost;
            set => SetProperty(ref _cost, value);
        }

        public decimal Quantity
        {
            get => _quantity;
            set => SetProperty(ref _quantity, value);
        }
    }
}
