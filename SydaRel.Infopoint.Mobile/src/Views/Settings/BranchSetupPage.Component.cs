using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class BranchSetupPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is the form built in code, with the job types, the
        /// inventory check items and the invoice labels drawn by their row templates, followed by
        /// the contact, opening hours and reservation fields the view model checks and the save
        /// button, and the delete button for an existing branch (a platform admin's).
        /// </summary>
        private void InitializeComponent()
        {
            var scroll = (ScrollView)CreateBranchSetupContent();
            var form = (StackLayout)scroll.Content;

            BindableLayout.SetItemTemplate(JobTypes, new DataTemplate(() => new JobTypeItemTemplate().LoadDataTemplate()));
            JobTypes.SetBinding(BindableLayout.ItemsSourceProperty, nameof(BranchSetupPageViewModel.JobTypes));
            BindableLayout.SetItemTemplate(InventoryItems, new DataTemplate(() => new InventoryItemTemplate().LoadDataTemplate()));
            InventoryItems.SetBinding(BindableLayout.ItemsSourceProperty, nameof(BranchSetupPageViewModel.InventoryItems));

            var invoiceLabels = new StackLayout();
            BindableLayout.SetItemTemplate(invoiceLabels, new DataTemplate(() => new InvoiceLabelItemTemplate().LoadDataTemplate()));
            invoiceLabels.SetBinding(BindableLayout.ItemsSourceProperty, nameof(BranchSetupPageViewModel.InvoiceLabels));

            var serviceStart = new TimePicker();
            serviceStart.SetBinding(TimePicker.TimeProperty, nameof(BranchSetupPageViewModel.ServiceStart));
            var serviceEnd = new TimePicker();
            serviceEnd.SetBinding(TimePicker.TimeProperty, nameof(BranchSetupPageViewModel.ServiceEnd));

            var reservationFields = new StackLayout
            {
                Children =
                {
                    CreateEntry(AppResources.StringMaxDays, nameof(BranchSetupPageViewModel.MaxDays)),
                    CreateEntry(AppResources.StringTimeSlotInterval, nameof(BranchSetupPageViewModel.TimeInterval)),
                    CreateEntry(AppResources.StringReservationsPerTimeSlot, nameof(BranchSetupPageViewModel.CountPerSlot))
                }
            };
            reservationFields.SetBinding(VisualElement.IsVisibleProperty, nameof(BranchSetupPageViewModel.Reservation));

            var save = new Button();
            save.SetBinding(Button.TextProperty, nameof(BranchSetupPageViewModel.StringSave));
            save.SetBinding(Button.CommandProperty, nameof(BranchSetupPageViewModel.CommandSave));

            form.Children.Add(CreateEntry("Contact name", nameof(BranchSetupPageViewModel.ContactName)));
            form.Children.Add(CreateEntry("Contact phone", nameof(BranchSetupPageViewModel.ContactPhone)));
            form.Children.Add(CreateEntry("Contact e-mail", nameof(BranchSetupPageViewModel.ContactEmailId)));
            form.Children.Add(CreateEntry(AppResources.StringAdditionalPhoneNumber, nameof(BranchSetupPageViewModel.ContactAdditionalPhone)));
            form.Children.Add(new Label { Text = AppResources.StringOpen });
            form.Children.Add(serviceStart);
            form.Children.Add(new Label { Text = AppResources.StringClose });
            form.Children.Add(serviceEnd);
            form.Children.Add(CreateSwitchRow(AppResources.StringAcceptReservations, nameof(BranchSetupPageViewModel.Reservation)));
            form.Children.Add(reservationFields);
            form.Children.Add(invoiceLabels);
            form.Children.Add(save);

            var delete = new Button { Text = AppResources.StringDelete };
            delete.SetBinding(Button.CommandProperty, nameof(BranchSetupPageViewModel.CommandDelete));
            delete.SetBinding(VisualElement.IsVisibleProperty, nameof(BranchSetupPageViewModel.CanDelete));
            form.Children.Add(delete);

            Content = scroll;
        }

        private sealed partial class InvoiceLabelItemTemplate
        {
            /// <summary>
            /// Resource dictionaries of the template's parents searched before the application's;
            /// none when the row is built by this page.
            /// </summary>
            private object[] parentValues;
        }
    }
}
