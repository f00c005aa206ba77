/*
 * Shows the configured admin users as a sorted list, filtered by case-insensitive substring
 * search, and opens the setup page for a new or chosen user. The list is rebuilt from the
 * AdminUsers option each time the page is navigated to and whenever SearchText changes. Both
 * commands are disabled while a navigation is in progress.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Prism.Navigation;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    /// <summary>
    /// Admin users page viewmodel
    /// </summary>
    public class AdminUsersPageViewModel : ViewModelBase
    {
        #region -- Private properties --
        /// <summary>
        /// SearchText private property
        /// </summary>
        private string _searchText;

        /// <summary>
        /// Users private property
        /// </summary>
        private ObservableCollection<string> _users = new ObservableCollection<string>();
        #endregion

        #region -- Public properties --
        /// <summary>
        /// CommandNewUser public property
        /// </summary>
        public DelegateCommand CommandNewUser { get; set; }

        /// <summary>
        /// CommandSelectUser public property
        /// </summary>
        public DelegateCommand<string> CommandSelectUser { get; set; }
        #endregion

        #region -- Constructor
        /// <summary>
        /// Admin users page viewmodel constructor
        /// </summary>
        public AdminUsersPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            // Both commands follow CanNavigate, which NewUser and SelectUser clear during
            // navigation to block double taps.
            CommandNewUser = new DelegateCommand(NewUser).ObservesCanExecute(() => CanNavigate);
            CommandSelectUser = new DelegateCommand<string>(SelectUser).ObservesCanExecute(() => CanNavigate);
        }
        #endregion

        #region -- Overrides --
        /// <summary> 
        /// OnNavigatedTo override method
        /// </summary>
        /// <param name="parameters">Page parameters</param>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Rebuilding here, not in Initialize, means the list is re-read from the current
            // options every time this page is shown again.
            Search();
            base.OnNavigatedTo(parameters);
        }
        #endregion

        #region -- Private helpers --
        /// <summary>
        /// NewUser method
        /// </summary>
        private async void NewUser()
        {
            CanNavigate = false;
            // No EmailId parameter is passed, so the setup page opens empty with delete disabled.
            await NavigationService.NavigateAsync("AdminUserSetupPage");
            CanNavigate = true;
        }

        /// <summary>
        /// SelectUser method
        /// </summary>
        private async void SelectUser(string emailId)
        {
            CanNavigate = false;
            // The chosen address is passed under the "EmailId" key that the setup page reads in
            // Initialize.
            await NavigationService.NavigateAsync("AdminUserSetupPage", new NavigationParameters { { "EmailId", emailId } });
            CanNavigate = true;
        }

        /// <summary>
        /// Search method
        /// </summary>
        private void Search()
        {
            // The collection is cleared and refilled in place rather than replaced.
            Users.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                // A missing AdminUsers option gives an empty array, so the list just stays empty.
                foreach (var tier in (App.AppConfiguration.Options.AdminUsers?.Split(',') ?? new string[0]).OrderBy(c => c))
                    Users.Add(tier);
            }
            else
            {
                foreach (var tier in (App.AppConfiguration.Options.AdminUsers?.Split(',') ?? new string[0]).Where(c => c.ToUpper().Contains(SearchText?.ToUpper())).OrderBy(c => c))
                    Users.Add(tier);
            }
        }
        #endregion

        #region -- Public properties --
        /// <summary>
        /// SearchText public property
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            // Each changed value re-runs Search, filtering live as the user types.
            set { SetProperty(ref _searchText, value, () => Search()); }
        }

        /// <summary>
        /// Users public property
        /// </summary>
        public ObservableCollection<string> Users
        {
            get { return _users; }
            set { SetProperty(ref _users, value); }
        }
        #endregion
    }
}
