/*
 * Builds the benefit setup form in code, binding each control by property name to the page's
 * binding context, with nameof tying every path to AMCBenefitSetupPageViewModel. CreateRadioGroup
 * turns each enum choice into a two-way bound group of radio buttons, and CreateButton wires
 * buttons to commands. ReadOnly disables the whole form and hides Save, while AllSelected hides
 * the item lookup.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCBenefitSetupPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is built here. The description, the benefit type, what
        /// it applies to and how its items are chosen (each a group of radio buttons whose value
        /// is the view model's selection), the value with its keypad, the redemption limits, the
        /// items (the lookup and the rows of BenefitItemTemplate) and the save button.
        /// </summary>
        private void InitializeComponent()
        {
            var description = new Entry { Placeholder = AppResources.StringDescription };
            description.SetBinding(Entry.TextProperty, nameof(AMCBenefitSetupPageViewModel.Description));

            var benefitTypes = CreateRadioGroup(nameof(AMCBenefitSetupPageViewModel.SelectedAMCBenefitType),
                (AppResources.StringDiscountPercentage, AMCBenefitType.DiscountPercentage, nameof(AMCBenefitSetupPageViewModel.DiscountPercentageSelected)),
                (AppResources.StringFree, AMCBenefitType.Free, nameof(AMCBenefitSetupPageViewModel.FreeSelected)),
                (AppResources.StringFlatDiscount, AMCBenefitType.FlatDiscount, nameof(AMCBenefitSetupPageViewModel.FlatDiscountSelected)));
            var serviceItemTypes = CreateRadioGroup(nameof(AMCBenefitSetupPageViewModel.SelectedAMCServiceItemType),
                (AppResources.StringSpares, ServiceItemType.Spare, nameof(AMCBenefitSetupPageViewModel.SpareSelected)),
                (AppResources.StringServices, ServiceItemType.Service, nameof(AMCBenefitSetupPageViewModel.ServiceSelected)),
                (AppResources.StringConsumables, ServiceItemType.Consumable, nameof(AMCBenefitSetupPageViewModel.ConsumableSelected)),
                (AppResources.StringLabour, ServiceItemType.Labour, nameof(AMCBenefitSetupPageViewModel.LabourSelected)));
            var classificationTypes = CreateRadioGroup(nameof(AMCBenefitSetupPageViewModel.SelectedClassificationType),
                (AppResources.StringClass, ClassificationType.Class, nameof(AMCBenefitSetupPageViewModel.ClassSelected)),
                (AppResources.StringDepartment, ClassificationType.Department, nameof(AMCBenefitSetupPageViewModel.DepartmentSelected)),
                (AppResources.StringByItem, ClassificationType.Item, nameof(AMCBenefitSetupPageViewModel.ByItemSelected)),
                (AppResources.StringAll, ClassificationType.All, nameof(AMCBenefitSetupPageViewModel.AllSelected)));

            var benefitValue = new Label();
            benefitValue.SetBinding(Label.TextProperty, nameof(AMCBenefitSetupPageViewModel.BenefitValue));
            var decrease = CreateButton("-", nameof(AMCBenefitSetupPageViewModel.CommandDecreaseBenefitValue));
            var increase = CreateButton("+", nameof(AMCBenefitSetupPageViewModel.CommandIncreaseBenefitValue));
            var edit = CreateButton(AppResources.StringEdit, nameof(AMCBenefitSetupPageViewModel.CommandEditBenefitValue));
            var valueRow = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { decrease, benefitValue, increase, edit } };
            valueRow.SetBinding(IsEnabledProperty, nameof(AMCBenefitSetupPageViewModel.CanChangeBenefitValue));

            var keypadValue = new Entry { Keyboard = Keyboard.Numeric };
            keypadValue.SetBinding(Entry.TextProperty, nameof(AMCBenefitSetupPageViewModel.KeypadValue));
            var keypadOK = CreateButton(AppResources.StringOK, nameof(AMCBenefitSetupPageViewModel.CommandKeypad));
            keypadOK.CommandParameter = "OK";
            var keypad = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { keypadValue, keypadOK } };
            keypad.SetBinding(IsVisibleProperty, nameof(AMCBenefitSetupPageViewModel.ShowKeypad));

            var redemptions = new Entry { Placeholder = AppResources.StringNumberOfRedemptions, Keyboard = Keyboard.Numeric };
            redemptions.SetBinding(Entry.TextProperty, nameof(AMCBenefitSetupPageViewModel.NumberOfRedemptions));
            var daysInBetween = new Entry { Placeholder = AppResources.StringDaysInBetweenRedemption, Keyboard = Keyboard.Numeric };
            daysInBetween.SetBinding(Entry.TextProperty, nameof(AMCBenefitSetupPageViewModel.DaysInBetweenRedemption));

            var lookup = CreateButton(AppResources.StringItems, nameof(AMCBenefitSetupPageViewModel.CommandLookProducts));
            lookup.SetBinding(IsVisibleProperty, nameof(AMCBenefitSetupPageViewModel.AllSelected), converter: new NegateBoolConverter());
            var items = new CollectionView { ItemTemplate = new DataTemplate(new BenefitItemTemplate().LoadDataTemplate) };
            items.SetBinding(ItemsView.ItemsSourceProperty, nameof(AMCBenefitSetupPageViewModel.AMCItems));

            var save = CreateButton(AppResources.StringSave, nameof(AMCBenefitSetupPageViewModel.CommandSave));
            save.SetBinding(IsEnabledProperty, nameof(AMCBenefitSetupPageViewModel.IsDetailsFilled));
            save.SetBinding(IsVisibleProperty, nameof(AMCBenefitSetupPageViewModel.ReadOnly), converter: new NegateBoolConverter());

            var form = new StackLayout
            {
                Children =
                {
                    description, benefitTypes, valueRow, keypad, serviceItemTypes, classificationTypes,
                    redemptions, daysInBetween, lookup, items, save
                }
            };
            form.SetBinding(IsEnabledProperty, nameof(AMCBenefitSetupPageViewModel.ReadOnly), converter: new NegateBoolConverter());
            Content = new ScrollView { Content = form };
        }

        /// <summary>
        /// One radio button per option: the group's selected value is the view model's choice,
        /// and each button's check its own flag.
        /// </summary>
        private static StackLayout CreateRadioGroup(string selectedValuePath, params (string Text, object Value, string CheckedPath)[] options)
        {
            var group = new StackLayout();
            // Naming the group after its selected value path gives each of the three groups a
            // distinct name, so their buttons never uncheck one another.
            RadioButtonGroup.SetGroupName(group, selectedValuePath);
            group.SetBinding(RadioButtonGroup.SelectedValueProperty, selectedValuePath, BindingMode.TwoWay);
            foreach (var option in options)
            {
                var radioButton = new RadioButton { Content = option.Text, Value = option.Value };
                // Choosing Free, for example, writes AMCBenefitType.Free to SelectedAMCBenefitType
                // through the group and true to FreeSelected through this binding.
                radioButton.SetBinding(RadioButton.IsCheckedProperty, option.CheckedPath, BindingMode.TwoWay);
                group.Children.Add(radioButton);
            }

            return group;
        }

        private static Button CreateButton(string text, string commandPath)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            return button;
        }
    }
}
