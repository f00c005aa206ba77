/*
 * Shows the business's customer groups in a searchable list and opens the setup page to create or
 * edit one. On the first visit, or when the page is navigated to with a true "Reload" parameter,
 * Refresh loads the groups from storage into LocalSettings.CustomerGroups. Search then filters and
 * sorts that cached list into the bound Groups collection. Changing SearchText reruns Search.
 * CanNavigate is false while loading or navigating, which disables both commands through
 * ObservesCanExecute.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Navigation;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
	public class CustomerGroupsPageViewModel : ViewModelBase
	{
		#region Private Variables

		bool _init;
		bool _isRefreshing;
		ObservableCollection<CustomerGroup> _groups = new ObservableCollection<CustomerGroup>();

		#endregion


		public CustomerGroupsPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
		{
			CommandNewGroup = new DelegateCommand(NewGroup)
				.ObservesCanExecute(() => CanNavigate);
			CommandEditGroup = new DelegateCommand<CustomerGroup>(EditGroup)
				.ObservesCanExecute(() => CanNavigate);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// _init is set only after a successful load, so a failed fetch makes the next visit
			// try again.
			if (!_init || parameters.GetValue<bool>("Reload"))
			{
				UserDialogs.Instance.ShowLoading();
				Refresh();
			}
			base.OnNavigatedTo(parameters);
		}

		
		public DelegateCommand CommandNewGroup { get; set; }
		public DelegateCommand<CustomerGroup> CommandEditGroup { get; set; }

		/// <summary>
		/// Hides the loading dialog that OnNavigatedTo showed. GetGroups catches its own load
		/// errors, so navigation is re-enabled after a failed load as well.
		/// </summary>
		async void Refresh()
		{
			CanNavigate = false;
			await GetGroups(true);
			UserDialogs.Instance.HideLoading();
			CanNavigate = true;
		}

		async void NewGroup()
		{
			CanNavigate = false;
			UserDialogs.Instance.ShowLoading();
			// The full customer list for the current business entity goes to the setup page under
			// "Customers".
			IEnumerable<CustomerPass> customerPasses = await StorageClient.GetListAsync<CustomerPass>("AllCustomersForBusinessEntity", new List<string> { App.BusinessEntityConfiguration.Id }, false, false);
			UserDialogs.Instance.HideLoading();
			await NavigationService.NavigateAsync("CustomerGroupSetupPage", new NavigationParameters {
				{ "Customers", customerPasses }
			});
			CanNavigate = true;
		}

		async void EditGroup(CustomerGroup Group)
		{
			CanNavigate = false;
			UserDialogs.Instance.ShowLoading();
			IEnumerable<CustomerPass> customerPasses = await StorageClient.GetListAsync<CustomerPass>("AllCustomersForBusinessEntity", new List<string> { App.BusinessEntityConfiguration.Id }, false, false);
			UserDialogs.Instance.HideLoading();
			// The only difference from NewGroup is that the tapped group is also passed under
			// "Group".
			await NavigationService.NavigateAsync("CustomerGroupSetupPage", new NavigationParameters {
				{ "Customers", customerPasses },
				{ "Group", Group }
			});
			CanNavigate = true;
		}

		/// <summary>
		/// Groups is cleared and refilled in place rather than replaced. Matching is
		/// case-insensitive because both sides are upper-cased, so "ab" matches "Lab Team". Empty
		/// or whitespace text shows every group sorted by name.
		/// </summary>
		void Search()
		{
			Groups.Clear();
			if (string.IsNullOrWhiteSpace(SearchText))
			{
				foreach (CustomerGroup customer in LocalSettings.CustomerGroups.OrderBy(c => c.Name))
					Groups.Add(customer);
			}
			else
			{
				foreach (CustomerGroup customer in LocalSettings.CustomerGroups.Where(c => c.Name.ToUpper().Contains(SearchText.ToUpper())).OrderBy(c => c.Name))
					Groups.Add(customer);
			}
		}

		private async Task GetGroups(bool reload)
		{
			IsRefreshing = true;
			if (reload)
			{
				try
				{
					// This local Groups hides the property. A null result becomes an empty list,
					// so Search clears the view instead of failing.
					List<CustomerGroup> Groups = (await StorageClient.GetListAsync<CustomerGroup>("AllGroupsForBusiness", new List<string> { App.BusinessEntityConfiguration.BusinessId }, false, false))?.ToList();
					if (Groups == null)
						Groups = new List<CustomerGroup>();
					LocalSettings.CustomerGroups = Groups;
					_init = true;
					Search();
				}
				catch (Exception ex)
				{
					// Online errors are reported to App Center and shown as the raw message.
					// Offline errors show the localized no-internet alert.
					UserDialogs.Instance.HideLoading();
					if (Connectivity.NetworkAccess == NetworkAccess.Internet)
					{
						Crashes.TrackError(ex);
						await UserDialogs.Instance.AlertAsync(ex.Message);
					}
					else
						await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
				}
			}
			// This runs even after a caught error, so the refresh indicator never stays on.
			IsRefreshing = false;
		}

		
		 public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set { SetProperty(ref _isRefreshing, value); }
		}

		string _searchText;
		public string SearchText
		{
			get { return _searchText; }
			// SetProperty calls Search after the value changes, so typing filters the list
			// immediately.
			set { SetProperty(ref _searchText, value, Search); }
		}

		public ObservableCollection<CustomerGroup> Groups
		{
			get { return _groups; }
			set { SetProperty(ref _groups, value); }
		}
	}
}
