/*
 * Code-behind for a month scheduler page that passes a tap on the calendar to the bound
 * reservations view model as a selected date.
 */
using System;
using DevExpress.XamarinForms.Scheduler;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationsMonthPage : ContentPage
    {
        public ReservationsMonthPage()
        {
            InitializeComponent();
        }

        private async void MonthView_Tap(object sender, SchedulerGestureEventArgs e)
        {
            ReservationsPageViewModel vm = (ReservationsPageViewModel)BindingContext;
            if (vm != null)
            {
                // When the tap carries no interval, the current date and time is passed instead of
                // an interval start.
                await vm.DateSelected(e.IntervalInfo?.Start ?? DateTime.Now);
            }
        }
    }
}
