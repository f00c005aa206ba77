/*
 * Code-behind for a statement page. Each time the page appears, it gives its
 * StatementPageViewModel a callback that clears the date-range calendar's selection on the main
 * thread.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SydaRel.Infopoint.Mobile.Views.Reports
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StatementPage : ContentPage
	{
		public StatementPage()
		{
			InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// With any other binding context, no callback is set.
			if (BindingContext is StatementPageViewModel viewModel)
			{
				// Lets the view model clear the selected dates of the calendar
				viewModel.ClearDateRange = () =>
				{
					// Queuing on the main thread lets the view model call the callback from any
					// thread.
					Device.BeginInvokeOnMainThread(() => { 
						daterange.SelectedDates.Clear(); 
						daterange.ForceRedraw(); 
					});
				};
			}
    	}
	}
}
