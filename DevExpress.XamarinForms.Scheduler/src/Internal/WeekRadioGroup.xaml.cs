/*
 * A stack layout built from XAML that exposes its binding context with a specific type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Scheduler.Internal {
    public partial class WeekRadioGroup : StackLayout {
        /// <summary>
        /// The explicit cast throws for other types and passes null through.
        /// </summary>
        public WeeklyRecurrenceViewModel WeekModel { get { return (WeeklyRecurrenceViewModel)BindingContext; } }
        public WeekRadioGroup() {
            InitializeComponent();
        }
    }
}
