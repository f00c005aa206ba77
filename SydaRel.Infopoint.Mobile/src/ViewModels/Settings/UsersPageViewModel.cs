/*
 * Lists the business's users with a text filter and opens the user setup page to add or edit one.
 * A list can arrive as the "Users" navigation parameter; otherwise GetUsers loads it from storage
 * and stores a copy in LocalSettings.Staff. Either way the full list is held in _userList, and
 * Search rebuilds the bound Users collection from it whenever it changes or the search text
 * changes. _isRoleChangable is true when more than one user is a GlobalAdmin, and it is passed on
 * when a user is edited.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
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

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class UsersPageViewModel : ViewModelBase
    {
        private bool _isRefreshing;
        private bool _isRoleChangable;
        private string _searchText;
        /// <summary>
        /// Full unfiltered list; null until a list is passed in or loaded, which is how
        /// OnNavigatedTo decides to load it.
        /// </summary>
        private List<UserProfile> _userList;

        private ObservableCollection<UsersViewModel> _users = new ObservableCollection<UsersViewModel>();

        public UsersPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandNewUser = new DelegateCommand(NewUser).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
            CommandEditUser = new DelegateCommand<UsersViewModel>(EditUser).ObservesCanExecute(() => CanNavigate);
        }

        public DelegateCommand CommandNewUser { get; set; }
        public DelegateCommand CommandRefresh { get; private set; }
        public DelegateCommand<UsersViewModel> CommandEditUser { get; set; }

        #region Public Properties

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value, nameof(IsRefreshing)); }
        }

        public string SearchText
        {
            get { return _searchText; }
            // The Search callback runs only when the text actually changes, re-filtering Users on
            // each change.
            set { SetProperty(ref _searchText, value, Search, nameof(SearchText)); }
        }

        public ObservableCollection<UsersViewModel> Users
        {
            get { return _users; }
            set { SetProperty(ref _users, value, nameof(Users)); }
        }

        #endregion Public Properties
        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            List<UserProfile> users = parameters.GetValue<List<UserProfile>>("Users");

            if (users != null)
            {
                _userList = users.ToList();
                // True only with two or more GlobalAdmin users, so a single one yields false.
                _isRoleChangable = _userList.FindAll(u => u.Role == UserRoles.GlobalAdmin).ToList().Count() > 1;
                Search();
            }

            // A loaded list is kept across navigations, so a storage reload happens only when no
            // list has been received yet.
            if (_userList == null)
            {
                Refresh();
            }

            base.OnNavigatedTo(parameters);
        }

        private async void Refresh()
        {
            CanNavigate = false;
            await GetUsers(true);
            CanNavigate = true;
        }

        private async void NewUser()
        {
            CanNavigate = false;
            // The new user's POSId is the user count plus 100: with 5 users it is 105. This reads
            // _userList, so it depends on a list having been received or loaded.
            await NavigationService.NavigateAsync("UserSetupPage", new NavigationParameters { { "POSId", _userList.Count + 100 } });
            CanNavigate = true;
        }

        private async void EditUser(UsersViewModel userVM)
        {
            CanNavigate = false;
            // The edit is refused only when the app is not in admin mode, a user is signed in,
            // that user is not a GlobalAdmin and the target is one; with no signed-in user the
            // edit goes ahead.
            if (!App.Admin && LocalSettings.User != null && LocalSettings.User.Role != UserRoles.GlobalAdmin && userVM.User.Role == UserRoles.GlobalAdmin)
            {
                await UserDialogs.Instance.AlertAsync(AppMessages.ErrorGlobalAdminEdit, AppResources.StringError, AppResources.StringOK);
                CanNavigate = true;
                return;
            }

            await NavigationService.NavigateAsync("UserSetupPage", new NavigationParameters { { "User", userVM.User }, { "IsRoleChangable", _isRoleChangable } });
            CanNavigate = true;
        }

        #region Private helpers

        private void Search()
        {
            // Users is cleared first, so a null list leaves an empty display.
            Users.Clear();
            if (_userList == null)
            {
                return;
            }
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var user in _userList.OrderBy(c => c.UserName))
                {
                    Users.Add(new UsersViewModel(user));
                }
            }
            else
            {
                // Matching upper-cases both sides, so it ignores case; "ann" matches "Annie".
                // Results are sorted by user name in both branches.
                foreach (var user in _userList.Where(c => c.UserName.ToUpper().Contains(SearchText?.ToUpper())).OrderBy(c => c.UserName))
                {
                    Users.Add(new UsersViewModel(user));
                }
            }
        }

        #endregion Private helpers

        #region Network calls

        /// <summary>
        /// User list
        /// </summary>
        /// <param name="reload">Relaod user list</param>
        public async Task GetUsers(bool reload = true)
        {
            // With reload false nothing is fetched; IsRefreshing just turns on and back off.
            IsRefreshing = true;
            if (reload)
            {

                try
                {
                    // A null result from storage becomes an empty list, so _userList is never left
                    // null after a successful load.
                    _userList = (await StorageClient.GetListAsync<UserProfile>("AllUsersForBusiness", new List<string> { App.BusinessEntityConfiguration.BusinessId }, false))?.ToList() ?? new List<UserProfile>();
                    // A separate copy is stored so other code holding LocalSettings.Staff does not
                    // share this page's list.
                    LocalSettings.Staff = _userList.ToList();
                    _isRoleChangable = _userList.FindAll(u => u.Role == UserRoles.GlobalAdmin).Count > 1;
                    Search();

                }
                catch (Exception e)
                {
                    // On failure _userList keeps whatever it held before, and the error is shown
                    // as an alert, tracked as a crash only when the device is online.
                    UserDialogs.Instance.HideLoading();
                    if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                    {
                        Crashes.TrackError(e);
                        await UserDialogs.Instance.AlertAsync(e.Message);
                    }
                    else
                    {
                        await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
                    }
                }
            }
            // Reached after success or a handled failure, so the refresh indicator always stops.
            IsRefreshing = false;
        }

        #endregion Network calls
    }
}
