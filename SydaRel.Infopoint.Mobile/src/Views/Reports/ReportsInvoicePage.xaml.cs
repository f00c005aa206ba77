/*
 * Code-behind for an invoice report page: it sets up the list's cells and shared option styling,
 * then on each appearance gives the bound view model a callback that clears the date range
 * control.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Forms;
using XamForms.Controls;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class ReportsInvoicePage : ContentPage
    {
        public ReportsInvoicePage()
        {
            InitializeComponent();
            InvoiceList.ItemTemplate = new DataTemplate(() => new InvoiceCellTemplate().LoadDataTemplate());
            AllOption.ControlTemplate = GSTOption.ControlTemplate = NonGSTOption.ControlTemplate = OptionTemplate;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A direct cast throws if the binding context is another type, while a null context
            // just skips wiring.
            var vm = (ReportsInvoicePageViewModel)this.BindingContext;
            if (vm != null)
            {
                vm.ClearDateRange = () =>
                {
                    // Selection and redraw touch the control, so they are queued onto the UI
                    // thread whichever thread calls the callback.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        daterange.SelectedDates.Clear();
                        daterange.ForceRedraw();
                    });
                };
            }
        }
    }
}
