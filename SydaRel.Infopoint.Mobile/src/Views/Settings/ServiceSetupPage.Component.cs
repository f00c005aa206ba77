/*
 * Builds the service setup view in code, binding each control by property name to the page's
 * BindingContext; EnterNewCategory swaps the category picker for a typed entry, and IsUSBusiness
 * shows the cost and retail price entries.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class ServiceSetupPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is built here. The fields the view model checks and
        /// saves, the staff who perform the service and the customer groups it is offered to
        /// (each drawn by the page's row templates), and the save and delete buttons.
        /// </summary>
        private void InitializeComponent()
        {
            var category = new Picker { Title = AppResources.StringCategory };
            category.SetBinding(Picker.ItemsSourceProperty, nameof(ServiceSetupPageViewModel.ServiceCategories));
            category.SetBinding(Picker.SelectedItemProperty, nameof(ServiceSetupPageViewModel.ServiceCategory));
            category.SetBinding(IsVisibleProperty, nameof(ServiceSetupPageViewModel.EnterNewCategory), converter: new NegateBoolConverter());
            var newCategory = CreateEntry(AppResources.StringCategory, nameof(ServiceSetupPageViewModel.NewServiceCategory));
            newCategory.SetBinding(IsVisibleProperty, nameof(ServiceSetupPageViewModel.EnterNewCategory));

            var usPrices = new StackLayout
            {
                Children =
                {
                    CreateEntry(AppResources.StringCost, nameof(ServiceSetupPageViewModel.Cost)),
                    CreateEntry(AppResources.StringRetailPrice, nameof(ServiceSetupPageViewModel.RetailPrice))
                }
            };
            usPrices.SetBinding(IsVisibleProperty, nameof(ServiceSetupPageViewModel.IsUSBusiness));

            var reservable = new Switch();
            reservable.SetBinding(Switch.IsToggledProperty, nameof(ServiceSetupPageViewModel.AvailableForReservation));

            var staff = new StackLayout();
            BindableLayout.SetItemTemplate(staff, CreateStaffTemplate());
            staff.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ServiceSetupPageViewModel.Staff));

            var groups = new ListView { HasUnevenRows = true, ItemTemplate = new DataTemplate(() => new GroupRowTemplate().LoadDataTemplate()) };
            groups.SetBinding(ListView.ItemsSourceProperty, nameof(ServiceSetupPageViewModel.Groups));
            groups.SetBinding(IsVisibleProperty, nameof(ServiceSetupPageViewModel.ShowGroups));

            var description = new Editor { Placeholder = AppResources.StringDescription };
            description.SetBinding(Editor.TextProperty, nameof(ServiceSetupPageViewModel.Description));

            var save = new Button { Text = AppResources.StringSave };
            save.SetBinding(Button.CommandProperty, nameof(ServiceSetupPageViewModel.CommandSave));
            save.SetBinding(IsEnabledProperty, nameof(ServiceSetupPageViewModel.IsDetailsFilled));
            var delete = new Button { Text = AppResources.StringDelete };
            delete.SetBinding(Button.CommandProperty, nameof(ServiceSetupPageViewModel.CommandDelete));
            delete.SetBinding(IsVisibleProperty, nameof(ServiceSetupPageViewModel.CanDelete));

            var title = new Label();
            title.SetBinding(Label.TextProperty, nameof(ServiceSetupPageViewModel.ServiceSetupDescription));

            Content = new ScrollView
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        title,
                        CreateEntry(AppResources.StringShortDescription, nameof(ServiceSetupPageViewModel.ShortDesc)),
                        description,
                        CreateEntry("Code", nameof(ServiceSetupPageViewModel.Code)),
                        category,
                        newCategory,
                        CreateEntry(AppResources.StringPrice, nameof(ServiceSetupPageViewModel.Price)),
                        usPrices,
                        CreateEntry(AppResources.StringTaxPercent, nameof(ServiceSetupPageViewModel.TaxPercent)),
                        CreateEntry("Service time", nameof(ServiceSetupPageViewModel.ServiceTime)),
                        new Label { Text = "Available for reservation" },
                        reservable,
                        staff,
                        groups,
                        save,
                        delete
                    }
                }
            };
        }

        /// <summary>
        /// With no mode given, Entry text binds two-way by default, so typed text flows back into
        /// the view model property named by path.
        /// </summary>
        private static Entry CreateEntry(string caption, string path)
        {
            var entry = new Entry { Placeholder = caption };
            entry.SetBinding(Entry.TextProperty, path);

            return entry;
        }

        private sealed partial class GroupRowTemplate
        {
            /// <summary>
            /// Resource dictionaries of the template's parents searched before the application's;
            /// none when the row is built by this page.
            /// </summary>
            private object[] parentValues = new object[0];
        }
    }
}
