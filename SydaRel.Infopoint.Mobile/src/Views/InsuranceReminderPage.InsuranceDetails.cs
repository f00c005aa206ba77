/*
 * Builds the insurance detail section as one vertical stack of controls, all bound by path to the
 * page's current BindingContext rather than to fixed objects. Read-only labels show values from
 * the Pass and VehicleDetails objects, while the switch, checkbox and date picker also write back.
 * The Mask value chooses which of two mobile number labels is shown, and IsFourWheeler shows or
 * hides the vehicle number.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
	public partial class InsuranceReminderPage : ContentPage
	{
		private View CreateInsuranceDetailsView()
		{
			var userNameLabel = new Label();
			userNameLabel.SetBinding(Label.TextProperty, "Pass.UserName");

			var mobileNumberLabel = new Label();
			mobileNumberLabel.SetBinding(Label.TextProperty, "Pass.MobileNumber");
			// While Mask is true this trigger forces the plain number hidden; once Mask turns
			// false the setter is undone and the label shows again.
			var hideWhenMasked = new DataTrigger(typeof(Label)) { Binding = new Binding(nameof(InsuranceDetailViewModel.Mask)), Value = true };
			hideWhenMasked.Setters.Add(new Setter { Property = IsVisibleProperty, Value = false });
			mobileNumberLabel.Triggers.Add(hideWhenMasked);

			// IsToggled binds two-way by default, so flipping the switch writes Mask back, which
			// in turn drives both the trigger above and the masked label below.
			var maskSwitch = new Switch();
			maskSwitch.SetBinding(Switch.IsToggledProperty, nameof(InsuranceDetailViewModel.Mask));

			var maskedMobileNumberLabel = new Label();
			// Visibility and text share the Mask binding, so the masked number appears only while
			// the switch is on; the plain number above is hidden while it is on.
			maskedMobileNumberLabel.SetBinding(IsVisibleProperty, nameof(InsuranceDetailViewModel.Mask));
			maskedMobileNumberLabel.SetBinding(Label.TextProperty, nameof(InsuranceDetailViewModel.MaskedMobileNumber));

			var modelLabel = new Label();
			modelLabel.SetBinding(Label.TextProperty, "VehicleDetails.Model");

			var colorLabel = new Label();
			colorLabel.SetBinding(Label.TextProperty, "VehicleDetails.Color");

			var fourWheelerCheckBox = new CheckBox();
			// IsChecked binds two-way by default, so ticking the box updates IsFourWheeler and
			// with it the vehicle number's visibility.
			fourWheelerCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(InsuranceDetailViewModel.IsFourWheeler));

			var vehicleNumberLabel = new Label();
			vehicleNumberLabel.SetBinding(IsVisibleProperty, nameof(InsuranceDetailViewModel.IsFourWheeler));
			vehicleNumberLabel.SetBinding(Label.TextProperty, "VehicleDetails.Number");

			var fuelTypeLabel = new Label();
			fuelTypeLabel.SetBinding(Label.TextProperty, "VehicleDetails.FuelType");

			var policyNumberLabel = new Label();
			policyNumberLabel.SetBinding(Label.TextProperty, "VehicleDetails.VehicleInsuranceDetails.PolicyNumber");

			var expiryDatePicker = new DatePicker();
			// Date binds two-way by default, so a date picked here is pushed back along this
			// nested path.
			expiryDatePicker.SetBinding(DatePicker.DateProperty, "VehicleDetails.VehicleInsuranceDetails.ExpiryDate");

			var companyLabel = new Label();
			companyLabel.SetBinding(Label.TextProperty, "VehicleDetails.VehicleInsuranceDetails.Company");

			var customerIdLabel = new Label();
			customerIdLabel.SetBinding(Label.TextProperty, "Pass.CustomerId");

			// Children are listed in display order, top to bottom.
			return new StackLayout
			{
				Children =
				{
					userNameLabel,
					mobileNumberLabel,
					maskSwitch,
					maskedMobileNumberLabel,
					modelLabel,
					colorLabel,
					fourWheelerCheckBox,
					vehicleNumberLabel,
					fuelTypeLabel,
					policyNumberLabel,
					expiryDatePicker,
					companyLabel,
					customerIdLabel
				}
			};
		}
	}
}
