/*
 * Builds the plan setup page's benefit area in code. At construction it reads saved preferences to
 * assemble one default benefit form. It wraps that form in a PlanCreationViewModel along with the
 * current customer and a barcode command. A BenefitViewsView is bound to that model and placed in
 * BenefitContentView. A scanned barcode later writes its text into the model's Promocode.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SydaRel.Infopoint.Mobile.Triggers;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using System.Collections.ObjectModel;
using ZXing.Net.Mobile.Forms;
using SydaRel.Infopoint.Mobile.AppManager;
using SydaRel.Infopoint.Mobile.Services.API.AMCAPIService;
using SydaRel.Infopoint.Mobile.Helpers.Extensions;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AMCPlanSetupPage : ContentPage
	{
		/// <summary>
		/// Each item view stacks four entries bound two-way to text properties of its item, so
		/// edits flow back into the item.
		/// </summary>
		private static readonly DataTemplate BenefitTemplate = new DataTemplate(() =>
		{
			var description = new Entry();
			description.SetBinding(Entry.TextProperty, nameof(AMCBenefitViewModel.Description), BindingMode.TwoWay);

			var redemptions = new Entry();
			redemptions.SetBinding(Entry.TextProperty, nameof(AMCBenefitViewModel.RedemptionsText), BindingMode.TwoWay);

			var daysInBetween = new Entry();
			daysInBetween.SetBinding(Entry.TextProperty, nameof(AMCBenefitViewModel.DaysInBetweenText), BindingMode.TwoWay);

			var benefitValue = new Entry();
			benefitValue.SetBinding(Entry.TextProperty, nameof(AMCBenefitViewModel.BenefitValueText), BindingMode.TwoWay);

			return new StackLayout
			{
				Children = { description, redemptions, daysInBetween, benefitValue }
			};
		});

		public AMCPlanSetupPage()
		{
			// Must run before GenerateBenefitComponents, because that method writes into
			// BenefitContentView, which is created when the XAML loads.
			InitializeComponent();

			var setupViewModel = GenerateBenefitComponents();
			this.BindingContext = setupViewModel;
		}

		private PlanCreationViewModel GenerateBenefitComponents()
		{
			var benefitViewModels = CreateBenefitViewModels();

			var benefitViewsView = new BenefitViewsView
			{
				HorizontalOptions = LayoutOptions.FillAndExpand
			};

			var setupViewModel = new PlanCreationViewModel
			{
				BenefitViewModels = benefitViewModels,
				Customer = Customer.Current,
				BarcodeScannedCommand = new Command<string>(this.OnBarcodeScanned)
			};

			benefitViewsView.BindBenefitViewComponents(setupViewModel);

			BenefitContentView.Content = benefitViewsView;

			this.BindingContext = setupViewModel;

			return setupViewModel;
		}

		ObservableCollection<BenefitViewModelForm> CreateBenefitViewModels()
		{
			// 1. DaysInBetweenRule
			var byTime = $"{bool.Parse(Preferences.Get(PreferenceKeys.UseCustomDaysSelection, "False")).ToYesNo()}";
			var customDays = Preferences.Get(PreferenceKeys.CustomDays, null);

			// Missing keys default to "False"; any stored value other than "True" or "False"
			// (ignoring case) makes bool.Parse throw. For example, with the flag true and
			// CustomDays "3", the text becomes "Time Between Usage: 3", while a null CustomDays
			// leaves the text empty after the colon.
			var daysInBetweenRuleText = bool.Parse(Preferences.Get(PreferenceKeys.UseTimeBetweenUsage, "False"))
				? $"Time Between Usage: {customDays}"
				: $"By Specific Days: {byTime}";

			// The rule type is TimeUsageRule whichever text branch was chosen above.
			var daysInBetweenRuleViewModel
				= new DaysInBetweenRuleViewModel(DaysInBetweenRuleType.TimeUsageRule, daysInBetweenRuleText);

			// 2. SpecialDatesRuleViewModel
			var includeMernanceDateStr = bool.Parse(Preferences.Get(PreferenceKeys.IncludeMaincenanceDate, "False")).ToYesNo();
			var custom = Preferences.Get(PreferenceKeys.CustomSpecialDatesData, null);

			// Being a verbatim string, the text keeps the line break and the leading tabs of the
			// second line.
			var specialDatesRuleText = $@"Access Maintenance: {includeMernanceDateStr},
				Dates: {custom}";

			var specialDatesRuleViewModel
				= new SpecialDatesRuleViewModel(specialDatesRuleText);

			var benefitViewModels = new ObservableCollection<BenefitViewModelForm>
			{
				new BenefitViewModelForm()
				{
					Description = "unlimited usage",
					DaysInBetween = daysInBetweenRuleViewModel,
					SpecialDates = specialDatesRuleViewModel,

					// Benefits
					BenefitValueText = "N/A",
					RedemptionsText = "∞"
				}
			};

			return benefitViewModels;
		}

		private void OnBarcodeScanned(string message)
		{
			// The cast throws if the binding context has been replaced with another type.
			var setupViewModel = (PlanCreationViewModel)this.BindingContext;
			setupViewModel.Promocode = message;
		}
	}
}
