/*
 * Keeps an unfiltered list of campaigns and rebuilds the bound Campaigns and StatusList
 * collections from it, filtering by the chosen status and the search text. The list is filled from
 * storage by GetCampaigns, which Init and Refresh call. It is also replaced by a navigation
 * parameter, by a tablet-only message, or by the response to ending a campaign, and each of these
 * then calls Search. Every command observes CanNavigate, and the handlers clear it while they
 * work, so one action blocks the others until it finishes. Edit, view, approve, delete and new all
 * open AddCampaignPage; phones use a bare path and other idioms a path under MainNavPage.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels
{
    public class CampaignsPageViewModel : ViewModelBase
    {
        bool _isRefreshing;
        string _searchText;
        /// <summary>
        /// Null or empty means no single status is chosen. SelectStatus maps the "All" entry to
        /// empty, and Search uses this value to decide how to rebuild StatusList.
        /// </summary>
        string _selectedStatus;
        /// <summary>
        /// The source that Search filters from. It stays null until the first load, and Search
        /// returns without touching the bound collections while it is null.
        /// </summary>
        List<Infopoint.Base.Struct.Campaign> _campaignList;

        ObservableCollection<CampaignViewModel> _campaigns = new ObservableCollection<CampaignViewModel>();
        ObservableCollection<CampaignStatusViewModel> _statusList = new ObservableCollection<CampaignStatusViewModel>();

        /// <summary>
        /// Static, so it is shared by all instances: once any instance loads successfully, Init on
        /// later instances skips the storage fetch. It is set only after a load that did not throw.
        /// </summary>
        public static bool Initialized { get; set; }

        public DelegateCommand CommandSearch { get; private set; }

        public DelegateCommand CommandRefresh { get; private set; }

        public DelegateCommand CommandNewCampaign { get; private set; }

        public DelegateCommand<CampaignViewModel> CommandEnd { get; private set; }

        public DelegateCommand<CampaignViewModel> CommandView { get; private set; }

        public DelegateCommand<CampaignViewModel> CommandEdit { get; private set; }

        public DelegateCommand<CampaignViewModel> CommandDelete { get; private set; }

        public DelegateCommand<CampaignViewModel> CommandApprove { get; private set; }

        public DelegateCommand<CampaignStatusViewModel> CommandSelectStatus { get; private set; }

        public CampaignsPageViewModel(INavigationService navigationService,
            IServiceClient serviceClient,
            IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // ObservesCanExecute ties each command's availability to CanNavigate, so any handler
            // that sets it false disables every command on the page until it is set back.
            CommandEnd = new DelegateCommand<CampaignViewModel>(EndCampaign).ObservesCanExecute(() => CanNavigate);

            CommandEdit = new DelegateCommand<CampaignViewModel>(EditCampaign).ObservesCanExecute(() => CanNavigate);

            CommandView = new DelegateCommand<CampaignViewModel>(ViewCampaign).ObservesCanExecute(() => CanNavigate);

            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);

            CommandDelete = new DelegateCommand<CampaignViewModel>(DeleteCampaign).ObservesCanExecute(() => CanNavigate);

            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);

            CommandApprove = new DelegateCommand<CampaignViewModel>(ApproveCampaign).ObservesCanExecute(() => CanNavigate);

            CommandNewCampaign = new DelegateCommand(NewCampaign).ObservesCanExecute(() => CanNavigate);

            CommandSelectStatus = new DelegateCommand<CampaignStatusViewModel>(SelectStatus).ObservesCanExecute(() => CanNavigate);

            if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
            {
                // The handler is registered on the shared LocalSettings.DummyObject. Unsubscribing
                // first keeps constructing another instance from stacking a second handler on the
                // same message.
                MessagingCenter.Unsubscribe<object, List<Infopoint.Base.Struct.Campaign>>(LocalSettings.DummyObject, "RefreshCampaigns");
                MessagingCenter.Subscribe<object, List<Infopoint.Base.Struct.Campaign>>(LocalSettings.DummyObject, "RefreshCampaigns", (vm, campaigns) =>
                {
                    // The work is marshalled to the main thread because Search mutates bound
                    // ObservableCollections. It navigates to the tablet page first, then replaces
                    // the source list with a copy of the message payload and refilters.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await NavigationService.NavigateAsync("MainNavPage/MainTabletPage");
                        _campaignList = campaigns.ToList();
                        Search();
                    });
                });
            }
        }

        /// <summary>
        /// async void, so callers cannot await the load. Loading is shown for the whole call.
        /// GetCampaigns catches its own exceptions, so HideLoading still runs after a failed fetch.
        /// </summary>
        public async void Init()
        {
            UserDialogs.Instance.ShowLoading();
            if (!Initialized)
                await GetCampaigns();

            if (Device.Idiom == TargetIdiom.Desktop)
            {
                // On desktop, SetSelection is called on each campaign currently flagged Selected
                // before moving to the tablet page.
                foreach (var campaign in Campaigns.Where(c => c.Selected))
                {
                    campaign.SetSelection();
                }

                await NavigationService.NavigateAsync("MainNavPage/MainTabletPage");
            }
            UserDialogs.Instance.HideLoading();
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Only a non-null list replaces the source and triggers a refilter. Otherwise the
            // current list and view are left as they are.
            var campaignList = parameters.GetValue<List<Infopoint.Base.Struct.Campaign>>("Campaigns");

            if (campaignList != null)
            {
                _campaignList = campaignList.ToList();
                Search();
            }

            base.OnNavigatedTo(parameters);
        }

        private async void ApproveCampaign(CampaignViewModel campaignViewModel)
        {
            // Commands are disabled during navigation. The edit page receives the campaign
            // together with an Approve flag, and CanNavigate is restored once NavigateAsync
            // completes.
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                await NavigationService.NavigateAsync("AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel },
                    { "Approve", true }
                });
            else
                await NavigationService.NavigateAsync("MainNavPage/AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel },
                    { "Approve", true }
                });

            CanNavigate = true;
        }

        /// <summary>
        /// Passes the campaign with no mode flag, so AddCampaignPage opens in its default mode for
        /// an existing campaign.
        /// </summary>
        private async void EditCampaign(CampaignViewModel campaignViewModel)
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                await NavigationService.NavigateAsync("AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel }
                });
            else
                await NavigationService.NavigateAsync("MainNavPage/AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel }
                });
            CanNavigate = true;
        }

        private async void ViewCampaign(CampaignViewModel campaignViewModel)
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();

            // Every visible campaign is set Selected and has SetSelection called on it. The chosen
            // campaign then gets one more SetSelection call, so if it is in Campaigns it receives
            // two calls in total.
            foreach (var campaign in Campaigns)
            {
                campaign.Selected = true;
                campaign.SetSelection();
            }

            campaignViewModel.SetSelection();

            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                await NavigationService.NavigateAsync("AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel },
                    { "ViewOnly", true }
                });
            else
                await NavigationService.NavigateAsync("MainNavPage/AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel },
                    { "ViewOnly", true }
                });
            CanNavigate = true;
        }

        /// <summary>
        /// Nothing is deleted here. The campaign is handed to AddCampaignPage with a Delete flag
        /// and that page carries out the action.
        /// </summary>
        private async void DeleteCampaign(CampaignViewModel campaignViewModel)
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                await NavigationService.NavigateAsync("AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel },
                    { "Delete", true }
                });
            else
                await NavigationService.NavigateAsync("MainNavPage/AddCampaignPage", new NavigationParameters
                {
                    { "Campaign", campaignViewModel },
                    { "Delete", true }
                });
            CanNavigate = true;
        }

        /// <summary>
        /// No parameters are passed, so the page starts without an existing campaign.
        /// </summary>
        private async void NewCampaign()
        {
            CanNavigate = false;
            UserDialogs.Instance.ShowLoading();
            if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                await NavigationService.NavigateAsync("AddCampaignPage");
            else
                await NavigationService.NavigateAsync("MainNavPage/AddCampaignPage");
            CanNavigate = true;
        }

        private void SelectStatus(CampaignStatusViewModel campaignStatus)
        {
            // The Selected flags must be set before calling Search, because Search reads them
            // while filtering and only afterwards rebuilds StatusList as new objects from
            // _selectedStatus.
            foreach (var status in StatusList)
            {
                status.Selected = false;
            }

            _selectedStatus = campaignStatus.Status == "All" ? string.Empty : campaignStatus.Status;
            campaignStatus.Selected = true;
            Search();
        }

        private async void Refresh()
        {
            CanNavigate = false;
            await GetCampaigns();
            CanNavigate = true;
        }

        /// <summary>
        /// Filters _campaignList by status and search text, newest Start first, and collects the
        /// distinct status strings of the shown campaigns in unique. It then rebuilds StatusList
        /// from unique and _selectedStatus. Campaigns is cleared and refilled in place rather than
        /// replaced.
        /// </summary>
        private void Search()
        {
            if (_campaignList == null)
                return;

            Campaigns.Clear();
            var unique = new List<string>();

            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var campaign in _campaignList.Where(c =>
                {
                    // A status filter applies only when some entry is Selected and that entry is
                    // not "All". A campaign then passes if its Status name equals a selected
                    // entry; with nothing selected, or "All" selected, every campaign passes.
                    if (StatusList.Any(a => a.Selected))
                    {
                        if (!StatusList.Any(b => b.Selected && b.Status == "All"))
                            return StatusList.Any(d => d.Selected && d.Status == c.Status.ToString());
                    }

                    return true;
                }).OrderByDescending(c => c.Start))
                {
                    Campaigns.Add(new CampaignViewModel(campaign));


                    if (!unique.Exists(c => c == campaign.Status.ToString()))
                        unique.Add(campaign.Status.ToString());
                }
            }
            else
            {
                foreach (var campaign in _campaignList.Where(c =>
                {
                    // The campaign is kept at the first of three matches: status passes and the
                    // uppercased Start date ("MMM dd, yyyy") contains the text; otherwise the End
                    // date contains it; otherwise the Name contains it. End-date and name matches
                    // bypass the status filter. For example, with "Active" selected and text
                    // "JAN", a non-active campaign whose end date is in January is still kept.
                    if ((StatusList.Any(a => a.Selected) && (!StatusList.Any(b => b.Selected && b.Status == "All") && !StatusList.Any(d => d.Selected && d.Status == c.Status.ToString())))
                        || !c.Start.GetLocalDateString("MMM dd, yyyy").ToUpper().Contains(SearchText?.ToUpper()))
                    {
                        if (!c.End.GetLocalDateString("MMM dd, yyyy").ToUpper().Contains(SearchText?.ToUpper()))
                            return !string.IsNullOrWhiteSpace(SearchText) && c.Name.ToUpper().Contains(SearchText?.ToUpper());
                    }

                    return true;

                }).OrderByDescending(e => e.Start))
                {
                    Campaigns.Add(new CampaignViewModel(campaign));


                    if (!unique.Exists(c => c == campaign.Status.ToString()))
                        unique.Add(campaign.Status.ToString());
                }
            }

            // With no chosen status, StatusList becomes "All" (selected) followed by each distinct
            // shown status in ordinal-default alphabetical order. With a chosen status, it becomes
            // just "All" and that status, with the chosen status marked selected.
            StatusList.Clear();
            if (string.IsNullOrWhiteSpace(_selectedStatus))
            {
                StatusList.Add(new CampaignStatusViewModel
                {
                    Status = "All",
                    Selected = true
                });

                foreach (var status in unique.OrderBy(c => c))
                {
                    StatusList.Add(new CampaignStatusViewModel
                    {
                        Status = status,
                        Selected = false
                    });
                }
            }
            else
            {
                StatusList.Add(new CampaignStatusViewModel
                {
                    Status = "All",
                    Selected = false
                });

                StatusList.Add(new CampaignStatusViewModel
                {
                    Status = _selectedStatus,
                    Selected = true
                });
            }
        }

        /// <summary>
        /// With reload false, this only toggles IsRefreshing. With reload true, it fetches
        /// campaigns for the current business and branch ids, and a null result becomes an empty
        /// list.
        /// </summary>
        public async Task GetCampaigns(bool reload = true)
        {
            IsRefreshing = true;

            if (reload)
            {
                try
                {
                    // If the fetch throws, the assignment never happens, so the previous
                    // _campaignList and the current view stay in place.
                    _campaignList = (await StorageClient.GetListAsync<Infopoint.Base.Struct.Campaign>("AllCampaignsForBusiness", new List<string> { App.BusinessEntityConfiguration.BusinessId, App.Branch.BranchId }))
                        ?.ToList() ?? new List<Infopoint.Base.Struct.Campaign>();

                    //Get active campaigns
                    LocalSettings.Campaigns = _campaignList?.Where(c => c.Status == CampaignStatus.Active)?.ToList() ?? new List<Infopoint.Base.Struct.Campaign>();

                    // LocalSettings.Campaigns is refreshed first, holding only Active campaigns,
                    // and then the view is refiltered.
                    Search();

                    Initialized = true;
                }
                catch (Exception e)
                {
                    // Loading is hidden before any alert. With internet access the exception is
                    // reported to App Center Crashes and its message is shown; without access, a
                    // generic offline alert is shown instead.
                    UserDialogs.Instance.HideLoading();
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                        await UserDialogs.Instance.AlertAsync(e.Message);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
                    }
                }
            }
            // Reset after both a successful load and a handled failure.
            IsRefreshing = false;
        }

        async void EndCampaign(CampaignViewModel campaignViewModel)
        {
            try
            {
                // Commands are disabled before the confirmation dialog. If the user cancels, the
                // early return still goes through finally, which restores CanNavigate.
                CanNavigate = false;

                if (!await UserDialogs.Instance.ConfirmAsync(Resx.AppMessages.EndCampaign, Resx.AppResources.StringConfirm, Resx.AppResources.StringOK, Resx.AppResources.StringCancel))
                    return;

                UserDialogs.Instance.ShowLoading();

                // Sends the campaign's id, business id and branch id with the device token. The
                // response carries the updated campaign list, which replaces the local source.
                var result = await ServiceClient.PostAsync<Infopoint.Base.Service.CampaignRequest, Infopoint.Base.Service.CampaignResponse>(Infopoint.Base.MethodOperations.End, "Post", "{0}/Campaign/EndCampaign",
                    new Infopoint.Base.Service.CampaignRequest()
                    {
                        BranchId = campaignViewModel.BranchId,
                        BusinessId = campaignViewModel.BusinessId,
                        CampaignId = campaignViewModel.Id
                    }, LocalSettings.DeviceInfo.Token);

                UserDialogs.Instance.HideLoading();

                if (result != null)
                {
                    // A null result leaves the list and view unchanged. Otherwise the active-only
                    // LocalSettings.Campaigns and the view are rebuilt from the response.
                    _campaignList = result.Campaigns.ToList();

                    //Get active campaigns
                    LocalSettings.Campaigns = _campaignList?.Where(c => c.Status == CampaignStatus.Active)?.ToList() ?? new List<Infopoint.Base.Struct.Campaign>();

                    Search();
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // Errors are handled as in GetCampaigns. The return inside the internet branch
                // skips the offline alert, and finally still re-enables the commands.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    await UserDialogs.Instance.AlertAsync(ex.Message);
                    return;
                }

                await UserDialogs.Instance.AlertAsync(Resx.AppMessages.ErrorNoInternetAccess, Resx.AppResources.StringOffline, Resx.AppResources.StringOK);
            }
            finally
            {
                CanNavigate = true;
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        /// <summary>
        /// Setting the text does not filter by itself; Search runs only when CommandSearch, a
        /// status change or a list update triggers it.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        public ObservableCollection<CampaignViewModel> Campaigns
        {
            get { return _campaigns; }
            set { SetProperty(ref _campaigns, value); }
        }

        public ObservableCollection<CampaignStatusViewModel> StatusList
        {
            get { return _statusList; }
            set { SetProperty(ref _statusList, value); }
        }
    }
}
