/*
 * Builds the add customer form in code, with each field bound by name to AddCustomerPageViewModel
 * and CreateEntry, CreateButton and CreateRadioButton making the repeated controls. Vehicle cards
 * are built from one template, and SetVehicleCommand points their buttons back at the page's view
 * model. UseCustomAddress switches between the single address field and the four custom-address
 * fields.
 */
using System.Linq;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AddCustomerPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is the customer form built in code, with the gender
        /// options drawn by the ring-and-dot radio template and each vehicle by the vehicle card
        /// template, whose edit and remove buttons run the view model's vehicle commands.
        /// </summary>
        private void InitializeComponent()
        {
            this.SetBinding(TitleProperty, nameof(AddCustomerPageViewModel.Title));

            var gender = new StackLayout { Orientation = StackOrientation.Horizontal };
            RadioButtonGroup.SetGroupName(gender, "Gender");
            gender.SetBinding(RadioButtonGroup.SelectedValueProperty, nameof(AddCustomerPageViewModel.Gender));
            gender.Children.Add(CreateRadioButton(AppResources.StringMale, "Male"));
            gender.Children.Add(CreateRadioButton(AppResources.StringFemale, "Female"));

            var dateOfBirth = new DatePicker();
            dateOfBirth.SetBinding(DatePicker.DateProperty, nameof(AddCustomerPageViewModel.DOB));

            var useCustomAddress = new Switch();
            useCustomAddress.SetBinding(Switch.IsToggledProperty, nameof(AddCustomerPageViewModel.UseCustomAddress));

            var address = CreateEntry(AppResources.StringAddress, nameof(AddCustomerPageViewModel.Address));
            address.SetBinding(IsVisibleProperty, new Binding(nameof(AddCustomerPageViewModel.UseCustomAddress), converter: new InvertedBoolConverter()));

            var customAddress = new StackLayout
            {
                Children =
                {
                    CreateEntry(AppResources.StringAddress, nameof(AddCustomerPageViewModel.AddressLine1)),
                    CreateEntry(AppResources.StringCity, nameof(AddCustomerPageViewModel.City)),
                    CreateEntry(AppResources.StringState, nameof(AddCustomerPageViewModel.State)),
                    CreateEntry(AppResources.StringPincode, nameof(AddCustomerPageViewModel.Pincode), Keyboard.Numeric)
                }
            };
            customAddress.SetBinding(IsVisibleProperty, nameof(AddCustomerPageViewModel.UseCustomAddress));

            var registration = CreateEntry(string.Empty, nameof(AddCustomerPageViewModel.RegistrationId));
            registration.SetBinding(Entry.PlaceholderProperty, nameof(AddCustomerPageViewModel.StringRegistration));
            var stateCode = CreateEntry(AppResources.StringStateCode, nameof(AddCustomerPageViewModel.StateCode));
            stateCode.SetBinding(IsVisibleProperty, nameof(AddCustomerPageViewModel.ShowStateCode));

            var vehicles = new StackLayout();
            var vehicleTemplate = CreateVehicleDetailTemplate();
            BindableLayout.SetItemTemplate(vehicles, new DataTemplate(() =>
            {
                var card = (StackLayout)vehicleTemplate.CreateContent();
                var buttons = card.Children.OfType<Button>().ToList();
                SetVehicleCommand(buttons[0], AppResources.StringEdit, nameof(AddCustomerPageViewModel.CommandEditVehicle));
                SetVehicleCommand(buttons[1], AppResources.StringRemove, nameof(AddCustomerPageViewModel.CommandDeleteVehicle));
                return card;
            }));
            vehicles.SetBinding(BindableLayout.ItemsSourceProperty, nameof(AddCustomerPageViewModel.Vehicles));

            var vehicleSection = new StackLayout
            {
                Children =
                {
                    new Label { Text = AppResources.StringVehicles, FontAttributes = FontAttributes.Bold },
                    vehicles,
                    CreateButton(AppResources.StringAddVehicle, nameof(AddCustomerPageViewModel.CommandAddVehicle), nameof(AddCustomerPageViewModel.CanAddVehicle))
                }
            };
            vehicleSection.SetBinding(IsVisibleProperty, nameof(AddCustomerPageViewModel.IsAutomobileBusiness));

            var scanLicence = CreateButton(AppResources.StringScanDL, nameof(AddCustomerPageViewModel.CommandScanDL), nameof(AddCustomerPageViewModel.IsUsBusiness));
            var save = new Button { Text = AppResources.StringSave };
            // Save runs from Clicked rather than as the button's command, whose CanExecute would
            // set IsEnabled and overwrite the IsDetailsFilled binding.
            save.Clicked += (sender, e) =>
            {
                var command = ((AddCustomerPageViewModel)BindingContext).CommandSave;
                if (command.CanExecute())
                {
                    command.Execute();
                }
            };
            save.SetBinding(IsEnabledProperty, nameof(AddCustomerPageViewModel.IsDetailsFilled));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10),
                    Children =
                    {
                        scanLicence,
                        CreateEntry(AppResources.StringFirstName, nameof(AddCustomerPageViewModel.FirstName)),
                        CreateEntry(AppResources.StringLastName, nameof(AddCustomerPageViewModel.LastName)),
                        new Label { Text = AppResources.StringGender },
                        gender,
                        new Label { Text = AppResources.StringDob },
                        dateOfBirth,
                        CreateEntry(AppResources.StringMobileNumber, nameof(AddCustomerPageViewModel.MobileNumber), Keyboard.Telephone),
                        CreateEntry(AppResources.StringEmail, nameof(AddCustomerPageViewModel.EmailId), Keyboard.Email),
                        new StackLayout { Orientation = StackOrientation.Horizontal, Children = { new Label { Text = AppResources.StringUseCustomAddress }, useCustomAddress } },
                        address,
                        customAddress,
                        CreateEntry(AppResources.StringCompanyName, nameof(AddCustomerPageViewModel.CompanyName)),
                        registration,
                        stateCode,
                        CreateEntry(AppResources.StringCustomerKey, nameof(AddCustomerPageViewModel.CustomerKey)),
                        vehicleSection,
                        save
                    }
                }
            };
        }

        private static RadioButton CreateRadioButton(string text, string value)
        {
            // Value is the string the gender group writes to Gender, either Male or Female.
            return new RadioButton
            {
                Content = text,
                Value = value,
                ControlTemplate = new ControlTemplate(CreateRadioButtonContent)
            };
        }

        private static Entry CreateEntry(string placeholder, string path, Keyboard keyboard = null)
        {
            // A null keyboard falls back to Keyboard.Default, so only the numeric, telephone and
            // email fields pass one.
            var entry = new Entry { Placeholder = placeholder, Keyboard = keyboard ?? Keyboard.Default };
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        private static Button CreateButton(string text, string commandPath, string visiblePath)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            button.SetBinding(IsVisibleProperty, visiblePath);
            return button;
        }

        private static void SetVehicleCommand(Button button, string text, string commandPath)
        {
            button.Text = text;
            // A card's binding context is its vehicle, so the command is read from the nearest
            // ancestor whose binding context is an AddCustomerPageViewModel.
            button.SetBinding(Button.CommandProperty, new Binding(commandPath,
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(AddCustomerPageViewModel))));
        }
    }
}
