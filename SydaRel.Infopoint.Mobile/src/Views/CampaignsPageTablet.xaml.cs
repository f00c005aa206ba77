/*
 * Tablet master-detail page for campaigns: the back button posts a "MoveTaskToBack" message rather
 * than navigating, and appearing initializes the bound view model when a type-wide flag says it
 * hasn't been.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampaignsPageTablet : MasterDetailPage, IMasterDetailPageOptions
    {
        public CampaignsPageTablet()
        {
            this.InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send<object>(LocalSettings.DummyObject, "MoveTaskToBack");
            // Returning true marks the press as handled, so the page isn't popped.
            return true;
        }

        protected override void OnAppearing()
        {

            var vm = BindingContext as CampaignsPageViewModel;
            if (vm != null)
            {
                // Initialized is read on the type, so it is shared by every instance.
                if (CampaignsPageViewModel.Initialized == false)
                {
                    vm.Init();
                }
            }
            base.OnAppearing();
        }

        /// <summary>
        /// Keeps the master pane open after each navigation.
        /// </summary>
        public bool IsPresentedAfterNavigation { get => true; }
    }
}
