/*
 * Lists the business's branch locations for payout setup, sorted by name and filtered by a
 * case-insensitive substring of the search text, and opens the payout setup page for a chosen
 * branch. Search rebuilds the Branches collection in place when the page is navigated to and
 * whenever SearchText changes. EditBranch passes the selected branch under the "Branch" parameter,
 * and the shared CanNavigate flag disables the edit command while that navigation is running.
 */
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Acr.UserDialogs;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class PayoutBranchesPageViewModel : ViewModelBase
    {
        #region Commands
        public DelegateCommand<BranchLocation> CommandEditBranch { get; set; }
        #endregion

        #region Backing Fields
        private string _searchText;

        private ObservableCollection<BranchLocation> _branches = new ObservableCollection<BranchLocation>();
        #endregion

        #region Properties
        public string SearchText
        {
            get => _searchText;
            // Search runs only from the change callback, so setting the same text again does not
            // filter again.
            set => SetProperty(ref _searchText, value, () =>
            {
                Search();
            });
        }

        public ObservableCollection<BranchLocation> Branches
        {
            get { return _branches; }
            set { SetProperty(ref _branches, value); }
        }
        #endregion

        #region Constructor
        public PayoutBranchesPageViewModel(INavigationService navigationService
            , IServiceClient serviceClient
            , IStorageClient storageClient
            )
            : base(navigationService
                  , serviceClient
                  , storageClient
                  )
        {
            // ObservesCanExecute ties the command's enabled state to CanNavigate, so EditBranch
            // turning the flag off blocks a second tap until navigation completes.
            CommandEditBranch = new DelegateCommand<BranchLocation>(EditBranch).ObservesCanExecute(() => CanNavigate);
        }
        #endregion

        #region Methods
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Search();
            base.OnNavigatedTo(parameters);
        }

        private async void EditBranch(BranchLocation branchLocation)
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync("PayoutSetupPage", new NavigationParameters { { "Branch", branchLocation } });
            CanNavigate = true;
        }

        private void Search()
        {
            // The bound collection is cleared and refilled rather than replaced, so the same
            // instance stays bound to the view.
            Branches.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var branch in App.BusinessEntityConfiguration.BranchLocations.OrderBy(c => c.BranchName))
                {
                    Branches.Add(branch);
                }
            }
            else
            {
                // Both sides are upper-cased for a case-insensitive match; for example "nor"
                // matches "North Side".
                foreach (var branch in App.BusinessEntityConfiguration.BranchLocations.Where(c => c.BranchName.ToUpper().Contains(SearchText?.ToUpper())).OrderBy(c => c.BranchName))
                {
                    Branches.Add(branch);
                }
            }

        }
        #endregion
    }
}
