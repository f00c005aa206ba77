/*
 * Loads a business's expenses for a chosen date range and shows them with a total of active
 * entries. Initialize sets both dates to now, and every OnNavigatedTo, submit or refresh goes
 * through GetExpenseListByDateFilter. That method checks the range, queries the service, narrows
 * the result by the signed-in user's role, sorts it and refills Expenselist in place. Add and edit
 * both navigate to ExpenseManagementSetupPage, and edit passes the chosen Expense under the
 * "Expense" key. All four commands share the CanNavigate flag, which is cleared during navigation
 * so they cannot be triggered again meanwhile.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class ExpenseManagementPageViewModel : ViewModelBase
    {
        #region Variables And Declarations
        bool _isRefreshing;
        ObservableCollection<Expense> _expense = new ObservableCollection<Expense>();
        DateTime _fromDate;
        DateTime _toDate;
        /// <summary>
        /// Computed from the displayed list after role filtering, not taken from the service
        /// response.
        /// </summary>
        int _totalExpenseAmount;

        public bool IsRefreshing { get => _isRefreshing; set => SetProperty(ref _isRefreshing, value); }
        public ObservableCollection<Expense> Expenselist { get => _expense; set => SetProperty(ref _expense, value); }
        public DateTime FromDate { get => _fromDate; set => SetProperty(ref _fromDate, value); }
        public DateTime ToDate { get => _toDate; set => SetProperty(ref _toDate, value); }
        public int TotalExpenseAmount { get => _totalExpenseAmount; set => SetProperty(ref _totalExpenseAmount, value); }

        public DelegateCommand CommandAddExpense { get; set; }
        public DelegateCommand CommandRefresh { get; set; }
        public DelegateCommand<Expense> CommandEditExpense { get; set; }
        public DelegateCommand CommandSubmit { get; set; }

        #endregion
        #region Constructor
        public ExpenseManagementPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute re-evaluates each command whenever CanNavigate changes, so
            // buttons bound to these commands disable while it is false.
            CommandAddExpense = new DelegateCommand(AddExpense).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandEditExpense = new DelegateCommand<Expense>(EditExpense).ObservesCanExecute(() => CanNavigate);
            CommandSubmit = new DelegateCommand(FilterSubmit).ObservesCanExecute(() => CanNavigate);
        }

        #endregion Constructor
        public override void Initialize(INavigationParameters parameters)
        {
            // FromDate is assigned before ToDate, so the initial range passes the FromDate >
            // ToDate check in GetExpenseListByDateFilter.
            FromDate = DateTime.Now;
            ToDate = DateTime.Now;
            base.Initialize(parameters);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Runs on every arrival, so coming back from the setup page after adding or editing
            // reloads the list.
            GetExpenseListByDateFilter();
            base.OnNavigatedTo(parameters);
        }
        async void AddExpense()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync("ExpenseManagementSetupPage");
            CanNavigate = true;
        }
        void FilterSubmit()
        {
            GetExpenseListByDateFilter();
        }
        async void EditExpense(Expense expense)
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync("ExpenseManagementSetupPage",
               new NavigationParameters
               {
                   {"Expense",expense }
               });
            CanNavigate = true;
        }
        void Refresh()
        {
            // GetExpenseListByDateFilter is async void, so CanNavigate is restored as soon as it
            // reaches its first await, before the data arrives.
            CanNavigate = false;
            GetExpenseListByDateFilter();
            CanNavigate = true;
        }
        async void GetExpenseListByDateFilter()
        {
            // Compares full DateTime values including time of day, not just the dates; the query
            // below then uses only the date parts.
            if ((FromDate > ToDate))
            {
                await UserDialogs.Instance.AlertAsync(Mobile.Resx.AppMessages.FromDateShouldBeLessThanToDate, Mobile.Resx.AppResources.StringError, Mobile.Resx.AppResources.StringOK);
                return;
            }
            UserDialogs.Instance.ShowLoading();
            // The start bound is midnight of FromDate and the end bound is the last second of
            // ToDate's day. For example, a ToDate of 5 March becomes 5 March 23:59:59 before
            // formatting, so the whole day is included.
            ServiceResponse<ExpenseSearchResponse> result = await ServiceClient.GetAsync<ServiceResponse<ExpenseSearchResponse>>("{0}/Expense/GetExpenseListByDateFilter?businessId=" + App.BusinessEntityConfiguration.BusinessId + "&branchId=" + App.Branch.BranchId + "&expenseStartDate=" + FromDate.Date.GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fffZ") + "&expenseEndDate=" + ToDate.Date.AddDays(1).AddSeconds(-1).GetUTCDateTimeString("yyyy-MM-ddTHH:mm:ss.fffZ"), LocalSettings.DeviceInfo.Token);
            // On error the alert is awaited before HideLoading, so the loading indicator stays
            // until the alert is dismissed, and the current list is left unchanged.
            if (result.Error)
            {
                await UserDialogs.Instance.AlertAsync(Mobile.Resx.AppMessages.NoDataFound, Mobile.Resx.AppResources.StringError, Mobile.Resx.AppResources.StringOK);
                UserDialogs.Instance.HideLoading();
                return;
            }
            // Cleared and refilled rather than replaced, so views bound to Expenselist keep the
            // same collection instance.
            Expenselist.Clear();
            List<Expense> list = result.Data.ExpenseList;
            // Franchisees see only the current branch's expenses and principals only the ones they
            // created. Super admins, and any role not listed here, keep the full service result.
            switch ((Int32)LocalSettings.User.Role)
            {
                case (Int32)UserRoles.Franchisee:
                    list = list.Where(x => x.BranchId == App.Branch.BranchId).ToList();
                    break;
                case (Int32)UserRoles.Principle:
                    list = list.Where(x => x.CreatedByUserId == LocalSettings.User.Id).ToList();
                    break;
                case (Int32)UserRoles.SuperAdmin:
                    break;
             
            }
            // Sorted by Status first, then newest ExpenseDateUtc first within each status.
            foreach (Expense item in list.OrderBy(x=>x.Status).ThenByDescending(x=>x.ExpenseDateUtc))
            {
                Expenselist.Add(item);
            }
            // Only pending (not void) entries that passed the role filter are summed. Example:
            // pending amounts of 100 and 250 plus a void 400 give 350.
            TotalExpenseAmount = Expenselist.Where(x => x.Status == ExpenseStatus.Active).Sum(x => x.Amount);
            // Reached only on success; a failed date check returns before ShowLoading is called.
            UserDialogs.Instance.HideLoading();
        }
    }
}
