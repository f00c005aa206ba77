/*
 * Code-behind for a Xamarin.Forms page that, each time it appears, gives its view model a callback
 * which empties the date-range control's selection on the UI thread.
 */
using System;
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsExpensePage : ContentPage
    {
        public ReportsExpensePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // A null BindingContext skips the wiring, but a context of another type makes this
            // cast throw.
            ReportsExpensePageViewModel vm = (ReportsExpensePageViewModel)BindingContext;
            if (vm != null)
            {
                vm.ClearDateRange = new Action(() =>
                {
                    // Posting to the main thread lets the view model call the action from any
                    // thread.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        daterange.SelectedDates.Clear();
                        daterange.ForceRedraw();

                        return;
                    });
                });
            }
        }
    }
}
