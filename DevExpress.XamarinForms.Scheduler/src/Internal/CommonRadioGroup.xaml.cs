/*
 * Maps each ending-option choice to a RecurrenceRange value and writes it to EndAfterType on the
 * RecurrenceEndingViewModel taken from BindingContext, so that context must be set before any
 * handler runs.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DevExpress.XamarinForms.Scheduler.Internal
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommonRadioGroup : StackLayout
	{
		/// <summary>
		/// A direct cast, so a BindingContext of another type throws InvalidCastException.
		/// </summary>
		public RecurrenceEndingViewModel ViewModel { get { return (RecurrenceEndingViewModel)BindingContext; } }
		public CommonRadioGroup()
		{
			InitializeComponent();
		}

		void OnNeverSelected(object sender, EventArgs args)
		{
			ViewModel.EndAfterType = RecurrenceRange.NoEndDate;
		}
		void OnEndByOccurrenceSelected(object sender, EventArgs e) {
			ViewModel.EndAfterType = RecurrenceRange.OccurrenceCount;
		}
		void OnEndByDateSelected(object sender, EventArgs e)
		{
			ViewModel.EndAfterType = RecurrenceRange.EndByDate;
		}
		/// <summary>
		/// Focusing the count editor also selects its option without a radio click.
		/// </summary>
		void OccurrenceCountEditFocused(object sender, FocusEventArgs e) {
			ViewModel.EndAfterType = RecurrenceRange.OccurrenceCount;
		}
		void EndByDateEditFocused(object sender, FocusEventArgs e)
		{
			ViewModel.EndAfterType = RecurrenceRange.EndByDate;
		}
		void OnEndDateSelected(object sender, EventArgs args) {
		}
	}
}
