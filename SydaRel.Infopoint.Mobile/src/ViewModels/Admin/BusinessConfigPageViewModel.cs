/*
 * Lets an app admin edit one business's configuration: subscription and trial dates,
 * per-payment-method fees, the live, loyalty and locked flags, enabled modules and a branch limit.
 * The constructor builds the module list from the app configuration and copies the business's fee
 * methods, and Initialize then ticks the modules already enabled and loads dates and flags from
 * App.BusinessEntityConfiguration. Each command calls Save with its own update type, and Save
 * posts the whole current state, not only the edited part. On a non-null reply it replaces
 * App.BusinessEntityConfiguration. Choosing a payment method fills the fee fields from the
 * matching entry in _fees.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.ViewModels.Admin
{
    public class BusinessConfigPageViewModel : ViewModelBase
    {
		#region Private Variables
		private DateTime _trialStart;
		private DateTime _trialEnd;
		private DateTime _subscriptionStart;
		private DateTime _subscriptionEnd;
		private DateTime _currentDate;
		private FeeTypes _selectedFeeType;
		private int _maximumAllowedBranches;
		private string _feeValue;
		private string _feeConstant;
		private string _selectedPaymentMethod;
		private bool _feesPaidByCustomer;
		private bool _feeTypeFixed;
		private bool _feeTypePercent;
		private bool _feeTypeFree;
		private bool _live;
		private bool _loyalty;
		private bool _locked;
		/// <summary>
		/// Fee methods sent with every Save; UpdatePaymentMethod writes the edited fee into the
		/// matching entry of this list first.
		/// </summary>
		private readonly List<FeeMethod> _fees;
		private List<string> _paymentMethods;
		private ObservableCollection<AppModulesViewModel> _appModules;
		#endregion

		#region Constructor(s)
		public BusinessConfigPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
			_appModules = new ObservableCollection<AppModulesViewModel>();
			// Every command observes CanNavigate, so clearing it while one runs disables all of
			// them at once.
			CommandChangeSubscription = new DelegateCommand(ChangeSubscriptionByAppAdmin).ObservesCanExecute(() => CanNavigate);
			CommandExtendTrialPeriod = new DelegateCommand(ExtendTrialPeriodByAppAdmin).ObservesCanExecute(() => CanNavigate);
			CommandToggleCheckbox = new DelegateCommand<CheckBox>(ToggleCheckbox).ObservesCanExecute(() => CanNavigate);
			CommandUpdateAppModules = new DelegateCommand(UpdateAppModules).ObservesCanExecute(() => CanNavigate);
			CommandUpdatePaymentMethod = new DelegateCommand(UpdatePaymentMethod).ObservesCanExecute(() => CanNavigate);
			CommandUpdateBranchSetupLimit = new DelegateCommand(UpdateBranchSetupLimit).ObservesCanExecute(() => CanNavigate);
			// The null-conditionals give an empty list when no configuration or fee methods are
			// loaded, leaving PaymentMethods empty.
			_fees = App.BusinessEntityConfiguration?.FeeMethods?.ToList() ?? new List<FeeMethod>();
			// Payment methods are offered as enum names, and SelectedPaymentMethod is later
			// matched against c.PaymentMethod.ToString().
			PaymentMethods = _fees.Select(c => c.PaymentMethod.ToString()).ToList();
			// Modules are copied only when module information exists and has entries; IsChecked
			// stays false here and is set in Initialize.
			if (App.AppConfiguration.AppModulesInformation != null && App.AppConfiguration.AppModulesInformation.Modules.Any())
			{
				foreach (var module in App.AppConfiguration.AppModulesInformation.Modules)
				{
					AppModules.Add(new AppModulesViewModel
					{
						Key = module.Key,
						DisplayName = module.DisplayName,
						Description = module.Description,
						IsAvailableOnTrial = module.IsAvailableOnTrial
					});
				}
			}
		}
		#endregion

		#region Override Method(s)
		public override void Initialize(INavigationParameters parameters)
		{
			if (App.BusinessEntityConfiguration.EnabledModules != null)
			{
				foreach (var item in AppModules)
				{
					// A module is ticked when any enabled module has the same Key; if
					// EnabledModules is null, every module keeps the false set by the constructor.
					item.IsChecked = App.BusinessEntityConfiguration.EnabledModules.Any(x => x.Key == item.Key);
				}
			}
			// Setting this runs SetSelectedPaymentMethod through the SetProperty callback, loading
			// the Cash fee into the fee fields; without a Cash entry they stay empty.
			SelectedPaymentMethod = PaymentMethodTypes.Cash.ToString();
			// The trial start shown is the business's creation date.
			TrialStart = App.BusinessEntityConfiguration.CreatedDT;
			TrialEnd = App.BusinessEntityConfiguration.TrialEndDate;
			SubscriptionStart = App.BusinessEntityConfiguration.SubscriptionDate;
			SubscriptionEnd = App.BusinessEntityConfiguration.SubscriptionEndDate;
			Live = App.BusinessEntityConfiguration.Live;
			Loyalty = App.BusinessEntityConfiguration.Loyalty;
			Locked = App.BusinessEntityConfiguration.Locked;
			CurrentDate = DateTime.UtcNow;
			MaximumAllowedBranches = App.BusinessEntityConfiguration.MaximumAllowedBranches;
			base.Initialize(parameters);
		}
		#endregion
		#region Command(s)
		public DelegateCommand CommandChangeSubscription { get; set; }
		public DelegateCommand CommandUpdatePaymentMethod { get; set; }
		public DelegateCommand CommandExtendTrialPeriod { get; set; }
		public DelegateCommand CommandUpdateAppModules { get; set; }
		public DelegateCommand CommandUpdateBranchSetupLimit { get; set; }
		#endregion
		#region Public Method(s)
		public DelegateCommand<CheckBox> CommandToggleCheckbox { get; private set; }

		private void ToggleCheckbox(CheckBox checkBox)
		{
			if (checkBox != null)
			{
				checkBox.IsChecked = !checkBox.IsChecked;
			}
		}
		/// <summary>
		/// Save is async void, so it returns at its first await and this finally runs at once; Save
		/// clears and restores CanNavigate itself.
		/// </summary>
		private void UpdateAppModules()
		{
			try
			{
				CanNavigate = false;
				Save(AppAdminUpdateTypes.UpdateModules);
			}
			finally
			{
				CanNavigate = true;
			}
		}
		private async void ChangeSubscriptionByAppAdmin()
		{
			try
			{
				CanNavigate = false;
				// Rejects an end before the start, then an end equal to the start, e.g. start and
				// end both at 1 May midnight shows ErrorSubscriptionStartAndEnd and nothing is
				// saved.
				if (SubscriptionEnd < SubscriptionStart)
				{
					await UserDialogs.Instance.AlertAsync(AppMessages.ErrorSubscription, AppResources.StringError, AppResources.StringOK);
					return;
				}
				if (SubscriptionStart == SubscriptionEnd)
				{
					await UserDialogs.Instance.AlertAsync(AppMessages.ErrorSubscriptionStartAndEnd, AppResources.StringError, AppResources.StringOK);
					return;
				}
				Save(AppAdminUpdateTypes.UpdateSubscription);
			}
			finally
			{
				CanNavigate = true;
			}
		}
		private void ExtendTrialPeriodByAppAdmin()
		{
			try
			{
				CanNavigate = false;
				Save(AppAdminUpdateTypes.ExtendTrial);
			}
			finally
			{
				CanNavigate = true;
			}
		}
		/// <summary>
		/// Runs when FeeTypeFree changes. True zeroes both fee fields. False reloads the selected
		/// method, which sets FeeTypeFree back from the stored type. The callback fires only on a
		/// real change, so the calls end once the flag matches.
		/// </summary>
		private void SetFreeValue()
		{
			if (FeeTypeFree == true)
			{
				FeeValue = "0.0";
				FeeConstant = "0.0";
			}
			else
				SetSelectedPaymentMethod();
		}
		private void SetSelectedPaymentMethod()
		{
			// Matches by enum name; when nothing matches, the fee fields keep their previous
			// values.
			var method = _fees.FirstOrDefault(c => c.PaymentMethod.ToString() == SelectedPaymentMethod);
			if (method != null)
			{
				SelectedFeeType = method.Type;
				FeeTypeFixed = method.Type == FeeTypes.Fixed;
				FeeTypeFree = method.Type == FeeTypes.Free;
				FeeTypePercent = method.Type == FeeTypes.Percent;
				// Two-decimal text, e.g. a stored value of 2.5 shows as "2.50".
				FeeValue = method.Value.ToString("0.00");
				FeeConstant = method.Constant.ToString("0.00");
				FeesPaidByCustomer = method.PaidByCustomer;
			}
		}
		/// <summary>
		/// Only SelectedFeeType sets the stored type; the FeeTypeFixed, FeeTypePercent and
		/// FeeTypeFree flags are not read here.
		/// </summary>
		private void UpdatePaymentMethod()
		{
			try
			{
				CanNavigate = false;
				var method = _fees.FirstOrDefault(c => c.PaymentMethod.ToString() == SelectedPaymentMethod);
				if (method != null)
				{
					method.Type = SelectedFeeType;
					// decimal.TryParse uses the current culture, and empty or unparsable text
					// becomes 0, e.g. "abc" saves 0 and "1.5" saves 1.5 where the culture uses a
					// dot.
					method.Value = decimal.TryParse(FeeValue, out decimal value) ? value : 0M;
					method.Constant = decimal.TryParse(FeeConstant, out decimal constant) ? constant : 0M;
					method.PaidByCustomer = FeesPaidByCustomer;
				}
				// Save still runs when no method matched, sending _fees unchanged.
				Save(AppAdminUpdateTypes.UpdatePaymentMethod);
			}
			finally
			{
				CanNavigate = true;
			}
		}
		private void UpdateBranchSetupLimit()
		{
			try
			{
				CanNavigate = false;
				Save(AppAdminUpdateTypes.UpdateBranchSetupLimit);
			}
			finally
			{
				CanNavigate = true;
			}
		}
		/// <summary>
		/// async void, so callers cannot await it; every exception is caught here, and CanNavigate
		/// is restored in finally.
		/// </summary>
		private async void Save(AppAdminUpdateTypes updateType)
		{
			try
			{
				CanNavigate = false;
				UserDialogs.Instance.ShowLoading();
				// Dates are whole days: the subscription start is one minute past midnight and the
				// end is 23:59 of its date. E.g. end 10 March becomes 10 March 23:59 before
				// ToUniversalTime converts it from local time. TrialEndDate carries the extended
				// end only for ExtendTrial; other updates send the current UTC time. Only checked
				// modules are sent, without DisplayName.
				var entity = await this.ServiceClient.PostAsync<UpdateBusinessConfigRequest, BusinessEntity>(MethodOperations.API, "Post", "{0}/Business/UpdateBusinessConfigByAdmin", new UpdateBusinessConfigRequest
				{
					BusinessId = App.BusinessEntityConfiguration.Id,
					TrialEndDate = updateType.Equals(AppAdminUpdateTypes.ExtendTrial) ? TrialEnd.Date.AddDays(1).AddMinutes(-1).ToUniversalTime() : DateTime.UtcNow,
					SubscriptionStartDate = SubscriptionStart.Date.AddMinutes(1).ToUniversalTime(),
					SubscriptionEndDate = SubscriptionEnd.Date.AddDays(1).AddMinutes(-1).ToUniversalTime(),
					AppAdminUpdateType = updateType,
					Fees = _fees.ToList(),
					Live = Live,
					Locked = Locked,
					Loyalty = Loyalty,
					AppModules = AppModules.Where(c => c.IsChecked).Select(x => new AppModule { Key = x.Key, Description = x.Description, IsAvailableOnTrial = x.IsAvailableOnTrial }).ToList(),
					MaximumBranchesAllowed = MaximumAllowedBranches
				}, LocalSettings.DeviceInfo.Token);
				// The loader is hidden before any alert so the alert is not covered.
				UserDialogs.Instance.HideLoading();
				// A null reply leaves the configuration and fields as they are and shows no
				// message.
				if (entity != null)
				{
					App.BusinessEntityConfiguration = entity;
					// UpdateBranchSetupLimit has no case, so a successful branch limit change
					// shows no confirmation.
					switch (updateType)
					{
						case AppAdminUpdateTypes.UpdatePaymentMethod:
							await UserDialogs.Instance.AlertAsync(AppMessages.BusinessUpdated);
							break;
						case AppAdminUpdateTypes.ExtendTrial:
						case AppAdminUpdateTypes.UpdateSubscription:
							await UserDialogs.Instance.AlertAsync(updateType == AppAdminUpdateTypes.ExtendTrial ? AppMessages.TrialPeriodExtended : AppMessages.SubscriptionUpdate, AppResources.StringInfo, AppResources.StringOK);
							// Fields are reloaded from the reply so they show the stored dates,
							// not the day-rounded values that were sent.
							TrialEnd = App.BusinessEntityConfiguration.TrialEndDate;
							SubscriptionStart = App.BusinessEntityConfiguration.SubscriptionDate;
							SubscriptionEnd = App.BusinessEntityConfiguration.SubscriptionEndDate;
							break;
						case AppAdminUpdateTypes.UpdateModules:
							await UserDialogs.Instance.AlertAsync(AppMessages.AppModulesUpdated);
							break;
					}
				}
			}
			catch (Exception ex)
			{
				UserDialogs.Instance.HideLoading();
				// When online, the error goes to App Center and its message is shown; when
				// offline, only a no-internet alert appears.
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
				CanNavigate = true;
			}
		}
		#endregion
		#region Public Properties(s)
		public bool Live
		{ 
			get => _live;
			set => SetProperty(ref _live, value);
		}
		public bool Loyalty
		{
			get => _loyalty;
			set => SetProperty(ref _loyalty, value);
		}
		public bool Locked
		{
			get => _locked;
			set => SetProperty(ref _locked, value);
		}
		public DateTime TrialStart
		{
			get => _trialStart;
			set => SetProperty(ref _trialStart, value);
		}
		public DateTime TrialEnd
		{
			get => _trialEnd;
			set => SetProperty(ref _trialEnd, value);
		}
		public DateTime SubscriptionStart
		{
			get => _subscriptionStart;
			set => SetProperty(ref _subscriptionStart, value);
		}
		public DateTime SubscriptionEnd
		{
			get => _subscriptionEnd;
			set => SetProperty(ref _subscriptionEnd, value);
		}
		public ObservableCollection<AppModulesViewModel> AppModules
		{
			get => _appModules;
			set => SetProperty(ref _appModules, value);
		}
		public bool FeeTypeFixed
		{ 
			get => _feeTypeFixed;
			set => SetProperty(ref _feeTypeFixed, value);
		}
		public bool FeeTypePercent
		{ 
			get => _feeTypePercent;
			set => SetProperty(ref _feeTypePercent, value);
		}
		public bool FeeTypeFree
		{
			get => _feeTypeFree;
			// Changing this flag runs SetFreeValue after the new value is stored.
			set => SetProperty(ref _feeTypeFree, value, SetFreeValue);
		}
		public bool FeesPaidByCustomer
		{
			get => _feesPaidByCustomer;
			set => SetProperty(ref _feesPaidByCustomer, value);
		}
		public string SelectedPaymentMethod
		{
			get => _selectedPaymentMethod;
			// Selecting a payment method loads its stored fee into the fee fields.
			set => SetProperty(ref _selectedPaymentMethod, value, SetSelectedPaymentMethod);
		}
		public FeeTypes SelectedFeeType
		{
			get => _selectedFeeType;
			set => SetProperty(ref _selectedFeeType, value);
		}
		public string FeeValue
		{
			get => _feeValue;
			set => SetProperty(ref _feeValue, value);
		}
		public string FeeConstant
		{
			get => _feeConstant;
			set => SetProperty(ref _feeConstant, value);
		}
		public List<string> PaymentMethods
		{
			get => _paymentMethods;
			set => SetProperty(ref _paymentMethods, value);
		}
		public DateTime CurrentDate
		{
			get => _currentDate;
			set => SetProperty(ref _currentDate, value);
		}
		public int MaximumAllowedBranches
		{
			get => _maximumAllowedBranches;
			set => SetProperty(ref _maximumAllowedBranches, value);
		}
		#endregion
	}
}
