/*
 * Shows the text of one application log fetched from the server. The log name arrives in the
 * "SelectedLog" navigation parameter and becomes the page title. OnNavigatedTo then posts that
 * name to GetAppLogData and stores the returned text in LogText for binding. Failures are tracked
 * in App Center with an alert when online, or shown as an offline message otherwise.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Navigation;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    public class SystemLogPageViewModel : ViewModelBase
    {
		#region Private Variables
		private string _logText;
		#endregion
		#region Constructor(s)
		public SystemLogPageViewModel(INavigationService navigationService, IStorageClient storageClient, IServiceClient serviceClient)
			: base(navigationService, serviceClient, storageClient)
        {
        }
		#endregion

		#region Override Method(s)
		/// <summary>
		/// Runs on every navigation to the page, so the log is fetched again each time it is shown.
		/// </summary>
		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			Title = parameters.GetValue<string>("SelectedLog");
			// A missing or blank log name sends no request and leaves LogText unchanged.
			if (!string.IsNullOrWhiteSpace(Title))
			{
				await GetAppLogList(Title);
			}
			base.OnNavigatedTo(parameters);
		}
		public override void Initialize(INavigationParameters parameters)
		{
			// Sets the title early so it shows before OnNavigatedTo runs.
			Title = parameters.GetValue<string>("SelectedLog");
			base.Initialize(parameters);
		}
		#endregion

		#region Private Method(s)
		private async Task GetAppLogList(string logFile)
		{
			try
			{
				UserDialogs.Instance.ShowLoading();
				this.LogText = await ServiceClient.PostAsync<string, string>(MethodOperations.API, string.Empty, "{0}/Account/GetAppLogData", logFile, LocalSettings.DeviceInfo.Token);
			}
			catch (Exception ex)
			{
				UserDialogs.Instance.HideLoading();
				if (Connectivity.NetworkAccess == NetworkAccess.Internet)
				{
					Crashes.TrackError(ex);
					await UserDialogs.Instance.AlertAsync(ex.Message);
				}
				else
					await UserDialogs.Instance.AlertAsync(AppMessages.ErrorNoInternetAccess, AppResources.StringOffline, AppResources.StringOK);
			}
			finally
			{
				// Hides the loader on every path, including success, where nothing else does.
				UserDialogs.Instance.HideLoading();
			}
		}
		#endregion

		#region Public Properties(s)
		public string LogText
		{
			get => _logText;
			set => SetProperty(ref _logText, value);
		}
		#endregion
	}
}
