/*
 * Builds the add-vehicle form in code, binding every field, both toolbar commands and the title to
 * view-model properties by name. One switch decides which make and model inputs show: free-text
 * entries when on, and pickers when off through an inverted binding. The outer grid and the
 * insurance section take their opacity from the same property.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AddVehiclePage : ContentPage
    {
        /// <summary>
        /// Both fields are set only in InitializeComponent, where frame wraps the vehicle and
        /// insurance sections inside the scroll view.
        /// </summary>
        private StackLayout VehicleDetails;
        private Frame frame;

        public AddVehiclePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bindings take view-model property names through nameof, so renaming a property breaks
        /// the build here instead of failing silently at runtime.
        /// </summary>
        private void InitializeComponent()
        {
            var homeItem = new ToolbarItem { Text = "Home" };
            homeItem.SetBinding(MenuItem.CommandProperty, nameof(AddVehiclePageViewModel.CommandGoHome));
            ToolbarItems.Add(homeItem);
            var saveItem = new ToolbarItem { Text = "Save" };
            saveItem.SetBinding(MenuItem.CommandProperty, nameof(AddVehiclePageViewModel.CommandSave));
            ToolbarItems.Add(saveItem);

            this.SetBinding(TitleProperty, nameof(AddVehiclePageViewModel.Title));

            var parentGrid = new Grid();
            parentGrid.SetBinding(OpacityProperty, nameof(AddVehiclePageViewModel.ParentGridOpacity));

            VehicleDetails = new StackLayout { Padding = new Thickness(10), Spacing = 8 };

            VehicleDetails.Children.Add(CreateEntry("Vehicle number", nameof(AddVehiclePageViewModel.VehicleNumber)));

            var customSwitch = new Switch();
            customSwitch.SetBinding(Switch.IsToggledProperty, nameof(AddVehiclePageViewModel.IsCustomMakeModel));
            VehicleDetails.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new Label { Text = "Other make / model", VerticalOptions = LayoutOptions.Center }, customSwitch }
            });

            var customMakeModel = new StackLayout();
            customMakeModel.SetBinding(IsVisibleProperty, nameof(AddVehiclePageViewModel.IsCustomMakeModel));
            customMakeModel.Children.Add(CreateEntry("Vehicle make", nameof(AddVehiclePageViewModel.CustomVehicleMake)));
            customMakeModel.Children.Add(CreateEntry("Vehicle model", nameof(AddVehiclePageViewModel.CustomVehicleModel)));
            VehicleDetails.Children.Add(customMakeModel);

            var listedMakeModel = new StackLayout();
            listedMakeModel.SetBinding(IsVisibleProperty, new Binding(nameof(AddVehiclePageViewModel.IsCustomMakeModel), converter: new InvertedBoolConverter()));
            listedMakeModel.Children.Add(CreatePicker("Vehicle make", nameof(AddVehiclePageViewModel.VehicleMakes), nameof(AddVehiclePageViewModel.VehicleMake)));
            listedMakeModel.Children.Add(CreatePicker("Vehicle model", nameof(AddVehiclePageViewModel.VehicleModels), nameof(AddVehiclePageViewModel.VehicleModel)));
            VehicleDetails.Children.Add(listedMakeModel);

            VehicleDetails.Children.Add(CreateEntry("Year", nameof(AddVehiclePageViewModel.VehicleYear), Keyboard.Numeric));
            VehicleDetails.Children.Add(CreateEntry("Color", nameof(AddVehiclePageViewModel.VehicleColor)));
            VehicleDetails.Children.Add(CreatePicker("Fuel type", nameof(AddVehiclePageViewModel.FuelTypes), nameof(AddVehiclePageViewModel.FuelType)));
            VehicleDetails.Children.Add(CreateEntry("Chassis number", nameof(AddVehiclePageViewModel.ChassisNumber)));
            VehicleDetails.Children.Add(CreateEntry("Engine number", nameof(AddVehiclePageViewModel.EngineNumber)));

            var insuranceDetails = new StackLayout { Padding = new Thickness(10), Spacing = 8 };
            insuranceDetails.SetBinding(OpacityProperty, nameof(AddVehiclePageViewModel.ParentGridOpacity));
            insuranceDetails.Children.Add(new Label { Text = "Insurance", FontAttributes = FontAttributes.Bold });
            insuranceDetails.Children.Add(CreateEntry("Policy number", nameof(AddVehiclePageViewModel.InsurancePolicyNumber)));
            insuranceDetails.Children.Add(CreateEntry("Place of issue", nameof(AddVehiclePageViewModel.InsurancePlaceOfIssue)));

            var expiryDate = new DatePicker();
            expiryDate.SetBinding(DatePicker.DateProperty, nameof(AddVehiclePageViewModel.InsuranceExpiryDate));
            insuranceDetails.Children.Add(new Label { Text = "Expiry date" });
            insuranceDetails.Children.Add(expiryDate);

            insuranceDetails.Children.Add(CreateEntry("Insurance company", nameof(AddVehiclePageViewModel.InsuranceCompany)));

            var gstinEntry = new Entry { Placeholder = "GSTIN" };
            gstinEntry.SetBinding(Entry.TextProperty, nameof(AddVehiclePageViewModel.InsuranceGSTIN));
            var gstinValidation = new TextValidationBehavior();
            gstinValidation.SetBinding(TextValidationBehavior.RegexPatternProperty, nameof(AddVehiclePageViewModel.ValidationRegex));
            gstinEntry.Behaviors.Add(gstinValidation);
            insuranceDetails.Children.Add(gstinEntry);

            var validationLabel = new Label { TextColor = Color.Red };
            validationLabel.SetBinding(IsVisibleProperty, nameof(AddVehiclePageViewModel.ValidateGST));
            validationLabel.SetBinding(Label.TextProperty, nameof(AddVehiclePageViewModel.ValidationError));
            insuranceDetails.Children.Add(validationLabel);

            frame = new Frame
            {
                Padding = new Thickness(0),
                Content = new StackLayout { Children = { VehicleDetails, insuranceDetails } }
            };

            parentGrid.Children.Add(new ScrollView { Content = frame });
            Content = parentGrid;
        }

        /// <summary>
        /// Entry text binds two-way by default, so typing writes straight back to the named
        /// property.
        /// </summary>
        private static View CreateEntry(string placeholder, string path, Keyboard keyboard = null)
        {
            var entry = new Entry { Placeholder = placeholder };
            // A null keyboard leaves the Entry's default keyboard in place; only the year field
            // passes one.
            if (keyboard != null)
                entry.Keyboard = keyboard;
            entry.SetBinding(Entry.TextProperty, path);
            return entry;
        }

        private static View CreatePicker(string title, string itemsPath, string selectedPath)
        {
            var picker = new Picker { Title = title };
            // Items are bound before the selection so that a selected value can be matched against
            // a list that is already in place.
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            picker.SetBinding(Picker.SelectedItemProperty, selectedPath);
            return picker;
        }
    }
}
