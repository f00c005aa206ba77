/*
 * Lists the business's tiers from App.BusinessEntityConfiguration, ordered by PointsRangeStart and
 * optionally filtered by name, and opens TierSetupPage to add or edit one. The list is rebuilt on
 * every OnNavigatedTo, so changes saved on the setup page show on return.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Settings;
using Prism.Commands;
using Prism.Navigation;
using System.Collections.ObjectModel;
using System.Linq;

namespace SydaRel.Infopoint.Mobile.ViewModels.Settings
{
    public class TiersPageViewModel : ViewModelBase
    {
        string _searchText;
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Each change to SearchText reruns Search at once.
                SetProperty(ref _searchText, value, Search);
            }
        }
        public DelegateCommand CommandNewTier { get; set; }
        public DelegateCommand<Tier> CommandEditTier { get; set; }

        ObservableCollection<Tier> _tiers = new();
        public ObservableCollection<Tier> Tiers
        {
            get => _tiers;
            set
            {
                SetProperty(ref _tiers, value);
            }
        }

        public TiersPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient) : base(navigationService, serviceClient, storageClient)
        {
            CommandNewTier = new DelegateCommand(NewTier).ObservesCanExecute(() => CanNavigate);
            // Both commands follow CanNavigate, which is false while a navigation is in progress,
            // so repeated taps are ignored.
            CommandEditTier = new DelegateCommand<Tier>(EditTier).ObservesCanExecute(() => CanNavigate);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            Search();
            base.OnNavigatedTo(parameters);
        }

        async void NewTier()
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync(AppPages.TierSetupPage.ToString());
            CanNavigate = true;
        }
        async void EditTier(Tier Tier)
        {
            CanNavigate = false;
            // Passing the tier under AppNavigationParameters.Tier is what puts
            // TierSetupPageViewModel into edit mode; NewTier passes nothing.
            await NavigationService.NavigateAsync(AppPages.TierSetupPage.ToString(), new NavigationParameters() { { AppNavigationParameters.Tier, Tier } });
            CanNavigate = true;
        }
        void Search()
        {
            // Clears and refills the same collection instance instead of replacing it, so the
            // bound list updates in place.
            Tiers.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var result in App.BusinessEntityConfiguration.Tiers.OrderBy(c => c.PointsRangeStart))
                {
                    Tiers.Add(result);
                }
            }
            else
            {
                // Matches a substring case-insensitively by uppercasing both sides, e.g. "gol"
                // matches "Gold".
                foreach (var result in App.BusinessEntityConfiguration.Tiers.Where(c => c.Name.ToUpper().Contains(SearchText?.ToUpper())).OrderBy(c => c.PointsRangeStart))
                {
                    Tiers.Add(result);
                }
            }
        }
    }
}
