/*
 * Runs the service reminder search for this page. The search button is hidden and disabled while a
 * query runs. A query goes to the view model only when at least one of the plate, phone or name
 * fields is not the empty string, and either no search has finished yet or more than a second has
 * passed since the last one. On success, the first result's profile picture is adjusted and the
 * results become the grid's binding context.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Language;
using SydaRel.Infopoint.Mobile.Base;
using Prism.Services;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Mobile.Views.Customers 
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ServiceReminderPage : ContentPage
	{
		public ServiceReminderPage()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Time of day when the last search returned; zero means no search has finished yet.
		/// </summary>
		TimeSpan PreviousTime;

		private async void OnSearchclicked(object sender, EventArgs e)
		{
			btnSearch.IsEnabled = false;
			btnSearch.IsVisible = false;

			if (SearchPlateNumber.Text != string.Empty || SearchPhoneNumber.Text != string.Empty || SearchName.Text != string.Empty)
			{
				var currentTime = DateTime.Now.TimeOfDay;
				// If the previous search ended at 10:00:00.5 and it is now 10:00:01.2, span is 0.7
				// seconds, so no search is sent.
				TimeSpan span = currentTime.Subtract(PreviousTime);
				if (PreviousTime == TimeSpan.Zero || span.TotalSeconds > 1)
				{
					var response = await ViewModel.GetServiceRemindersBySearch(SearchPlateNumber.Text, SearchPhoneNumber.Text, SearchName.Text);
					PreviousTime = DateTime.Now.TimeOfDay;
					if (response != null && response.Result)
					{
						if (response.Data.Any())
						{
							var p = System.Uri.IsWellFormedUriString(response.Data[0].Details.ProfilePicture, UriKind.Absolute);
							// A null picture becomes empty, an absolute URL is kept, and a
							// relative path becomes a download link on the launch server; only the
							// first item is changed.
							if (response.Data[0].Details.ProfilePicture == null || response.Data[0].Details.ProfilePicture == string.Empty)
							{
								response.Data[0].Details.ProfilePicture = string.Empty;
							}
							else if (!p)
							{
								response.Data[0].Details.ProfilePicture = string.Format("{0}{1}&output=.jpg", Settings.LaunchQRServerUrl + "/Files/DownloadProfilePicture?filePath=", response.Data[0].Details.ProfilePicture);
							}
						}


						// After a successful search the button stays hidden until the page appears
						// again.
						gridReminders.BindingContext = response.Data;
						
					}
					else
					{
						btnSearch.IsVisible = true;
						btnSearch.IsEnabled = true;
						await Global._pageService.DisplayAlertAsync(Labels.FailedToFetch, Labels.ErrorOccured, Labels.okCaption);
					}
				}
			}

			else
			{
				btnSearch.IsVisible = true;
				btnSearch.IsEnabled = true;
				return;
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true stops the default back navigation after going to the start page.
			App.Current.StartPage();
			return true;
		}

		private void ContentPage_Appearing(object sender, System.EventArgs e)
		{
			btnSearch.IsVisible = true;
			btnSearch.IsEnabled = true;
		}
	}
}
