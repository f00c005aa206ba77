/*
 * Lists the branch locations from App.BusinessEntityConfiguration, sorted by name and optionally
 * filtered by a search text. It also opens BranchSetupPage to add or edit a branch. Search
 * rebuilds the list each time the page is navigated to and each time SearchText changes. Both
 * commands are gated on the shared CanNavigate flag. Each handler clears the flag while it works
 * and sets it again afterwards, which keeps the buttons disabled during a navigation.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
	public class BranchesPageViewModel : Base.ViewModelBase
	{
		public DelegateCommand CommandNewBranch { get; set; }

		public DelegateCommand<BranchLocation> CommandEditBranch { get; set; }


		private string _searchText;

		/// <summary>
		/// Search is passed to SetProperty as the change callback, so it runs only when the new
		/// text differs from the old one.
		/// </summary>
		public string SearchText { get { return this._searchText; } set { SetProperty(ref this._searchText, value, this.Search); } }


		private ObservableCollection<BranchLocation> _branches = new ObservableCollection<BranchLocation>();

		public ObservableCollection<BranchLocation> Branches { get { return _branches; } set { SetProperty(ref _branches, value); } }


		public BranchesPageViewModel(INavigationService navigationService
			, IServiceClient serviceClient
			, IStorageClient storageClient) : base(navigationService
				, serviceClient
				, storageClient)
		{
			this.CommandNewBranch = new DelegateCommand(this.NewBranch).ObservesCanExecute(() => this.CanNavigate);

			this.CommandEditBranch = new DelegateCommand<BranchLocation>(this.EditBranch).ObservesCanExecute(() => this.CanNavigate);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// Rebuilding the list on every arrival makes branches added or edited on
			// BranchSetupPage appear when the user returns.
			this.Search();

			base.OnNavigatedTo(parameters);
		}

		private async void NewBranch()
		{
			this.CanNavigate = false;
			// For example, with MaximumAllowedBranches at 3 and three locations already present,
			// the alert is shown and no navigation happens. CanNavigate is restored before
			// returning so the commands become usable again.
			if (App.BusinessEntityConfiguration.BranchLocations.Count()
				>= App.BusinessEntityConfiguration.MaximumAllowedBranches)
			{
				await UserDialogs.Instance.AlertAsync(AppMessages.AlertBranchLimit,
					AppResources.StringContactSupport,
					AppResources.StringOK);
				this.CanNavigate = true;

				return;
			}
			await this.NavigationService.NavigateAsync("BranchSetupPage");

			this.CanNavigate = true;
		}

		private async void EditBranch(BranchLocation branchLocation)
		{
			this.CanNavigate = false;

			var navigationParameters = new NavigationParameters();
			// BranchSetupPage gets the branch to edit under the "Branch" key; NewBranch passes no
			// parameters.
			navigationParameters.Add("Branch", branchLocation);

			await this.NavigationService.NavigateAsync($"BranchSetupPage",
				navigationParameters);

			this.CanNavigate = true;
		}

		private void Search()
		{
			// The existing collection is cleared in place, so bound views keep the same instance.
			this.Branches.Clear();
			if (string.IsNullOrWhiteSpace(this.SearchText))
			{
				foreach (var line in App.BusinessEntityConfiguration.BranchLocations.OrderBy(c => c.BranchName))
				{
					this.Branches.Add(line);
				}

				return;
			}

			// Both sides are upper-cased, so a search for "main" matches "Main Street". Empty or
			// whitespace-only text takes the branch above and lists every location.
			foreach (var line in App.BusinessEntityConfiguration.BranchLocations
				.Where(c => c.BranchName.ToUpper()
					.Contains(this.SearchText?.ToUpper()))
				.OrderBy(c => c.BranchName))
			{
				this.Branches.Add(line);
			}
		}
	}
}
