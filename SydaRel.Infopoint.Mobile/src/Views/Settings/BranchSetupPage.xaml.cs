/*
 * Builds the branch settings screen in code as one scrolling vertical form. Every input is bound
 * by property name to BranchSetupPageViewModel, so values come from and go back to whatever object
 * is the page's BindingContext. Two static helpers make the repeated text-field and
 * labelled-toggle rows. The vehicle, service-location and odometer controls show only while
 * IsAutomobile is true, and the tax controls only while IsUSBusiness is true.
 */
using System;
using System.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class BranchSetupPage : ContentPage
    {
        /// <summary>
        /// Both fields are assigned only inside CreateBranchSetupContent and stay null until it has
        /// run.
        /// </summary>
        private StackLayout JobTypes;
        private StackLayout InventoryItems;

        /// <summary>
        /// Each call builds a new control tree and puts new, empty layouts into JobTypes and
        /// InventoryItems, so the fields always point at the latest tree.
        /// </summary>
        private View CreateBranchSetupContent()
        {
            var backButton = new Button { Text = "Back" };
            backButton.SetBinding(Button.CommandProperty, nameof(BranchSetupPageViewModel.CommandGoBack));

            var registrationLabel = new Label();
            registrationLabel.SetBinding(Label.TextProperty, nameof(BranchSetupPageViewModel.StringRegistration));

            var regIdLengthEntry = CreateEntry("Registration id length", nameof(BranchSetupPageViewModel.RegIdLength));
            // The numeric keyboard changes only the on-screen keys. Text is still a string, and
            // the binding converts it to RegIdLength's type.
            regIdLengthEntry.Keyboard = Keyboard.Numeric;

            var vehicleSection = new StackLayout();
            // Hiding this container hides the picker, the checkboxes and the edit switch together,
            // and their bindings stay in place.
            vehicleSection.SetBinding(VisualElement.IsVisibleProperty, nameof(BranchSetupPageViewModel.IsAutomobile));

            // The list holds every VehicleTypes value in declaration order. A SelectedVehicleType
            // value that is not in this list shows no selection.
            var vehicleTypePicker = new Picker
            {
                Title = "Vehicle type",
                ItemsSource = Enum.GetValues(typeof(VehicleTypes)).Cast<VehicleTypes>().ToList()
            };
            vehicleTypePicker.SetBinding(Picker.SelectedItemProperty, nameof(BranchSetupPageViewModel.SelectedVehicleType));

            // The two checkboxes bind to separate properties, so nothing here stops both or
            // neither from being checked.
            var fourWheelerCheckBox = new CheckBox();
            fourWheelerCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(BranchSetupPageViewModel.FourWheeler));

            var twoWheelerCheckBox = new CheckBox();
            twoWheelerCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(BranchSetupPageViewModel.TwoWheeler));

            vehicleSection.Children.Add(CreateSwitchRow("Can edit vehicle type", nameof(BranchSetupPageViewModel.CanEditVehicleType)));
            vehicleSection.Children.Add(vehicleTypePicker);
            vehicleSection.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { fourWheelerCheckBox, new Label { Text = "4 Wheeler", VerticalOptions = LayoutOptions.Center } }
            });
            vehicleSection.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { twoWheelerCheckBox, new Label { Text = "2 Wheeler", VerticalOptions = LayoutOptions.Center } }
            });

            var serviceLocationsSection = new StackLayout();
            // This binds the same IsAutomobile flag again, so this section shows and hides in step
            // with the vehicle section.
            serviceLocationsSection.SetBinding(VisualElement.IsVisibleProperty, nameof(BranchSetupPageViewModel.IsAutomobile));
            serviceLocationsSection.Children.Add(CreateSwitchRow("Fetch service locations", nameof(BranchSetupPageViewModel.FetchServiceLocations)));

            // These layouts are added empty to the form below. Keeping them in fields lets them be
            // reached after this method returns.
            JobTypes = new StackLayout();
            InventoryItems = new StackLayout();

            var odometerRow = CreateSwitchRow("Odometer mandatory", nameof(BranchSetupPageViewModel.IsOdometerMandatory));
            // Visibility is bound on the whole row, so the label and its switch hide together.
            odometerRow.SetBinding(VisualElement.IsVisibleProperty, nameof(BranchSetupPageViewModel.IsAutomobile));

            // The label has fixed text and is bound to the same flag as the tax entry, so the two
            // appear together.
            var usBusinessLabel = new Label { Text = "Tax percent" };
            usBusinessLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(BranchSetupPageViewModel.IsUSBusiness));

            var taxPercentEntry = CreateEntry("Tax percent", nameof(BranchSetupPageViewModel.TaxPercent));
            taxPercentEntry.Keyboard = Keyboard.Numeric;
            taxPercentEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(BranchSetupPageViewModel.IsUSBusiness));

            // The order of Children is the top-to-bottom order on screen. The ScrollView keeps
            // fields below the screen edge reachable.
            return new ScrollView
            {
                Content = new StackLayout
                {
                    Padding = new Thickness(10),
                    Children =
                    {
                        backButton,
                        CreateEntry("Branch name", nameof(BranchSetupPageViewModel.BranchName)),
                        CreateEntry("Original address", nameof(BranchSetupPageViewModel.OriginalAddress)),
                        CreateEntry("Branch address", nameof(BranchSetupPageViewModel.BranchAddress)),
                        registrationLabel,
                        CreateSwitchRow("Show registration id", nameof(BranchSetupPageViewModel.ShowGSTIN)),
                        CreateEntry("Registration id", nameof(BranchSetupPageViewModel.RegistrationId)),
                        regIdLengthEntry,
                        CreateSwitchRow("Validate registration id", nameof(BranchSetupPageViewModel.ValidateRegId)),
                        CreateEntry("Validation regex", nameof(BranchSetupPageViewModel.ValidationRegex)),
                        CreateEntry("Validation error", nameof(BranchSetupPageViewModel.ValidationError)),
                        CreateSwitchRow("Show state code", nameof(BranchSetupPageViewModel.ShowStateCode)),
                        CreateEntry("State code", nameof(BranchSetupPageViewModel.StateCode)),
                        vehicleSection,
                        serviceLocationsSection,
                        JobTypes,
                        InventoryItems,
                        odometerRow,
                        CreateSwitchRow("Send automatic messages", nameof(BranchSetupPageViewModel.SendAutomaticMessage)),
                        usBusinessLabel,
                        taxPercentEntry,
                        CreateSwitchRow("Corporate", nameof(BranchSetupPageViewModel.Corporate)),
                        CreateEntry("Beneficiary name", nameof(BranchSetupPageViewModel.BeneficiaryName))
                    }
                }
            };
        }

        /// <summary>
        /// The placeholder shows only while the text is empty. Entry.Text binds two-way by default,
        /// so typing writes back to the named property.
        /// </summary>
        private static Entry CreateEntry(string placeholder, string path)
        {
            var entry = new Entry { Placeholder = placeholder };
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        /// <summary>
        /// The label fills the spare width, which pushes the switch to the right edge of the row.
        /// Switch.IsToggled binds two-way by default.
        /// </summary>
        private static StackLayout CreateSwitchRow(string text, string path)
        {
            var toggle = new Switch();
            toggle.SetBinding(Switch.IsToggledProperty, path);

            return new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label { Text = text, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand },
                    toggle
                }
            };
        }
    }
}
