/*
 * Shows the locally cached check-ins as a searchable list and opens a tapped one on the check-out
 * page. Navigating here rebuilds CheckInList from LocalSettings.CheckIns without a server call.
 * The refresh command calls GetCheckIns, which replaces that cache with the server's pass list and
 * then reruns Search. Both commands observe CanNavigate and are disabled while a refresh or
 * navigation is in progress.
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
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
	public class CheckInsPageViewModel : ViewModelBase
	{
        private bool _isRefreshing;
        private string _searchText;

        private ObservableCollection<CustomerViewModel> _checkInList = new ObservableCollection<CustomerViewModel>();

        public DelegateCommand CommandRefresh { get; private set; }
        public DelegateCommand<CustomerViewModel> CommandSelected { get; private set; }
        public CheckInsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
			: base(navigationService, serviceClient, storageClient)
		{
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate); ;
            CommandSelected = new DelegateCommand<CustomerViewModel>(Selected).ObservesCanExecute(()=>CanNavigate);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only rebuilds from the cache; fresh data needs the refresh command.
            Search();
            base.OnNavigatedTo(parameters);
        }

        private async void Selected(CustomerViewModel customerViewModel)
        {
            // Cleared before the await so a second tap cannot start another navigation, and
            // restored once NavigateAsync completes.
            CanNavigate = false;
            await NavigationService.NavigateAsync("CheckOutPage", new NavigationParameters
            {
                { "FromCheckIn", true },
                { "Pass", customerViewModel }
            });
            CanNavigate = true;
        }
        private async void Refresh()
        {
            CanNavigate = false;
            await GetCheckIns();
            CanNavigate = true;
        }

        private void Search()
        {
            CheckInList.Clear();
            // Blank or whitespace text lists every cached check-in, ordered by CheckOut
            // descending.
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var c in LocalSettings.CheckIns.Values.OrderByDescending(c => c.CheckOut))
                {
                    CheckInList.Add(new CustomerViewModel(c));
                }
            }
            else
            {
                // Otherwise an entry matches when the text occurs, compared through ToUpper, in
                // TierLevel, CustomerId, MobileNumber or UserName; e.g. "ab" becomes "AB" and
                // matches a UserName of "Abel" ("ABEL"). Matches are ordered as in the unfiltered
                // list.
                foreach (var c in LocalSettings.CheckIns.Values.Where(c => !string.IsNullOrWhiteSpace(SearchText) && c.TierLevel.ToUpper().Contains(SearchText?.ToUpper())
                                                                || !string.IsNullOrWhiteSpace(SearchText) && c.CustomerId.ToUpper().Contains(SearchText?.ToUpper())
                                                                || !string.IsNullOrWhiteSpace(SearchText) && c.MobileNumber.ToUpper().Contains(SearchText?.ToUpper())
                                                                || !string.IsNullOrWhiteSpace(SearchText) && c.UserName.ToUpper().Contains(SearchText?.ToUpper())).OrderByDescending(e => e.CheckOut))
                {
                    CheckInList.Add(new CustomerViewModel(c));
                }
            }
        }

        public async Task GetCheckIns(bool reload = true)
        {
            IsRefreshing = true;
            // With reload false no request is made and IsRefreshing is only set true and then
            // false.
            if (reload)
            {
                try
                {
                    var checkIns = await ServiceClient.PostAsync<CheckInsRequest, CheckInsResponse>(MethodOperations.Post, "Post", "{0}/Customer/GetCheckIns",
                                       new CheckInsRequest()
                                       {
                                           BranchId = App.Branch.BranchId,
                                           BusinessId = App.BusinessEntityConfiguration.BusinessId
                                       }, LocalSettings.DeviceInfo.Token, string.Empty, null, string.Empty, false);
                    // A null response leaves both the cache and the displayed list untouched.
                    if (checkIns != null)
                    {
                        // The cache is replaced rather than merged, so check-ins the server no
                        // longer returns disappear; TryAdd keeps the first pass when two share an
                        // Id.
                        LocalSettings.CheckIns.Clear();
                        foreach (var pass in checkIns.PassList)
                        {
                            LocalSettings.CheckIns.TryAdd(pass.Id, pass);
                        }
                        Search();
                    }
                }
                catch (Exception ex)
                {
                    // A failure in the request or in the rebuild lands here. The loading dialog is
                    // hidden first. With internet access the error is reported to App Center and
                    // its message shown; otherwise an offline notice is shown.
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
            }
            // Reached after success and after a handled failure, so the refresh indicator stops in
            // both cases.
            IsRefreshing = false;            
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public string SearchText
        {
            get { return _searchText; }
            // Search is passed as the change callback, so editing the text refilters the list.
            set { SetProperty(ref _searchText, value, Search); }
        }

        public ObservableCollection<CustomerViewModel> CheckInList
        {
            get { return _checkInList; }
            set { SetProperty(ref _checkInList, value); }
        }
    }
}
