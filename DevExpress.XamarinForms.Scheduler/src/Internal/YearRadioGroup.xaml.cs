/*
 * Yearly recurrence options panel: tapping an option or focusing one of its editors sets the
 * matching yearly repeat mode on the view model held as the binding context.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Scheduler.Internal {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YearRadioGroup : StackLayout {
        /// <summary>
        /// Each handler needs the binding context to be a YearlyRecurrenceViewModel, or this cast
        /// throws.
        /// </summary>
        public YearlyRecurrenceViewModel ViewModel => (YearlyRecurrenceViewModel)BindingContext;

        public YearRadioGroup() {
            InitializeComponent();
        }

        void InMonthTapped(object sender, EventArgs args) {
			ViewModel.YearRepeat = YearlyRecurrenceType.InMonth;
        }

        void InWeekTapped(object sender, EventArgs args) {
			ViewModel.YearRepeat = YearlyRecurrenceType.InWeek;
        }

        /// <summary>
        /// Focusing an editor also selects its option, matching the tap handlers.
        /// </summary>
        void InMonthEditorFocused(object sender, FocusEventArgs args) {
            ViewModel.YearRepeat = YearlyRecurrenceType.InMonth;
        }

        void InWeekEditorFocused(object sender, FocusEventArgs args) {
            ViewModel.YearRepeat = YearlyRecurrenceType.InWeek;
        }
    }
}
