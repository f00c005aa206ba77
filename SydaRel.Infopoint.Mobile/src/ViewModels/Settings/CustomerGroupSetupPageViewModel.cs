/*
 * Backs a settings page that creates, edits or deletes a customer group. OnNavigatedTo takes the
 * group being edited (if any) and the full customer list from navigation parameters. Search turns
 * that list into the Customers collection, filtered by search text and the Selected, Active, Male
 * and Female flags. Tapping an item goes through SetSelection, which keeps _selectedCustomers in
 * step with the item's own selected state. Once every customer is in Customers, _loadedAll makes
 * later searches only toggle each item's Hidden flag instead of rebuilding the list, and Save and
 * Delete confirm with the user, call the storage client and go back with Reload on success.
 */
using Prism.Navigation;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Commands;
using Acr.UserDialogs;
using System.Threading.Tasks;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{ 
    public class CustomerGroupSetupPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Recomputed by CheckDetailsFilled; true only when Name has non-blank text and at least
        /// one item in Customers is selected.
        /// </summary>
        private bool _isDetailsFilled;
        public bool IsDetailsFilled 
        { 
            get { return _isDetailsFilled; }
            set 
            { 
                SetProperty(ref _isDetailsFilled, value, nameof(IsDetailsFilled));
            }
        }

        private bool _male;
        public bool Male 
        { 
            get { return _male; }
            set 
            {
                SetProperty(ref _male, value, nameof(Male));
            } 
        }

        private bool _female;
        public bool Female 
        { 
            get { return _female; }
            set 
            {
                SetProperty(ref _female, value, nameof(Female));
            }
        }

        /// <summary>
        /// Set to false while Save or Delete runs and back to true in their finally blocks;
        /// CommandSave observes it.
        /// </summary>
        public bool CanSave { get; set; } = true;

        private bool _active = false;
        public bool Active 
        { 
            get { return _active; }
            set 
            { 
                SetProperty(ref _active, value, nameof(Active));
            } 
        }

        /// <summary>
        /// When true, Search keeps only customers already in _selectedCustomers; OnNavigatedTo
        /// turns it on for an existing group so the page opens on that group's members.
        /// </summary>
        private bool _selected = false;
        public bool Selected 
        { 
            get { return _selected; }
            set 
            { 
                SetProperty(ref _selected, value, nameof(Selected));
            } 
        }

        /// <summary>
        /// Becomes true once a pass of Search has put every entry of _customerList into Customers,
        /// and is never reset; from then on Search filters by setting Hidden rather than clearing
        /// and rebuilding.
        /// </summary>
        private bool _loadedAll;

        /// <summary>
        /// Re-entry guard checked at the start of Search and cleared at its end.
        /// </summary>
        private bool _searching = false;
        public bool Searching 
        { 
            get { return _searching; }
            set 
            {
                SetProperty(ref _searching, value);
            } 
        }

        private bool _canDelete = false;
        public bool CanDelete
        {
            get { return _canDelete; }
            set { SetProperty(ref _canDelete, value, nameof(CanDelete)); }
        }

        private string _name = null;
        public string Name 
        { 
            get { return _name; }
            set 
            { 
                // The SetProperty callback reruns CheckDetailsFilled on every name change, so
                // blanking the name clears IsDetailsFilled.
                SetProperty(ref _name, value, CheckDetailsFilled, nameof(Name)); 
            }
        }

        private string _searchText;
        public string SearchText 
        { 
            get { return _searchText; }
            set 
            { 
                // Each change of the text goes through FluidSearch, which decides whether a Search
                // is worth running.
                SetProperty(ref _searchText, value, FluidSearch, nameof(SearchText)); 
            }
        }

        /// <summary>
        /// Label text; SetSelection and Search set it to the resource label plus the selection
        /// count, e.g. the label followed by " (3)" when three customers are chosen.
        /// </summary>
        private string _stringSelected;
        public string StringSelected
        { 
            get { return _stringSelected; }
            set
            { 
                SetProperty(ref _stringSelected, value, nameof(StringSelected));
            }
        }

        /// <summary>
        /// Null when the page was opened without a "Group" parameter, meaning a new group is being
        /// created.
        /// </summary>
        private CustomerGroup _group;
        private List<CustomerPass> _customerList;
        private ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.CustomerGroupItemViewModel> _customers = new ObservableCollection<CustomerGroupItemViewModel>();
        public ObservableCollection<SydaRel.Infopoint.Mobile.ViewModels.Base.CustomerGroupItemViewModel> Customers 
        { 
            get { return _customers; } 
            set { SetProperty(ref _customers, value, nameof(Customers)); }
        }

        /// <summary>
        /// For an existing group this is the group's own Customers list, not a copy, so
        /// SetSelection changes _group.Customers in place; Save sends a ToList copy.
        /// </summary>
        private List<CustomerGroupItem> _selectedCustomers;

        public DelegateCommand CommandSave { get; set; }
        public DelegateCommand CommandDelete { get; set; }
        public DelegateCommand CommandSearch { get; set; }
        public DelegateCommand<CustomerGroupItemViewModel> CommandSelectItem { get; set; }

        public CustomerGroupSetupPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) 
            : base(navigationService, serviceClient, storageClient)
        {
            CommandSave = new DelegateCommand(Save).ObservesCanExecute(() => CanSave);
            // Search, delete and item selection wait on CanNavigate, which Search turns off while
            // it runs.
            CommandSearch = new DelegateCommand(Search).ObservesCanExecute(() => CanNavigate);
            CommandDelete = new DelegateCommand(Delete).ObservesCanExecute(() => CanNavigate);
            CommandSelectItem = new DelegateCommand<CustomerGroupItemViewModel>(SetSelection).ObservesCanExecute(() => CanNavigate);
            StringSelected = AppResources.StringSelected;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            _group = parameters.GetValue<CustomerGroup>("Group");
            _customerList = parameters.GetValue<List<CustomerPass>>("Customers");

            // Falls back to an empty list for a new group so SetSelection and the filters can use
            // it without null checks.
            _selectedCustomers = _group?.Customers ?? new List<CustomerGroupItem>();

            if (_group != null)
            {
                CanDelete = true;
                Name = _group.Name;
                Selected = true;
                // Runs with the Selected filter already on, so only the group's current members
                // are listed at first.
                Search();
            }

            // For a new group Customers is still empty here, so IsDetailsFilled starts false.
            CheckDetailsFilled();

            base.OnNavigatedTo(parameters);
        }

        private async void Save()
        {
            if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmSaveChanges, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
            {
                try
                {
                    CanSave = false;
                    UserDialogs.Instance.ShowLoading();
                    // The second argument is true only when no group came in; the Id is then
                    // generated from the business id, otherwise the existing group's Id is reused.
                    if (await StorageClient.SaveAsync(new CustomerGroup
                    {
                        BusinessId = App.BusinessEntityConfiguration.Id,
                        Customers = _selectedCustomers.ToList(),
                        Id = _group?.Id ?? PlatformHelper.GetId<CustomerGroup>(App.BusinessEntityConfiguration.Id, DateTime.MinValue),
                        InActive = false,
                        LastModifiedUser = LocalSettings.User.UserName,
                        Name = Name
                    },
                    _group == null))
                    {
                        // The page closes only when the storage call returns true, passing Reload
                        // = true back.
                        await NavigationService.GoBackAsync(new NavigationParameters
                        {
                            { "Reload", true }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // Loading is hidden before the alert is shown; the finally block hides it
                    // again.
                    UserDialogs.Instance.HideLoading();
                    // With internet access the exception is reported to App Center Crashes and its
                    // message shown; without it, only the offline message is shown and nothing is
                    // reported.
                    if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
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
                    UserDialogs.Instance.HideLoading();
                    CanSave = true;
                }
            }
        }

        private async void Delete()
        {
            try
            {
                // Saving is disabled from before the confirmation dialog, and the finally block
                // restores it even if the user declines.
                CanSave = false;
                if (await UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmDeleteGroup, AppResources.StringConfirm, AppResources.StringYes, AppResources.StringNo))
                {
                    UserDialogs.Instance.ShowLoading();
                    if (await StorageClient.DeleteAsync(_group))
                    {
                        await NavigationService.GoBackAsync(new NavigationParameters
                        {
                            { "Reload", true }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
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
                UserDialogs.Instance.HideLoading();
                CanSave = true;
            }
        }

        private void SetSelection(CustomerGroupItemViewModel groupItemViewModel)
        {
            // Toggle first, then read Selected to decide whether to add or remove.
            groupItemViewModel.SetSelection();
            
            if (!groupItemViewModel.Selected)
            {
                // Removes by CustomerId, so every entry for that customer goes, including a
                // CustomerGroupItem that came with the loaded group rather than this view model.
                _selectedCustomers.RemoveAll(c => c.CustomerId == groupItemViewModel.CustomerId);
            }
            else
            {
                _selectedCustomers.Add(groupItemViewModel);
            }

            StringSelected = $"{AppResources.StringSelected} ({_selectedCustomers.Count()})";
            CheckDetailsFilled();
        }

        private void FluidSearch()
        {
            // Example: typing "a" (one character) does nothing unless everything is loaded or
            // Selected is on; "ab" runs Search. A null SearchText gives a null length, which
            // compares as false.
            if (_loadedAll || Selected || SearchText?.Trim().Length > 1)
            {
                Search();
            }
        }

        private void Search()
        {
            // A call arriving while a search is running is dropped, not queued.
            if (Searching)
            {
                return;
            }
            else
            {
                _ = Task.Delay(10);
                Searching = true;
            }

            CanNavigate = false;

            // Before everything is loaded the list is rebuilt from scratch on each search.
            if (!_loadedAll)
            {
                Customers.Clear();
            }

            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                //Load
                if (!_loadedAll)
                {
                    // A customer is kept only if it passes every active filter; Active means
                    // checkout's local date is within the last 365 days, so a checkout 400 days
                    // ago fails. Text matching is a case-insensitive contains on user name or
                    // mobile number.
                    foreach (var customer in _customerList.Where(c => (!Selected || _selectedCustomers.Any(d => d.CustomerId == c.Id))
                        && (!Active || c.CheckOut.ToLocalTime().Date >= DateTime.Now.AddDays(-365).Date)
                        && (!Male || (c.Gender ?? string.Empty) == "Male")
                        && (!Female || (c.Gender ?? string.Empty) == "Female")
                        && (c.UserName?.ToUpper().Contains(SearchText?.ToUpper()) == true
                            || c.MobileNumber?.ToUpper().Contains(SearchText?.ToUpper()) == true)))
                    {
                        // Null gender is stored as "Female"; the second argument marks the item
                        // selected if the customer is already in _selectedCustomers.
                        Customers.Add(new CustomerGroupItemViewModel(new CustomerGroupItem()
                        {
                            Active = customer.CheckOut.ToLocalTime().Date >= DateTime.Now.AddDays(-365).Date,
                            Gender = customer.Gender ?? "Female",
                            CustomerId = customer.Id,
                            MobileNumber = customer.MobileNumber,
                            Name = customer.UserName
                        },
                        _selectedCustomers.Any(d => d.CustomerId == customer.Id)));
                    }
                }
                else
                {
                    // Nothing is added or removed here; items that fail a filter are only hidden,
                    // using the values stored on each item.
                    foreach (var customer in Customers)
                    {
                        customer.Hidden = 
                            (Selected && !_selectedCustomers.Any(d => d.CustomerId == customer.CustomerId)) ||
                            (Active && !customer.Active) ||
                            (Male && customer.Gender != "Male") ||
                            (Female && customer.Gender != "Female") ||
                            !(customer.Name?.ToUpper().Contains(SearchText?.ToUpper()) == true
                            || customer.MobileNumber?.ToUpper().Contains(SearchText?.ToUpper()) == true);
                    }
                }
            }
            else
            {
                if(!_loadedAll)
                {
                    // Same filters as above without the text condition, so an empty search lists
                    // every customer that passes the flags.
                    foreach (var customer in _customerList.Where(c => 
                        (!Selected || _selectedCustomers.Any(d => d.CustomerId == c.Id))
                        && (!Active || c.CheckOut.ToLocalTime().Date >= DateTime.Now.AddDays(-365).Date)
                        && (!Male || (c.Gender ?? string.Empty) == "Male") 
                        && (!Female || (c.Gender ?? string.Empty) == "Female")))
                    {
                        Customers.Add(new CustomerGroupItemViewModel(new CustomerGroupItem()
                        {
                            Active = customer.CheckOut.ToLocalTime().Date >= DateTime.Now.AddDays(-365).Date,
                            Gender = customer.Gender ?? "Female",
                            CustomerId = customer.Id,
                            MobileNumber = customer.MobileNumber,
                            Name = customer.UserName
                        },
                        _selectedCustomers.Any(d => d.CustomerId == customer.Id)));
                    }
                }
                else
                {
                    foreach (var customer in Customers)
                    {
                        customer.Hidden =
                            (Selected && !_selectedCustomers.Any(d => d.CustomerId == customer.CustomerId)) ||
                            (Active && !customer.Active) ||   
                            (Male && customer.Gender != "Male") ||
                            (Female && customer.Gender != "Female");
                    }
                }
            }

            // Example: with 50 customers and no filter excluding any, 50 items are added and
            // _loadedAll becomes true; a pass that adds 20 leaves it false.
            _loadedAll = _loadedAll || _customerList.Count() == Customers.Count;

            StringSelected = $"{AppResources.StringSelected} ({_selectedCustomers.Count()})";

            Searching = false;
            CanNavigate = true;

            // The rebuilt list may have changed which items are selected, so IsDetailsFilled is
            // recomputed.
            CheckDetailsFilled();
        }

        private void CheckDetailsFilled()
        {
            // Checks the displayed items' Selected flags, not _selectedCustomers, so it depends on
            // which customers the last search loaded.
            IsDetailsFilled = !string.IsNullOrWhiteSpace(Name) && Customers.Any(c => c.Selected);
        }
    }
}
