/*
 * A tablet overview page shown without a navigation bar; each time it appears it refreshes its
 * view model's counters and hands it a callback that clears the page's date-range selection.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class OverviewPageTablet : ContentPage
    {
        public OverviewPageTablet()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = this.BindingContext as OverviewPageViewModel;
            if (vm != null)
            {
                // The first appearance only marks the view model initialized, so counters refresh
                // only on later returns to the page.
                if (vm.Initialized) vm.RefreshCounters();
                else vm.Initialized = true;
                // The callback is reassigned on every appearance and marshals to the main thread
                // because it changes the control.
                vm.ClearDateRange = () => Device.BeginInvokeOnMainThread(() =>
                {
                    daterange.SelectedDates.Clear();
                    // Forces a redraw so the cleared selection shows at once.
                    daterange.ForceRedraw();
                });
            }

        }
    }
}
