/*
 * Declares vehicle-related bindable properties on the add-customer page and builds the template
 * that displays one vehicle. Each bindable property pairs a static BindableProperty with a wrapper
 * that reads and writes through GetValue and SetValue, so bindings and code share one stored
 * value. The template factory builds a fresh control tree per item and binds each control to that
 * item's VehicleDetailViewModel, so two-way edits flow back into the view model while flags such
 * as IsFourWheeler and IsInsuranceAvailable show or hide whole sections.
 */
using System.IO;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCustomerPage : ContentPage
    {
        #region Bindings

        #region IsVehicleNumberCorrect

        /// <summary>
        /// The change callback writes the new value back through the wrapper; the cast uses as, so
        /// a non-string value arrives as null.
        /// </summary>
        public static readonly BindableProperty IsVehicleNumberCorrectProperty =
            BindableProperty.Create(
                nameof(IsVehicleNumberCorrect),
                typeof(string),
                typeof(AddCustomerPage),
                propertyChanged: (s, o, n) => (s as AddCustomerPage).IsVehicleNumberCorrect = n as string);

        /// <summary>
        /// Typed as string, so bindings supply text; it reads null until set because Create is
        /// given no default value.
        /// </summary>
        public string IsVehicleNumberCorrect
        {
            get => GetValue(IsVehicleNumberCorrectProperty) as string;
            set => SetValue(IsVehicleNumberCorrectProperty, value);
        }

        #endregion


        #region VehicleNumber

        public static readonly BindableProperty VehicleNumberProperty =
            BindableProperty.Create(
                nameof(VehicleNumber),
                typeof(string),
                typeof(AddCustomerPage),
                propertyChanged: (s, o, n) => (s as AddCustomerPage).VehicleNumber = n as string);

        public string VehicleNumber
        {
            get => GetValue(VehicleNumberProperty) as string;
            set => SetValue(VehicleNumberProperty, value);
        }

        #endregion


        #region VehicleNumberTextChangeCommand

        /// <summary>
        /// As with the string properties, a value that is not a Command is turned into null by the
        /// as cast in the callback.
        /// </summary>
        public static readonly BindableProperty VehicleNumberTextChangeCommandProperty =
            BindableProperty.Create(
                nameof(VehicleNumberTextChangeCommand),
                typeof(Command),
                typeof(AddCustomerPage),
                propertyChanged: (e, o, n) => (e as AddCustomerPage).VehicleNumberTextChangeCommand = n as Command);

        public Command VehicleNumberTextChangeCommand
        {
            get => GetValue(VehicleNumberTextChangeCommandProperty) as Command;
            set => SetValue(VehicleNumberTextChangeCommandProperty, value);
        }

        #endregion

        #endregion

        #region Vehicle detail template

        /// <summary>
        /// Static and using no page state; the lambda runs once per displayed item, so rows never
        /// share controls.
        /// </summary>
        private static DataTemplate CreateVehicleDetailTemplate()
        {
            return new DataTemplate(() =>
            {
                var numberEntry = new Entry();
                // TwoWay pushes typed text back into the item's Number, not just from it.
                numberEntry.SetBinding(Entry.TextProperty, nameof(VehicleDetailViewModel.Number), BindingMode.TwoWay);

                var fourWheelerView = new StackLayout();
                // The whole fuel-type section is shown only while IsFourWheeler is true.
                fourWheelerView.SetBinding(VisualElement.IsVisibleProperty, nameof(VehicleDetailViewModel.IsFourWheeler));

                var fuelTypeEntry = new Entry();
                fuelTypeEntry.SetBinding(Entry.TextProperty, nameof(VehicleDetailViewModel.FuelType), BindingMode.TwoWay);
                fourWheelerView.Children.Add(fuelTypeEntry);

                var fourWheelerIndicator = new Label();
                // Bound to IsEnabled rather than IsVisible, so this label stays on screen and only
                // its enabled state follows IsFourWheeler.
                fourWheelerIndicator.SetBinding(VisualElement.IsEnabledProperty, nameof(VehicleDetailViewModel.IsFourWheeler));

                var makeEntry = new Entry();
                makeEntry.SetBinding(Entry.TextProperty, nameof(VehicleDetailViewModel.Make), BindingMode.TwoWay);

                var modelEntry = new Entry();
                modelEntry.SetBinding(Entry.TextProperty, nameof(VehicleDetailViewModel.Model), BindingMode.TwoWay);

                var colorEntry = new Entry();
                colorEntry.SetBinding(Entry.TextProperty, nameof(VehicleDetailViewModel.Color), BindingMode.TwoWay);

                var insuranceView = new StackLayout();
                insuranceView.SetBinding(VisualElement.IsVisibleProperty, nameof(VehicleDetailViewModel.IsInsuranceAvailable));

                var policyNumberEntry = new Entry();
                // The dotted path reads PolicyNumber from the nested VehicleInsuranceDetails
                // object, and edits are written into that nested object.
                policyNumberEntry.SetBinding(Entry.TextProperty, "VehicleInsuranceDetails.PolicyNumber", BindingMode.TwoWay);

                var expiredIndicator = new Label();
                // Example: with IsInsuranceExpired true this label appears and the expiry date
                // label below becomes enabled; with false the label is hidden and the date stays
                // visible but disabled.
                expiredIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(VehicleDetailViewModel.IsInsuranceExpired));

                var expiryDateLabel = new Label();
                expiryDateLabel.SetBinding(VisualElement.IsEnabledProperty, nameof(VehicleDetailViewModel.IsInsuranceExpired));
                // No mode or format is given, so the label follows InsuranceExpiryDate one way and
                // shows its default text form.
                expiryDateLabel.SetBinding(Label.TextProperty, nameof(VehicleDetailViewModel.InsuranceExpiryDate));

                insuranceView.Children.Add(policyNumberEntry);
                insuranceView.Children.Add(expiredIndicator);
                insuranceView.Children.Add(expiryDateLabel);

                var insuranceIndicator = new Label();
                insuranceIndicator.SetBinding(VisualElement.IsEnabledProperty, nameof(VehicleDetailViewModel.IsInsuranceAvailable));

                var editButton = new Button();
                // The path "." passes the whole item, so a command can tell which vehicle row was
                // tapped.
                editButton.SetBinding(Button.CommandParameterProperty, ".");

                var removeButton = new Button();
                removeButton.SetBinding(Button.CommandParameterProperty, ".");

                // Children stack in this order, placing each indicator directly above the section
                // it marks.
                return new StackLayout
                {
                    Children =
                    {
                        numberEntry,
                        fourWheelerIndicator,
                        fourWheelerView,
                        makeEntry,
                        modelEntry,
                        colorEntry,
                        insuranceIndicator,
                        insuranceView,
                        editButton,
                        removeButton
                    }
                };
            });
        }

        #endregion
    }
}
