/*
 * Backs the screen shown when a subscription or free trial has lapsed. It shows a greeting, a
 * message telling an ended trial apart from an ended paid subscription, and commands to renew, log
 * out or open the contact page. The message is chosen once in Initialize, while the greeting is
 * rebuilt from LocalSettings.User on every OnNavigatedTo. All three commands observe CanNavigate,
 * but none of these handlers changes that flag.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using System;

namespace SydaRel.Infopoint.Mobile.ViewModels.Subscription
{
	public class SubscriptionEndedPageViewModel : Base.ViewModelBase
	{
		private string _message;

		public string Message { get { return _message; } set { SetProperty(ref _message, value); } }

		private string _welcome;

		public string Welcome { get { return _welcome; } set { SetProperty(ref _welcome, value); } }

		public DelegateCommand CommandLogout { get; private set; }

		public DelegateCommand CommandRenew { get; private set; }

		public DelegateCommand CommandShowWebPage { get; private set; }

		public SubscriptionEndedPageViewModel(INavigationService navigationService
			, IServiceClient serviceClient
			, IStorageClient storageClient) : base(navigationService
				, serviceClient
				, storageClient)
		{
			this.CommandLogout = new DelegateCommand(this.Logout).ObservesCanExecute(() => this.CanNavigate);

			this.CommandRenew = new DelegateCommand(this.RenewSubscription).ObservesCanExecute(() => this.CanNavigate);

			this.CommandShowWebPage = new DelegateCommand(this.ShowWebPage).ObservesCanExecute(() => this.CanNavigate);
		}

		public override void Initialize(INavigationParameters parameters)
		{
			this.SubscriptionCheck();

			base.Initialize(parameters);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// Rebuilt on each arrival, so the greeting follows whichever user is currently stored.
			Welcome = AppResources.StringHello + " " + LocalSettings.User.FirstName + "!";

			base.OnNavigatedTo(parameters);
		}



		private void SubscriptionCheck()
		{
			// Message stays unset when no user or configuration is loaded, or when App.Admin is
			// true.
			if (LocalSettings.User != null && App.BusinessEntityConfiguration != null && !App.Admin)
			{
				// A default DateTime means no subscription date was ever recorded, so the period
				// that ended is treated as the free trial.
				if (App.BusinessEntityConfiguration.SubscriptionDate == new DateTime())
				{
					this.Message = AppResources.TitleFreeTrialEnded;
				}
                else
                {
					this.Message = AppResources.TitleSubscriptionEnded;
				}
				
			}
		}
		public async void RenewSubscription()
        {
            NavigationParameters navigationParameters = new NavigationParameters();
            // This flag makes SubscriptionsPageViewModel go to the main page after a successful
            // payment instead of returning to its details panel. The leading slash resets the
            // navigation stack.
            navigationParameters.Add("IsSubscriptionEnded", true);
            await NavigationService.NavigateAsync("/SubscriptionsPage", navigationParameters);
		}


		public async void Logout()
		{
			if (await Acr.UserDialogs.UserDialogs.Instance.ConfirmAsync(AppMessages.ConfirmLogout,
				AppResources.StringLogout,
				AppResources.StringOK,
				AppResources.StringCancel))
			{
				// Runs only after the user confirms. The stored device information and the saved
				// "Login" entry are removed before the hub and messaging connections are closed.
				Utils.DeleteSecure<SydaRel.Infopoint.Base.Struct.DeviceInformation>();
				await this.StorageClient.DeleteLocalGenericAsync("Login");

				await Utils.DisconnectFromActionHub();

				await Utils.DisconnectFromMessaging();


				LocalSettings.DeviceInfo = null;
				LocalSettings.User = null;
				// These static flags are shared across instances. Resetting them stops those view
				// models from counting as initialized after the next login.
				CustomersPageViewModel.Initialized = false;
				CampaignsPageViewModel.Initialized = false;

				
				// The absolute URI replaces the whole navigation stack with the login page.
				await this.NavigationService.NavigateAsync("/LoginNavPage/LoginPage");
			}
		}

		public async void ShowWebPage()
		{

			var navigationParameters = new NavigationParameters();
			// ShowWebsitePage receives the current country code, the "contactus" detail type and a
			// request to show a close button.
			navigationParameters.Add("SelectedCountry", LocalSettings.CountryCode);
			navigationParameters.Add("DetailType", "contactus");
			navigationParameters.Add("ShowCloseButton", true);

			await NavigationService.NavigateAsync("ShowWebsitePage", navigationParameters);
		}

		
	}
}
