/*
 * Builds the AMC plan setup page in code, binding each control to a view-model property or command
 * by name and stacking them in one scrolling column. Bindings resolve against the page's
 * BindingContext, so they only take effect once a view model is assigned there. Most input
 * controls share a single CanEdit switch for enabling. The active toggle follows its own
 * CanEditActiveStatus flag, and the benefits list and count label are never disabled.
 */
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;
using Prism.Commands;
using Rg.Plugins.Popup.Extensions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanSetupPage : ContentPage
    {
        /// <summary>
        /// Each call creates fresh controls and replaces the whole page Content, so any earlier
        /// controls and their state are discarded.
        /// </summary>
        private void BuildLayout()
        {
            var goBackButton = new Button { Text = "Back" };
            // nameof keeps the binding paths in step with view-model renames at compile time,
            // though the path is still a plain string resolved at runtime.
            goBackButton.SetBinding(Button.CommandProperty, nameof(AMCPlanSetupPageViewModel.CommandGoBack));

            var nameEntry = new Entry { Placeholder = "Name" };
            nameEntry.SetBinding(Entry.TextProperty, nameof(AMCPlanSetupPageViewModel.Name));
            // When CanEdit is false the entry still shows the bound Name; it just can't be edited.
            nameEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));

            var durationTypePicker = new Picker { Title = "Duration type" };
            durationTypePicker.SetBinding(Picker.ItemsSourceProperty, nameof(AMCPlanSetupPageViewModel.AMCDurations));
            // No ItemDisplayBinding is set, so the picker lists each AMCDurations item by its
            // ToString text.
            durationTypePicker.SetBinding(Picker.SelectedItemProperty, nameof(AMCPlanSetupPageViewModel.SelectedDurationType));
            durationTypePicker.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));

            // Keyboard.Numeric only picks the on-screen keyboard and does not restrict the text,
            // so the bound property gets whatever the binding can convert from the typed string.
            var planDurationEntry = new Entry { Placeholder = "Duration", Keyboard = Keyboard.Numeric };
            planDurationEntry.SetBinding(Entry.TextProperty, nameof(AMCPlanSetupPageViewModel.PlanDuration));
            planDurationEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));

            var activeSwitch = new Switch();
            activeSwitch.SetBinding(Switch.IsToggledProperty, nameof(AMCPlanSetupPageViewModel.Active));
            // This uses CanEditActiveStatus rather than CanEdit, so active status can stay
            // editable while the other fields are locked, or the reverse.
            activeSwitch.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEditActiveStatus));

            var signatureSwitch = new Switch();
            signatureSwitch.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));
            signatureSwitch.SetBinding(Switch.IsToggledProperty, nameof(AMCPlanSetupPageViewModel.IsCustomerSignatureRequired));

            var showPopupButton = new Button { Text = "More" };
            showPopupButton.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));
            showPopupButton.SetBinding(Button.CommandProperty, nameof(AMCPlanSetupPageViewModel.CommandShowPopup));

            var costEntry = new Entry { Placeholder = "Cost", Keyboard = Keyboard.Numeric };
            costEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));
            costEntry.SetBinding(Entry.TextProperty, nameof(AMCPlanSetupPageViewModel.Cost));

            var priceEntry = new Entry { Placeholder = "Price", Keyboard = Keyboard.Numeric };
            priceEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));
            priceEntry.SetBinding(Entry.TextProperty, nameof(AMCPlanSetupPageViewModel.Price));

            var taxPercentEntry = new Entry { Placeholder = "Tax %", Keyboard = Keyboard.Numeric };
            taxPercentEntry.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));
            taxPercentEntry.SetBinding(Entry.TextProperty, nameof(AMCPlanSetupPageViewModel.TaxPercent));

            // No ItemTemplate is set, so each branch is rendered by its ToString text.
            var branchesView = new CollectionView();
            branchesView.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));
            branchesView.SetBinding(ItemsView.ItemsSourceProperty, nameof(AMCPlanSetupPageViewModel.Branches));

            var benefitsCountLabel = new Label();
            // The binding converts BenefitsCount to text for display.
            benefitsCountLabel.SetBinding(Label.TextProperty, nameof(AMCPlanSetupPageViewModel.BenefitsCount));

            var newBenefitButton = new Button { Text = "+" };
            newBenefitButton.SetBinding(VisualElement.IsEnabledProperty, nameof(AMCPlanSetupPageViewModel.CanEdit));
            newBenefitButton.SetBinding(Button.CommandProperty, nameof(AMCPlanSetupPageViewModel.CommandNewBenefit));

            // This list has no IsEnabled binding and stays interactive whatever CanEdit is.
            var benefitsView = new CollectionView();
            benefitsView.SetBinding(ItemsView.ItemsSourceProperty, nameof(AMCPlanSetupPageViewModel.Benefits));

            // Children appear top to bottom in this order, with the count label and add button
            // sharing one horizontal row above the benefits list.
            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        goBackButton,
                        nameEntry,
                        durationTypePicker,
                        planDurationEntry,
                        activeSwitch,
                        signatureSwitch,
                        showPopupButton,
                        costEntry,
                        priceEntry,
                        taxPercentEntry,
                        branchesView,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Children = { benefitsCountLabel, newBenefitButton }
                        },
                        benefitsView
                    }
                }
            };
        }
    }
}
