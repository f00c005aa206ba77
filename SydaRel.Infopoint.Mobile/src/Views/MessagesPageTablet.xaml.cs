/*
 * Tablet messages page whose master pane stays open after navigation; it handles back presses
 * itself and initializes its view model whenever it appears.
 */
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using SydaRel.Infopoint.Mobile.Core;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MessagesPageTablet : MasterDetailPage, IMasterDetailPageOptions
    {
        public MessagesPageTablet()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prism reads this after navigating to keep the master pane shown.
        /// </summary>
        public bool IsPresentedAfterNavigation => true;

        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send<object>(LocalSettings.DummyObject, "MoveTaskToBack");
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not just the first, and is skipped when the binding
            // context is another type.
            if (BindingContext is MessagesPageViewModel vm)
            {
                vm.Initialize();
            }
        }
    }
}
