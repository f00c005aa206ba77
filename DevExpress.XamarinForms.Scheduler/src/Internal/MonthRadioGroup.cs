/*
 * Tap and focus handlers switch the bound monthly recurrence view model between the day-number and
 * day-of-week options, so either row can select its mode.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Scheduler.Internal {
    public partial class MonthRadioGroup : StackLayout {
        public MonthlyRecurrenceViewModel ViewModel {
            // A BindingContext of another type throws InvalidCastException here, and a null
            // context makes every handler throw.
            get { return (MonthlyRecurrenceViewModel)BindingContext; }
        }

        public MonthRadioGroup() {
            InitializeComponent();
        }

        void OnDayNumberItemTapped(object sender, System.EventArgs args) {
            ViewModel.MonthRecurrenceType = MonthlyRecurrenceType.OnDayNumber;
        }

        void OnDayOfWeekItemTapped(object sender, System.EventArgs args) {
            ViewModel.MonthRecurrenceType = MonthlyRecurrenceType.OnDayOfWeek;
        }

        /// <summary>
        /// Focusing an editor also selects its option, so editing a field switches the mode.
        /// </summary>
        void OnDayNumberEditFocused(object sender, FocusEventArgs args){
            ViewModel.MonthRecurrenceType = MonthlyRecurrenceType.OnDayNumber;
        }

        void OnDayOfWeekEditFocused(object sender, FocusEventArgs args){
            ViewModel.MonthRecurrenceType = MonthlyRecurrenceType.OnDayOfWeek;
        }
    }
}
