/*
 * Lets the user choose among the businesses cached in LocalSettings.BusinessEntities, loads the
 * chosen branch's stats and opens the overview screen for the device type. Search rebuilds
 * BusinessEntities on navigation and when CommandSearch runs; setting SearchText alone does not
 * refilter. Selection sets App.BusinessEntityConfiguration and App.Branch, posts a stats request,
 * refreshes the LocalSettings caches, clears the popup stack and navigates to a new root page.
 * Closing also returns to the login page unless the page was opened with OverviewPage set to true.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Common;
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class SelectBusinessPageViewModel : ViewModelBase
    {
        ObservableCollection<SelectBusinessViewModel> _businessEntities = new ObservableCollection<SelectBusinessViewModel>();
        /// <summary>
        /// Set from the OverviewPage navigation parameter; decides whether Close also goes to the
        /// login page.
        /// </summary>
        private bool _overviewPage;
        private string _searchText;
        public DelegateCommand CommandClose { get; private set; }
        public DelegateCommand CommandSearch { get; private set; }
        /// <summary>
        /// Takes a SelectBranchViewModel, whose BusinessId picks the business to load.
        /// </summary>
        public DelegateCommand<SelectBranchViewModel> CommandSelect { get; private set; }
        #region commands
        private async void Close()
        {
            CanNavigate = false;
            await NavigationService.ClearPopupStackAsync();

            // When not opened from the overview, closing goes to the login route; the leading
            // slash makes it absolute, so it replaces the navigation stack.
            if (!_overviewPage)
            {
                await this.NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
            }

            CanNavigate = true;
        }
        private async void SelectBusiness(SelectBranchViewModel branch)
        {
            try
            {
                CanNavigate = false;

                // The lookup matches each business's Id against the branch's BusinessId, while the
                // request below sends the business's separate BusinessId field.
                App.BusinessEntityConfiguration = LocalSettings.BusinessEntities.Find(c => c.Id == branch.BusinessId);
                // Both globals are set before the request, so they keep the new choice even when
                // the call fails.
                App.Branch = branch;

                UserDialogs.Instance.ShowLoading();

                // Stats cover Utils.GetStartDate converted to UTC up to the current UTC time.
                BranchStatsRequest request = new BranchStatsRequest
                {
                    BranchId = App.Branch.BranchId,
                    BusinessId = App.BusinessEntityConfiguration.BusinessId,
                    End = DateTime.UtcNow,
                    MessagingId = App.Branch.MessagingId,
                    ReservationMaxDays = App.Branch.ReservationMaxDays,
                    Start = Utils.GetStartDate().ToUniversalTime()
                };

                // A null reply leaves the caches unchanged, with no navigation and the popup still
                // open.
                var response = await ServiceClient.PostAsync<BranchStatsRequest, BranchStatsResponse>(MethodOperations.Post, "Post", "{0}/Account/GetStats", request, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    // No token from the reply is stored here; resetting these flags marks the
                    // campaign and customer page view models uninitialized for the new selection.
                    CampaignsPageViewModel.Initialized = false;
                    CustomersPageViewModel.Initialized = false;

                    LocalSettings.Stats = response.Stats ?? new BranchStats();
                    LocalSettings.Campaigns = response.Campaigns.ToList();
                    LocalSettings.Reservations = response.Reservations.ToList();
                    // Check-ins are rebuilt keyed by Id, and TryAdd keeps the first record of any
                    // duplicate Id.
                    LocalSettings.CheckIns.Clear();
                    if (response.CheckIns?.Any() == true)
                    {
                        foreach (var ci in response.CheckIns)
                        {
                            LocalSettings.CheckIns.TryAdd(ci.Id, ci);
                        }
                    }

                    // Products keep their previous list when the reply has none.
                    if (response.Products != null)
                    {
                        LocalSettings.Products = response.Products.ToList();
                    }

                    // AMC plans fall back to an empty list, while MakeAndModels is copied as
                    // given, null included.
                    LocalSettings.AMCPlans = response.AMCPlans?.ToList() ?? new System.Collections.Generic.List<AMCPlan>();
                    LocalSettings.MakeAndModels = response.MakeAndModels;

                    // The popup is dismissed before navigating away.
                    await NavigationService.ClearPopupStackAsync();

                    // Phone opens MainPage on the OverviewPage tab, tablet opens MainPageTablet on
                    // OverviewPageTablet, and desktop opens OverviewPageTablet under LoginNavPage;
                    // any other idiom gets no navigation once the popup closes. Each route starts
                    // with "/", so it replaces the stack.
                    if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                    {
                        await NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                    }
                    else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    {
                        await NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                    }
                    else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                    {
                        await NavigationService.NavigateAsync("/LoginNavPage/OverviewPageTablet");
                    }
                }
            }
            catch (Exception ex)
            {
                // Hidden again because the failure may come before the earlier hide call.
                UserDialogs.Instance.HideLoading();

                // The error is reported and its message shown only when online; otherwise the
                // offline alert is shown.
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
                // Restores CanNavigate for all three commands on every path.
                CanNavigate = true;
            }
        }
        #endregion
        public SelectBusinessPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandSelect = new DelegateCommand<SelectBranchViewModel>(SelectBusiness).ObservesCanExecute(() => CanNavigate);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Read on each navigation so that Close knows whether to return to login.
            _overviewPage = parameters.GetValue<bool>("OverviewPage");
            Search();

            base.OnNavigatedTo(parameters);
        }
        #region properties
        public string SearchText
        {
            get => _searchText;
            // No change callback here: the list updates only through CommandSearch or navigation.
            set => SetProperty(ref _searchText, value);
        }
        public ObservableCollection<SelectBusinessViewModel> BusinessEntities
        {
            get => _businessEntities;
            set => SetProperty(ref _businessEntities, value);
        }
        #endregion
        #region private methods
        private void Search()
        {
            // Blank or whitespace text lists all businesses by CompanyName; otherwise an
            // upper-cased substring match is used, so "ab" matches a CompanyName of "Cab".
            BusinessEntities.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var business in LocalSettings.BusinessEntities.OrderBy(c => c.CompanyName))
                {
                    BusinessEntities.Add(new SelectBusinessViewModel(business));
                }
            }
            else
            {
                foreach (var business in LocalSettings.BusinessEntities.Where(c => c.CompanyName.ToUpper().Contains(SearchText?.ToUpper()))
                    .OrderBy(c => c.CompanyName))
                {
                    BusinessEntities.Add(new SelectBusinessViewModel(business));
                }
            }
        }
        #endregion
    }
}
