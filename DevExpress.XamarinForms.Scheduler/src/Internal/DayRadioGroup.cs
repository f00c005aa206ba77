/*
 * Stack layout whose tap and focus handlers write the chosen daily recurrence type into the view
 * model held in its binding context.
 */
namespace DevExpress.XamarinForms.Scheduler.Internal
{
    public partial class DayRadioGroup : global::Xamarin.Forms.StackLayout
    {
        public DailyRecurrenceViewModel ViewModel
        {
            // Throws on a binding context of another type; a null context returns null, and the
            // handlers then throw.
            get { return (DailyRecurrenceViewModel)this.BindingContext; }
        }

        public DayRadioGroup()
        {
            this.InitializeComponent();
        }

        void EveryDayItemTapped(object sender, System.EventArgs args)
        {
            ViewModel.DayRepeat = DailyRecurrenceType.EveryDay;
        }

        void EveryWeekdayItemTapped(object sender, System.EventArgs args)
        {
            ViewModel.DayRepeat = DailyRecurrenceType.EveryWeekday;
        }

        /// <summary>
        /// Focusing the repeat-every input also selects the every-day option.
        /// </summary>
        void RepeatEveryFocused(object sender, Xamarin.Forms.FocusEventArgs args)
        {
            ViewModel.DayRepeat = DailyRecurrenceType.EveryDay;
        }
    }
}
