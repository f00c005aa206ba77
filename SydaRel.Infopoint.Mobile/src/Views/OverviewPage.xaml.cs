/*
 * Hides the navigation bar, sends back presses out as a message instead of popping the page, and
 * on each appearance either refreshes the bound view model's counters or marks it initialized,
 * then hands it a callback that clears the date range control.
 */
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class OverviewPage : ContentPage
    {
        public OverviewPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send(LocalSettings.DummyObject, "MoveTaskToBack");

            // Returning true marks the back press as handled, so the page stays.
            return true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var context = (OverviewPageViewModel)BindingContext;

            if (context != null)
            {
                // The first appearance only sets the flag, and later appearances refresh the
                // counters.
                if (context.Initialized)
                {
                    context.RefreshCounters();
                }
                else
                {
                    context.Initialized = true;
                }

                context.ClearDateRange = new System.Action(() =>
                {
                    // Running on the main thread lets the view model call this from any thread.
                    Device.BeginInvokeOnMainThread(() => 
                    {
                        daterange.SelectedDates.Clear();
                        daterange.ForceRedraw();
                    });
                });
            }
        }
    }
}
