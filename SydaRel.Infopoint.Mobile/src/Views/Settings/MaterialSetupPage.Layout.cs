/*
 * Builds the material setup form in code as one vertical stack of controls. Every control is bound
 * by property name to MaterialSetupPageViewModel members, resolved against the page's
 * BindingContext. Category and type each have a switch that swaps a picker of existing values for
 * two entries where a new name and description are typed. A data trigger hides the picker while
 * the flag is true, and the two entries bind their visibility straight to the same flag. Cost and
 * price sit in a nested stack that is shown only when IsUSBusiness is true.
 */
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class MaterialSetupPage : ContentPage
    {
        /// <summary>
        /// Creates a fresh control tree on each call and keeps no references to the controls, so
        /// all reading and writing of values goes through the bindings.
        /// </summary>
        private View CreateMaterialLayout()
        {
            var goBackButton = new Button { Text = "Back" };
            goBackButton.SetBinding(Button.CommandProperty, nameof(MaterialSetupPageViewModel.CommandGoBack), BindingMode.OneWay);

            var setupDescriptionLabel = new Label();
            setupDescriptionLabel.SetBinding(Label.TextProperty, nameof(MaterialSetupPageViewModel.MaterialSetupDescription));

            var serviceImage = new Image { HeightRequest = 120 };
            var selectImageGesture = new TapGestureRecognizer();
            selectImageGesture.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MaterialSetupPageViewModel.CommandSelectImage));
            serviceImage.GestureRecognizers.Add(selectImageGesture);
            // While IsImageSelected is false the image is invisible and so cannot receive the tap,
            // meaning CommandSelectImage is reachable here only once an image is showing.
            serviceImage.SetBinding(VisualElement.IsVisibleProperty, nameof(MaterialSetupPageViewModel.IsImageSelected), BindingMode.OneWay);
            serviceImage.SetBinding(Image.SourceProperty, nameof(MaterialSetupPageViewModel.ServiceImage));

            var shortDescEntry = new Entry();
            // Entry text binds two-way by default, so each edit writes ShortDesc back to the view
            // model; the editor, switches and picker selections below behave the same way.
            shortDescEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.ShortDesc));

            // TextChanges lets the editor grow in height as lines are added instead of keeping a
            // fixed size.
            var descriptionEditor = new Editor { AutoSize = EditorAutoSizeOption.TextChanges };
            descriptionEditor.SetBinding(Editor.TextProperty, nameof(MaterialSetupPageViewModel.Description));

            var codeTitleLabel = new Label();
            codeTitleLabel.SetBinding(Label.TextProperty, nameof(MaterialSetupPageViewModel.CodeTitle));

            var codeEntry = new Entry();
            codeEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.Code));

            var activeSwitch = new Switch();
            activeSwitch.SetBinding(Switch.IsToggledProperty, nameof(MaterialSetupPageViewModel.Active));

            var enterNewCategorySwitch = new Switch();
            enterNewCategorySwitch.SetBinding(Switch.IsToggledProperty, nameof(MaterialSetupPageViewModel.EnterNewCategory));

            var categoryPicker = new Picker();
            categoryPicker.SetBinding(Picker.ItemsSourceProperty, nameof(MaterialSetupPageViewModel.MaterialCategories));
            categoryPicker.SetBinding(Picker.SelectedItemProperty, nameof(MaterialSetupPageViewModel.ServiceCategory));
            // The picker is visible by default; the trigger hides it only while EnterNewCategory
            // is true and undoes that when the flag turns false again.
            categoryPicker.Triggers.Add(CreateHiddenWhenTrueTrigger(nameof(MaterialSetupPageViewModel.EnterNewCategory)));

            var newCategoryEntry = new Entry();
            // This binding is the inverse of the picker's trigger, so for any value of
            // EnterNewCategory exactly one of the picker or the new-category entries is shown.
            newCategoryEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(MaterialSetupPageViewModel.EnterNewCategory));
            newCategoryEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.NewMaterialCategory));

            var newCategoryDescEntry = new Entry();
            newCategoryDescEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(MaterialSetupPageViewModel.EnterNewCategory));
            newCategoryDescEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.ServiceCategoryDesc));

            var enterNewTypeSwitch = new Switch();
            enterNewTypeSwitch.SetBinding(Switch.IsToggledProperty, nameof(MaterialSetupPageViewModel.EnterNewType));

            var typePicker = new Picker();
            typePicker.SetBinding(Picker.ItemsSourceProperty, nameof(MaterialSetupPageViewModel.MaterialDepartments));
            typePicker.SetBinding(Picker.SelectedItemProperty, nameof(MaterialSetupPageViewModel.ServiceType));
            // Same swap as for category, driven by EnterNewType; ItemsSource comes from
            // MaterialDepartments while the selection is stored in ServiceType.
            typePicker.Triggers.Add(CreateHiddenWhenTrueTrigger(nameof(MaterialSetupPageViewModel.EnterNewType)));

            var newTypeEntry = new Entry();
            newTypeEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(MaterialSetupPageViewModel.EnterNewType));
            newTypeEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.NewMaterialType));

            var newTypeDescEntry = new Entry();
            newTypeDescEntry.SetBinding(VisualElement.IsVisibleProperty, nameof(MaterialSetupPageViewModel.EnterNewType));
            newTypeDescEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.ServiceTypeDesc));

            var showPopupButton = new Button { Text = "..." };
            showPopupButton.SetBinding(Button.CommandProperty, nameof(MaterialSetupPageViewModel.CommandShowPopup));

            // Numeric only changes the soft keyboard; the entry still produces a string, which the
            // binding hands to Cost.
            var costEntry = new Entry { Keyboard = Keyboard.Numeric };
            costEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.Cost));

            var priceEntry = new Entry { Keyboard = Keyboard.Numeric };
            priceEntry.SetBinding(Entry.TextProperty, nameof(MaterialSetupPageViewModel.Price));

            var pricingLayout = new StackLayout
            {
                Children = { costEntry, priceEntry }
            };
            // Binding the wrapper hides cost and price together rather than binding each entry
            // separately.
            pricingLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(MaterialSetupPageViewModel.IsUSBusiness), BindingMode.OneWay);

            // Child order is the on-screen order from top to bottom, with 16 units of padding on
            // every side.
            return new StackLayout
            {
                Padding = new Thickness(16),
                Children =
                {
                    goBackButton,
                    setupDescriptionLabel,
                    serviceImage,
                    shortDescEntry,
                    descriptionEditor,
                    codeTitleLabel,
                    codeEntry,
                    activeSwitch,
                    enterNewCategorySwitch,
                    categoryPicker,
                    newCategoryEntry,
                    newCategoryDescEntry,
                    enterNewTypeSwitch,
                    typePicker,
                    newTypeEntry,
                    newTypeDescEntry,
                    showPopupButton,
                    pricingLayout
                }
            };
        }

        /// <summary>
        /// Returns a new trigger on each call; its type argument means it may only be attached to a
        /// Picker, and path is resolved against that picker's BindingContext.
        /// </summary>
        private static DataTrigger CreateHiddenWhenTrueTrigger(string path)
        {
            var trigger = new DataTrigger(typeof(Picker))
            {
                Binding = new Binding(path),
                Value = true
            };
            // Setting IsVisible to false applies only while the bound value equals true; once it
            // stops matching, the setter is removed and the picker's own visibility returns.
            trigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            return trigger;
        }
    }
}
