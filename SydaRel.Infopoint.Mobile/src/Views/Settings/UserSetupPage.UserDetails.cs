/*
 * Builds the user-details form of the user setup page in code, with every control bound by
 * property name to UserSetupPageViewModel. The bindings set no source, so they resolve against the
 * binding context the page hands down, and nameof only supplies path strings.
 * CreateUserDetailsView lays out the form vertically and uses two helpers for horizontal rows:
 * sign-in checkboxes that raise a view-model command when toggled, and labelled switches. Which
 * controls are visible or editable is decided by view-model flags, not by the page.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using System;
using System.Windows.Input;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;


namespace SydaRel.Infopoint.Mobile.Views.Settings
{
	public partial class UserSetupPage : ContentPage
	{
		/// <summary>
		/// Returns one vertical StackLayout whose children appear in the order listed at the end.
		/// The helper rows are created here, so each call builds a fresh set of controls and
		/// bindings.
		/// </summary>
		private View CreateUserDetailsView()
		{
			var backButton = new Button { Text = "Back" };
			backButton.SetBinding(Button.CommandProperty, nameof(UserSetupPageViewModel.CommandGoBack));

			var signInMethodDescription = new Label();
			signInMethodDescription.SetBinding(Label.TextProperty, nameof(UserSetupPageViewModel.SignInMethodDescription));

			var useEmailId = CreateSignInMethodOption("Email", nameof(UserSetupPageViewModel.UseEmailId));
			var useMobileNo = CreateSignInMethodOption("Mobile number", nameof(UserSetupPageViewModel.UseMobileNo));

			var signInMethodSection = new StackLayout
			{
				Children = { signInMethodDescription, useEmailId, useMobileNo }
			};
			// Both sign-in checkboxes and their description sit inside this section, so all of
			// them disappear together when CanChangeIdType is false.
			signInMethodSection.SetBinding(VisualElement.IsVisibleProperty, nameof(UserSetupPageViewModel.CanChangeIdType));

			var emailMandatory = new Label { Text = "*" };
			// The asterisk follows the email entry in a horizontal row and shows only while
			// EmailMandatory is true.
			emailMandatory.SetBinding(VisualElement.IsVisibleProperty, nameof(UserSetupPageViewModel.EmailMandatory));

			var emailId = new Entry { Placeholder = "Email", Keyboard = Keyboard.Email };
			emailId.SetBinding(VisualElement.IsEnabledProperty, nameof(UserSetupPageViewModel.EmailIdEnabled));
			emailId.SetBinding(Entry.TextProperty, nameof(UserSetupPageViewModel.EmailId));

			var firstName = new Entry { Placeholder = "First name" };
			firstName.SetBinding(Entry.TextProperty, nameof(UserSetupPageViewModel.FirstName));

			var lastName = new Entry { Placeholder = "Last name" };
			lastName.SetBinding(Entry.TextProperty, nameof(UserSetupPageViewModel.LastName));

			var jobTitle = new Entry { Placeholder = "Job title" };
			jobTitle.SetBinding(Entry.TextProperty, nameof(UserSetupPageViewModel.JobTitle));

			var phoneValidation = new TextValidationBehavior();
			// The regex is bound rather than fixed, so the view model can change the phone rule
			// while the form is open.
			phoneValidation.SetBinding(TextValidationBehavior.RegexPatternProperty, nameof(UserSetupPageViewModel.PhoneNumberValidationRegex));

			var mobileNumber = new Entry { Placeholder = "Mobile number", Keyboard = Keyboard.Telephone };
			mobileNumber.Behaviors.Add(phoneValidation);
			mobileNumber.SetBinding(VisualElement.IsEnabledProperty, nameof(UserSetupPageViewModel.MobileNumberEnabled));
			mobileNumber.SetBinding(Entry.TextProperty, nameof(UserSetupPageViewModel.MobileNumber));

			// This label's text comes only from the view model's message. The behavior's
			// validation result is not bound to it here.
			var phoneValidationError = new Label { TextColor = Color.Red };
			phoneValidationError.SetBinding(Label.TextProperty, nameof(UserSetupPageViewModel.PhoneNumberValidationErrorMessage));

			var posId = new Entry { Placeholder = "POS ID" };
			posId.SetBinding(Entry.TextProperty, nameof(UserSetupPageViewModel.POSId));

			var posPin = new Entry { Placeholder = "POS PIN", IsPassword = true };
			posPin.SetBinding(Entry.TextProperty, nameof(UserSetupPageViewModel.POSPin));

			// The picker lists every UserRoles value, and the chosen enum value is written to
			// SelectedRole as an object.
			var role = new Picker { Title = "Role", ItemsSource = Enum.GetValues(typeof(UserRoles)) };
			role.SetBinding(VisualElement.IsEnabledProperty, nameof(UserSetupPageViewModel.IsRoleChangable));
			role.SetBinding(Picker.SelectedItemProperty, nameof(UserSetupPageViewModel.SelectedRole));

			var technician = CreateSwitchRow("Technician", nameof(UserSetupPageViewModel.Technician));
			// The Technician row is created here rather than inline so its visibility can be bound
			// to IsAutomobile.
			technician.SetBinding(VisualElement.IsVisibleProperty, nameof(UserSetupPageViewModel.IsAutomobile));

			return new StackLayout
			{
				Children =
				{
					backButton,
					signInMethodSection,
					new StackLayout { Orientation = StackOrientation.Horizontal, Children = { emailId, emailMandatory } },
					firstName,
					lastName,
					jobTitle,
					mobileNumber,
					phoneValidationError,
					CreateSwitchRow("Active", nameof(UserSetupPageViewModel.Active)),
					CreateSwitchRow("Service staff", nameof(UserSetupPageViewModel.ServiceStaff)),
					posId,
					posPin,
					role,
					CreateSwitchRow("Global admin", nameof(UserSetupPageViewModel.GlobalAdmin)),
					CreateSwitchRow("Branch admin", nameof(UserSetupPageViewModel.BranchAdmin)),
					CreateSwitchRow("Operator", nameof(UserSetupPageViewModel.Operator)),
					technician
				}
			};
		}

		/// <summary>
		/// Each option gets its own behavior instance. The command runs on every CheckedChanged,
		/// both when a box is checked and when it is cleared, including changes that arrive through
		/// the IsChecked binding from the view model.
		/// </summary>
		private View CreateSignInMethodOption(string title, string path)
		{
			var changeSignInMethod = new EventToCommandBehavior { EventName = nameof(CheckBox.CheckedChanged) };
			changeSignInMethod.SetBinding(EventToCommandBehavior.CommandProperty, nameof(UserSetupPageViewModel.CommandOnChangeSignInMethod));

			var checkBox = new CheckBox();
			checkBox.Behaviors.Add(changeSignInMethod);
			checkBox.SetBinding(CheckBox.IsCheckedProperty, path);

			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { checkBox, new Label { Text = title, VerticalOptions = LayoutOptions.Center } }
			};
		}

		/// <summary>
		/// The label fills and expands, which pushes the switch to the right end of the row. The
		/// row is returned unbound, so callers can bind its visibility.
		/// </summary>
		private View CreateSwitchRow(string title, string path)
		{
			var toggle = new Switch();
			toggle.SetBinding(Switch.IsToggledProperty, path);

			return new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Children = { new Label { Text = title, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand }, toggle }
			};
		}
	}
}
