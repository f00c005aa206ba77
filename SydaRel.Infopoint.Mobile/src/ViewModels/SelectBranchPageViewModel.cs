/*
 * Lets the user pick a branch of the current business from a searchable popup list and then
 * reloads that branch's data. Search rebuilds Branches from App.BusinessEntityConfiguration each
 * time the page is shown and on every SearchText change. Selecting a branch sets App.Branch and
 * posts a stats request. On a reply it refreshes the shared LocalSettings caches and resets the
 * Initialized flags of the campaign and customer page view models before closing the popup.
 * CanNavigate gates both commands and is cleared while either runs.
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
using Prism.Navigation;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class SelectBranchPageViewModel : ViewModelBase
    {
        ObservableCollection<SelectBranchViewModel> _branches = new ObservableCollection<SelectBranchViewModel>();
        private string _searchText;
        public DelegateCommand CommandClose { get; private set; }
        public DelegateCommand<SelectBranchViewModel> CommandSelect { get; private set; }
        public SelectBranchPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandClose = new DelegateCommand(Close).ObservesCanExecute(() => CanNavigate);
            CommandSelect = new DelegateCommand<SelectBranchViewModel>(SelectBranch).ObservesCanExecute(() => CanNavigate);
        }
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Search();

            base.OnNavigatedTo(parameters);
        }
        #region commands
        private async void Close()
        {
            CanNavigate = false;
            await NavigationService.ClearPopupStackAsync();
            CanNavigate = true;
        }
        private async void SelectBranch(SelectBranchViewModel branch)
        {
            try
            {
                CanNavigate = false;

                // App.Branch is set before the request, so it keeps the new branch even if the
                // call fails or returns null.
                App.Branch = branch;

                UserDialogs.Instance.ShowLoading();

                // Stats cover the window from Utils.GetStartDate, converted to UTC, up to the
                // current UTC time, scoped to the chosen branch and business.
                BranchStatsRequest request = new BranchStatsRequest
                {
                    BranchId = App.Branch.BranchId,
                    BusinessId = App.BusinessEntityConfiguration.BusinessId,
                    End = DateTime.UtcNow,
                    MessagingId = App.Branch.MessagingId,
                    ReservationMaxDays = App.Branch.ReservationMaxDays,
                    Start = Utils.GetStartDate().ToUniversalTime()
                };

                // Sent with the stored device token; a null reply leaves the cached data untouched
                // and the popup open.
                var response = await ServiceClient.PostAsync<BranchStatsRequest, BranchStatsResponse>(MethodOperations.Post, "Post", "{0}/Account/GetStats", request, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (response != null)
                {
                    // A non-blank token in the reply replaces the stored one and is saved through
                    // Utils.SaveSecureAsync, after which the action hub and messaging connections
                    // are both closed.
                    if (!string.IsNullOrWhiteSpace(response.Token))
                    {
                        LocalSettings.DeviceInfo.Token = response.Token;

                        await Utils.SaveSecureAsync(LocalSettings.DeviceInfo);

                        await Utils.DisconnectFromActionHub();
                        await Utils.DisconnectFromMessaging();
                    }

                    // Clearing these flags marks the campaign and customer page view models as
                    // uninitialized for the newly selected branch.
                    CampaignsPageViewModel.Initialized = false;
                    CustomersPageViewModel.Initialized = false;

                    // Stats default to an empty BranchStats when the reply has none.
                    LocalSettings.Stats = response.Stats ?? new BranchStats();
                    LocalSettings.Campaigns = response.Campaigns.ToList();
                    LocalSettings.Reservations = response.Reservations.ToList();
                    // Check-ins are rebuilt keyed by Id; TryAdd keeps the first of any duplicates,
                    // so two records with Id 7 leave only the earlier one.
                    LocalSettings.CheckIns.Clear();
                    if (response.CheckIns?.Any() == true)
                    {
                        foreach (var ci in response.CheckIns)
                        {
                            LocalSettings.CheckIns.TryAdd(ci.Id, ci);
                        }
                    }

                    // Products are replaced only when the reply includes them; otherwise the
                    // previous list stays.
                    if (response.Products != null)
                    {
                        LocalSettings.Products = response.Products.ToList();
                    }

                    await NavigationService.ClearPopupStackAsync();
                }
            }
            catch (Exception ex)
            {
                // The loading overlay is hidden here too because the exception may come before the
                // hide call that follows the request.
                UserDialogs.Instance.HideLoading();

                // With internet access the error is sent to App Center Crashes and its message
                // shown; without it a localized offline alert is shown instead of the raw message.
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
                // Re-enables both commands whether the selection succeeded, got a null reply or
                // threw.
                CanNavigate = true;
            }
        }
        #endregion
        #region properties
        public string SearchText
        {
            get => _searchText;
            // SetProperty runs Search only when the text actually changes, so the list refilters
            // as the user types.
            set => SetProperty(ref _searchText, value, Search);
        }
        public ObservableCollection<SelectBranchViewModel> Branches
        {
            get => _branches;
            set => SetProperty(ref _branches, value);
        }
        #endregion
        #region private methods
        private void Search()
        {
            // The list is emptied first and refilled in BranchName order in both cases.
            Branches.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var branch in App.BusinessEntityConfiguration.BranchLocations.OrderBy(c => c.BranchName))
                {
                    Branches.Add(new SelectBranchViewModel(App.BusinessEntityConfiguration.Id, branch, false));
                }
            }
            else
            {
                // Matching compares upper-cased text, so a search of "par" matches a branch named
                // "North Park"; blank or whitespace-only text lists every branch.
                foreach (var branch in App.BusinessEntityConfiguration.BranchLocations.Where(c => c.BranchName.ToUpper().Contains(SearchText?.ToUpper()))
                    .OrderBy(c => c.BranchName))
                {
                    Branches.Add(new SelectBranchViewModel(App.BusinessEntityConfiguration.Id, branch, false));
                }
            }
        }
        #endregion
    }
}
