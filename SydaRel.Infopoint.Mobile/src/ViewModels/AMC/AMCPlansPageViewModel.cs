/*
 * Lists the AMC plans held in LocalSettings, filtered by the user's role and branch, the active
 * flag and a name search, and routes every plan action to AMCPlanSetupPage. Initialize decides
 * whether options are shown and runs Search once. After that, changing SearchText or
 * IncludedInactive reruns Search through the SetProperty callback, and Refresh reruns it after
 * awaiting GetAMCPlans. Edit, approve and view differ only in their navigation parameters: approve
 * adds "Approve" true and view adds "ReadOnly" true. Each command clears CanNavigate while its
 * navigation is awaited, and because all five observe it, they are all disabled until it ends.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.AMC;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.AMC
{
    public class AMCPlansPageViewModel : ViewModelBase
    {
        public DelegateCommand CommandNewAMCPlan { get; set; }
        public DelegateCommand<object> CommandEditAMCPlan { get; set; }
        public DelegateCommand<object> CommandApproveAMCPlan { get; set; }
        public DelegateCommand<object> CommandViewAMCPlan { get; set; }
        public DelegateCommand CommandRefresh { get; set; }

        private ObservableCollection<AMCPlanViewModel> _amcPlans = new ObservableCollection<AMCPlanViewModel>();
        private bool _showOptions;
        private bool _includedInactive;
        private bool _isRefreshing;
        private string _searchText;

        public AMCPlansPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            // Every command observes CanNavigate, so setting it false in any handler disables all
            // of them at once, which stops a second tap from starting another navigation.
            CommandNewAMCPlan = new DelegateCommand(NewAMCPlan).ObservesCanExecute(() => CanNavigate);
            CommandEditAMCPlan = new DelegateCommand<object>(EditAMCPlan).ObservesCanExecute(() => CanNavigate);
            CommandApproveAMCPlan = new DelegateCommand<object>(ApproveAMCPlan).ObservesCanExecute(() => CanNavigate);
            CommandViewAMCPlan = new DelegateCommand<object>(ViewAMCPlan).ObservesCanExecute(() => CanNavigate);
            CommandRefresh = new DelegateCommand(Refresh).ObservesCanExecute(() => CanNavigate);
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Options are shown to admins and to users whose role is AccountManager or
            // JobcardApprover. A null user yields false without the role checks being reached.
            ShowOptions = App.Admin || (LocalSettings.User != null && (LocalSettings.User.Role == UserRoles.AccountManager || LocalSettings.User.Role == UserRoles.JobcardApprover));

            // Search only reads LocalSettings; no fetch happens here.
            Search();

            base.Initialize(parameters);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // The list is fetched again only when the caller passes "Refresh" as true, for example
            // when coming back from the setup page.
            if (parameters.GetValue<bool>("Refresh"))
                Refresh();

            base.OnNavigatedTo(parameters);
        }

        public ObservableCollection<AMCPlanViewModel> AMCPlans
        {
            get => _amcPlans;
            set => SetProperty(ref _amcPlans, value);
        }

        public string SearchText
        {
            get => _searchText;
            // The third argument is the changed callback, so each edit that actually changes the
            // text rebuilds the list.
            set => SetProperty(ref _searchText, value, Search);
        }

        public bool ShowOptions
        {
            get => _showOptions;
            set => SetProperty(ref _showOptions, value);
        }

        public bool IncludedInactive
        {
            get => _includedInactive;
            set => SetProperty(ref _includedInactive, value, Search);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        private async void NewAMCPlan()
        {
            // No parameters are passed, so the setup page opens without an existing plan.
            CanNavigate = false;
            await NavigationService.NavigateAsync(nameof(AMCPlanSetupPage));
            CanNavigate = true;
        }

        private async void EditAMCPlan(object aMCPlan)
        {
            CanNavigate = false;
            // The command parameter must be an AMCPlan or the cast throws; a null parameter passes
            // the cast as null.
            await NavigationService.NavigateAsync(nameof(AMCPlanSetupPage), new NavigationParameters()
            {
                { "AMCPlan", (AMCPlan)aMCPlan }
            });
            CanNavigate = true;
        }

        private async void ApproveAMCPlan(object aMCPlan)
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync(nameof(AMCPlanSetupPage), new NavigationParameters()
            {
                { "AMCPlan", (AMCPlan)aMCPlan },
                { "Approve", true}
            });
            CanNavigate = true;
        }

        private async void ViewAMCPlan(object aMCPlan)
        {
            CanNavigate = false;
            await NavigationService.NavigateAsync(nameof(AMCPlanSetupPage), new NavigationParameters()
            {
                { "AMCPlan", (AMCPlan)aMCPlan },
                { "ReadOnly", true }
            });
            CanNavigate = true;
        }

        private List<AMCPlan> GetPlansBasedOnUser()
        {
            // With IncludedInactive set, all plans are kept; otherwise only plans with Active true
            // are kept.
            var plans = IncludedInactive ? LocalSettings.AMCPlans : LocalSettings.AMCPlans?.Where(a => a.Active)?.ToList();

            // Admins get the plans without any branch filtering.
            if (App.Admin)
                return plans;

            // A missing user returns null, which makes Search leave the current list untouched.
            if (LocalSettings.User is null)
                return null;

            // Account managers get the same set as admins. Any other role gets only plans whose
            // ApplicableBranches contain the current branch id, still honouring IncludedInactive.
            // For example, an active plan for branches 3 and 5 shows at branch 5 but not at branch
            // 4.
            return LocalSettings.User.Role != UserRoles.AccountManager ? (!IncludedInactive ? LocalSettings.AMCPlans?.Where(a => a.ApplicableBranches.Contains(App.Branch.BranchId) && a.Active)?.ToList() : LocalSettings.AMCPlans?.Where(a => a.ApplicableBranches.Contains(App.Branch.BranchId))?.ToList()) : plans;
        }

        private void Search()
        {
            var amcPlans = GetPlansBasedOnUser();

            // On null the bound list keeps its previous contents instead of being emptied.
            if (amcPlans is null)
                return;

            // The same collection instance is cleared and refilled, so the view's binding stays
            // attached.
            AMCPlans.Clear();
            // Blank text keeps the source order. Any other text keeps names containing it,
            // ignoring case through ToUpper, and sorts them by name, so "gold" matches both "Gold
            // Plus" and "Rose Gold".
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                foreach (var amcPlan in amcPlans)
                    AMCPlans.Add(new AMCPlanViewModel(amcPlan));
            }
            else
            {
                foreach (var amcPlan in amcPlans.Where(a => a.Name.ToUpper().Contains(SearchText?.ToUpper())).OrderBy(a => a.Name))
                    AMCPlans.Add(new AMCPlanViewModel(amcPlan));
            }
        }

        private async void Refresh()
        {
            // IsRefreshing stays true for the whole awaited fetch. Search runs only after the
            // fetch completes, so it reads what the fetch left behind.
            IsRefreshing = true;
            await GetAMCPlans();
            IsRefreshing = false;

            Search();
        }
    }
}
