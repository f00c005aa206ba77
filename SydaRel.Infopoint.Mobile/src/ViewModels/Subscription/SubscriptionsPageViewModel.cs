/*
 * Drives the subscription screen. Three flags switch between a details panel, a plan list and a
 * payment history, and each command shows exactly one of them. Plans and payment history are
 * fetched from the service when their panel opens. Paying takes several steps:
 * SubscribeSelectedPlan asks the server to initiate an order and hands it to IRazorPay. The
 * outcome comes back later as a "PaymentSuccess" or "PaymentError" MessagingCenter message,
 * subscribed in the constructor. ProcessPaymentSuccess then saves the payment on the server and
 * stores the returned SubscriptionEndDate. Finally it either leaves for the main page, when this
 * page was opened with IsSubscriptionEnded, or returns to the refreshed details panel.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Interfaces;
using SydaRel.Infopoint.Mobile.Resx;
using Prism.Commands;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Subscription
{
	public class SubscriptionsPageViewModel : Base.ViewModelBase
	{
		private bool _isLoading = false;

		public bool IsLoading { get { return _isLoading; } set { SetProperty(ref _isLoading, value); } }


		private bool _showSubscriptionDetails = false;

		public bool ShowSubscriptionDetails { get { return _showSubscriptionDetails; } set { SetProperty(ref _showSubscriptionDetails, value); } }

		private bool _showSubscriptionPlans = false;

		public bool ShowSubscriptionPlans { get { return _showSubscriptionPlans; } set { SetProperty(ref _showSubscriptionPlans, value); } }

		private bool _showPaymentHistory = false;

		public bool ShowPaymentHistory { get { return _showPaymentHistory; } set { SetProperty(ref _showPaymentHistory, value); } }

		/// <summary>
		/// Comes from the "IsSubscriptionEnded" navigation parameter and decides where a successful
		/// payment leads.
		/// </summary>
		private bool _isSubscriptionEnded = false;

		private string _subscriptionInfo;

		public string SubscriptionInfo { get { return _subscriptionInfo; } set { SetProperty(ref _subscriptionInfo, value); } }

		public DelegateCommand<SubscriptionPlanViewModel> CommandSubscribe { get; private set; }

		public DelegateCommand CommandViewPaymentHistory { get; private set; }

		public DelegateCommand CommandViewSubscriptionPlans { get; private set; }

		public DelegateCommand CommandClose { get; private set; }

		/// <summary>
		/// Holds the client-generated GUID sent as OrderId for the most recent subscribe attempt.
		/// </summary>
		public string ProcessingOrderId { get; set; }

		public ObservableCollection<SubscriptionPlanViewModel> SubscriptionPlans { get; set; } = new ObservableCollection<SubscriptionPlanViewModel>();

		public ObservableCollection<CustomerSubscriptionViewModel> CustomerSubscriptions { get; set; } = new ObservableCollection<CustomerSubscriptionViewModel>();

		/// <summary>
		/// Initializes a new instance of the <see cref="SubscriptionsPageViewModel"/> class.
		/// </summary>
		/// <param name="navigationService">Navigation service.</param>
		/// <param name="serviceClient">Service client.</param>
		/// <param name="storageClient">Storage client</param>
		/// <param name="razorPay">Razorpay interface instance</param>
		public SubscriptionsPageViewModel(INavigationService navigationService
			, IServiceClient serviceClient
			, IStorageClient storageClient
			, IRazorPay razorPay) : base(navigationService
				, serviceClient
				, storageClient)
		{
			this.CommandSubscribe = new DelegateCommand<SubscriptionPlanViewModel>(this.SubscribeSelectedPlan)
				.ObservesCanExecute(() => this.CanNavigate);

			this.CommandViewPaymentHistory = new DelegateCommand(this.ViewPaymentHistory)
				.ObservesCanExecute(() => this.CanNavigate);

			this.CommandViewSubscriptionPlans = new DelegateCommand(this.ViewSubscriptionPlans)
				.ObservesCanExecute(() => this.CanNavigate);

			this.CommandClose = new DelegateCommand(this.Close)
				.ObservesCanExecute(() => this.CanNavigate);

			// Subscriptions are keyed on the shared LocalSettings.DummyObject. Removing the old
			// one first lets a new instance replace the previous handler instead of adding a
			// second one. As a result, only the newest instance handles payment messages.
			MessagingCenter.Unsubscribe<object, Base.PaymentResult>(LocalSettings.DummyObject, "PaymentSuccess");
			MessagingCenter.Subscribe<object, Base.PaymentResult>(LocalSettings.DummyObject,
				"PaymentSuccess",
				(vm, paymentResult) =>
			   {
				   // The work is marshalled to the main thread, so dialogs and bound properties
				   // are updated from the UI thread.
				   Device.BeginInvokeOnMainThread(async () => await this.ProcessPaymentSuccess(paymentResult));
			   });

			MessagingCenter.Unsubscribe<object, string>(LocalSettings.DummyObject, "PaymentError");
			MessagingCenter.Subscribe<object, string>(LocalSettings.DummyObject,
				"PaymentError",
				(vm, error) =>
			   {
				   Device.BeginInvokeOnMainThread(async () =>
				   {
					   await UserDialogs.Instance.AlertAsync("Payment failed!");

				   });
			   });


			this._razorPay = razorPay;

			// The details panel is the one visible when the page opens.
			this.ShowSubscriptionDetails = true;

		}


		public override void Initialize(INavigationParameters parameters)
		{
			// Prism's GetValue returns false when the key is absent, which is the case when this
			// page is opened from anywhere but the ended-subscription page.
			_isSubscriptionEnded = parameters.GetValue<bool>("IsSubscriptionEnded");
			base.Initialize(parameters);
		}
		private async void ViewPaymentHistory()
		{
			this.ShowPaymentHistory = true;
			this.ShowSubscriptionDetails = this.ShowSubscriptionPlans = false;
			try
			{
				UserDialogs.Instance.ShowLoading();
				var response = await ServiceClient.GetAsync<ServiceResponse< 
					System.Collections.Generic.List<CustomerSubscription>>>(
					"{0}/Subscription/GetSubscriptionPayments?businessId=" + App.BusinessEntityConfiguration.BusinessId,
					LocalSettings.DeviceInfo.Token);
				this.CustomerSubscriptions.Clear();
				// Payments are listed newest first by PaymentDT. Each one is copied into a view
				// model before UpdateData derives its display fields from the inherited values.
				foreach (var line in response.Data.OrderByDescending(x=>x.PaymentDT))
				{
					var info = new CustomerSubscriptionViewModel();
					line.Copy(info);
					info.UpdateData();
					this.CustomerSubscriptions.Add(info);
				}
				UserDialogs.Instance.HideLoading();

			}
			catch (Exception ex)
			{
				// A failure is only reported to App Center, and the loading indicator is hidden.
				// The list stays as far as it was filled, which may be empty.
				Crashes.TrackError(ex);
				UserDialogs.Instance.HideLoading();
			}
           
		}

		private async void ViewSubscriptionPlans()
		{
			this.ShowSubscriptionPlans = true;
			this.ShowPaymentHistory = this.ShowSubscriptionDetails = false;

			await this.ShowAvailableSubscriptionPlans();
		}

		private void Close()
		{
			this.ShowSubscriptionDetails = true;
			this.ShowPaymentHistory = this.ShowSubscriptionPlans = false;
			// SubscriptionInfo is recomputed, so an end date updated by a payment shows
			// immediately.
			this.ShowSubscriptionDetail();
		}

		private async Task ProcessPaymentSuccess(Base.PaymentResult paymentResult)
		{
			try
			{
				UserDialogs.Instance.ShowLoading();

				// The order, payment and signature ids from the payment result are sent with the
				// business id, the user name as customer id and the current UTC time.
				var request = new SubscriptionPaymentSaveRequest
				{
					PaymentData = new RazorpayPaymentData
					{
						OrderId = paymentResult.OrderId,
						PaymentId = paymentResult.PaymentId,
						Signature = paymentResult.Signature
					},
					BusinessId = App.BusinessEntityConfiguration.BusinessId,
					CustomerId = LocalSettings.User.UserName,
					PaymentDT = System.DateTime.UtcNow
				};
				var response = await this.ServiceClient.PostAsync<SubscriptionPaymentSaveRequest,
					SubscriptionPaymentSaveResponse>(MethodOperations.Create,
					"POST",
					"{0}/Subscription/SaveSubscriptionPayment", request,
					LocalSettings.DeviceInfo.Token);
				// The renewed end date is written to the shared configuration, where
				// ShowSubscriptionDetail and the rest of the app read it.
				App.BusinessEntityConfiguration.SubscriptionEndDate = response.Business.SubscriptionEndDate;
				await UserDialogs.Instance.AlertAsync("Payment Succeeded!");

				// Opened from the ended page, the user goes to the overview for the device idiom:
				// an absolute, stack-resetting URI on phone and tablet, a relative path on
				// desktop. Otherwise Close returns to the details panel.
				if (this._isSubscriptionEnded)
				{
                    if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                    {
                       await NavigationService.NavigateAsync("/MainPage?selectedTab=OverviewPage");
                    }
                    else if (DeviceInfo.Idiom == DeviceIdiom.Tablet)
                    {
                       await NavigationService.NavigateAsync("/MainPageTablet?selectedTab=OverviewPageTablet");
                    }
                    else if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
                    {
                       await NavigationService.NavigateAsync("MainNavPage/OverviewPageTablet");
                    }
				}
				else
				{
					Close();
				}
			}
			catch (Exception ex)
			{
				// Errors here, including a failed save, are only tracked and no alert is shown.
				// The finally block always hides the loading indicator.
				Crashes.TrackError(ex);
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
		}

		private async void SubscribeSelectedPlan(SubscriptionPlanViewModel selectedPlan)
		{
			// Desktop users get an alert and leave before any loading indicator or server call.
			if (DeviceInfo.Idiom == DeviceIdiom.Desktop)
			{
				await UserDialogs.Instance.AlertAsync("Please use android or iOS verion of infopoint to make subscription payments.", "Info", "OK");
				return;
			}
			try
			{
				UserDialogs.Instance.ShowLoading();
				// A new GUID is made for each attempt and sent to the server as the order id.
				var orderId = Guid.NewGuid().ToString();
				ProcessingOrderId = orderId;
				var request = new SubscriptionInitiateRequest
				{
					Plan = selectedPlan,
					OrderId = orderId,
					BusinessId = App.BusinessEntityConfiguration.BusinessId
				};
				var response = await ServiceClient.PostAsync<SubscriptionInitiateRequest, SubscriptionInitiateResponse>(
					MethodOperations.Create,
					"POST",
					"{0}/Subscription/InitiateSubscriptionPayment",
					request,
					LocalSettings.DeviceInfo.Token);
				// The first branch's contact phone and email are passed on. Empty strings are used
				// when there are no branches or the values are null.
				var location = App.BusinessEntityConfiguration.BranchLocations.FirstOrDefault();
				var phoneNumber = location?.ContactPhoneNumber ?? string.Empty;
				var emailId = location?.ContactEmailId ?? string.Empty;
				//Call razorpay
				this._razorPay.ProcessPayment(response.PaymentAccessKey,
					response.Response.Id,
					App.BusinessEntityConfiguration.CompanyName,
					phoneNumber,
					emailId,
					"INR",
					(int)response.TransactionValue);
			}
			catch (Exception ex)
			{
				Crashes.TrackError(ex);
			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			try
			{
				// ShowSubscriptionDetail is synchronous, so the indicator only brackets that
				// computation.
				UserDialogs.Instance.ShowLoading();

				this.ShowSubscriptionDetail();

			}
			finally
			{
				UserDialogs.Instance.HideLoading();
			}

			base.OnNavigatedTo(parameters);
		}

		private void ShowSubscriptionDetail()
        {
			var dt = App.BusinessEntityConfiguration.SubscriptionEndDate;
			// A default end date means no paid subscription exists, so the trial end date is
			// reported instead. Either date is compared with UtcNow to pick the "ended" or "ends"
			// message and is shown as a local short date. For example, a TrialEndDate one day in
			// the past gives TrialEndedMessage.
			if (dt == new DateTime())
            {
				if (App.BusinessEntityConfiguration.TrialEndDate < DateTime.UtcNow)
				{
					SubscriptionInfo = string.Format(AppMessages.TrialEndedMessage,
					App.BusinessEntityConfiguration.TrialEndDate.ToLocalTime().ToShortDateString());
				}
                else
                {
					SubscriptionInfo = string.Format(AppMessages.TrialEndsMessage,
						App.BusinessEntityConfiguration.TrialEndDate.ToLocalTime().ToShortDateString());
				}

				
            }
			else
            {
				if (App.BusinessEntityConfiguration.SubscriptionEndDate < DateTime.UtcNow)
				{
					SubscriptionInfo = string.Format(AppMessages.SubscriptionEndedMessage,
						App.BusinessEntityConfiguration.SubscriptionEndDate.ToLocalTime().ToShortDateString());
				}
				else
				{
					SubscriptionInfo = string.Format(AppMessages.SubscriptionEndsMessage,
						App.BusinessEntityConfiguration.SubscriptionEndDate.ToLocalTime().ToShortDateString());
				}
			}
		}


		private async Task ShowAvailableSubscriptionPlans()
		{
			try
			{
				UserDialogs.Instance.ShowLoading();

				// The list is cleared before the request, so a failed request leaves it empty.
				// Exceptions are not caught here; the finally block only hides the indicator.
				SubscriptionPlans.Clear();
				var response = await ServiceClient.GetAsync<ServiceResponse<
					System.Collections.Generic.List<SubscriptionPlan>>>(
					"{0}/Subscription/GetAvailablePlans", LocalSettings.DeviceInfo.Token);
				foreach (var line in response.Data)
				{
					var result = new SubscriptionPlanViewModel();
					line.Copy(result);
					this.SubscriptionPlans.Add(result);
				}
			}
			finally
			{
				UserDialogs.Instance.HideLoading();

			}
		}

		private readonly IRazorPay _razorPay;
	}

	public class SubscriptionPlanViewModel : SubscriptionPlan
	{
		public SubscriptionPlanViewModel()
		{
		}
	}


	/// <summary>
	/// Adds display fields that UpdateData derives from the inherited payment data.
	/// </summary>
	public class CustomerSubscriptionViewModel : CustomerSubscription
    {
		public Color Status { get; set; }
		public string PaymentDate { get; set; }
		public string Amount { get; set; }

		public void UpdateData()
        {
			// A failed payment shows in red with an amount of 0. Any other payment shows in dark
			// green with PaymentAmount. "C2" uses the current culture's currency format, so 499
			// becomes 499.00 with that culture's symbol.
			this.Status = base.PaymentStatus == PaymentStatuses.Failed ? Color.Red : Color.DarkGreen;			
			this.PaymentDate = base.PaymentDT.GetLocalDateString();
			this.Amount = base.PaymentStatus == PaymentStatuses.Failed ? (0).ToString("C2") : base.PaymentAmount.ToString("C2");
		}
    }
}
