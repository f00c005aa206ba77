/*
 * Event data that pairs an appointment view model with its appointment item; both values are fixed
 * by the constructor because the setters are private.
 */
using System;

namespace DevExpress.XamarinForms.Scheduler.Internal {
	public class AppointmentInfoEventArgs : EventArgs {
		public AppointmentViewModel ViewModel { get; private set; }
		public AppointmentItem Item { get; private set; }

		public AppointmentInfoEventArgs(AppointmentViewModel viewModel, AppointmentItem item) {
			ViewModel = viewModel;
			Item = item;
		}
	}
}
