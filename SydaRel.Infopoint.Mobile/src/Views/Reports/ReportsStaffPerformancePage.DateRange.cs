using SydaRel.Infopoint.Mobile.ViewModels.Reports;

using System;

using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
	public partial class ReportsStaffPerformancePage : ContentPage
	{
		public ReportsStaffPerformancePage()
		{
			InitializeComponent();

			// Every range change goes through this handler, which casts BindingContext each time,
			// so the page needs its view model set before the first selection.
			daterange.SelectedRangeChanged += (sender, e) =>
			{
				DateTime? startDate = e.StartDate;
				DateTime? endDate = e.EndDate;

				// When no start or end date arrives, the applied dates stay unchanged, but the
				// calendar still collapses and RemoveDay still runs.
				if (startDate != null && endDate != null)
				{
					((ReportsStaffPerformancePageViewModel)BindingContext).CommandCloseDateSelector?.Execute();
					DateTime start = (DateTime)startDate;
					DateTime end = (DateTime)endDate;
					((ReportsStaffPerformancePageViewModel)BindingContext).DateApplied(start, end);
				}

				// Collapsing only applies when the calendar is currently expanded.
				if (daterange.Visibility == XamForms.Controls.CalendarVisibility.Expanded)
				{
					daterange?.CollapseCalendar();
				}

				((ReportsStaffPerformancePageViewModel)BindingContext).RemoveDay();
			};
		}
	}
}
