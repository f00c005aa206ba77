using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPage : ContentPage
    {
        /// <summary>
        /// Hands the code-built row templates to the lists the XAML names: the inventory
        /// checklist, the technicians, the job card items and the vehicle photos.
        /// </summary>
        private void SetItemTemplates()
        {
            BindableLayout.SetItemTemplate(InventoryList, LoadDataTemplate());
            BindableLayout.SetItemTemplate(Technicians, CreateTechnicianTemplate());
            ServiceItemsList.ItemTemplate = new DataTemplate(() => new JobCardItemCellTemplate().LoadDataTemplate());
            VehicleImagesList.ItemTemplate = new DataTemplate(() => new VehiclePhotoTemplate().LoadDataTemplate());
        }

        private sealed partial class VehiclePhotoTemplate
        {
            /// <summary>
            /// The elements whose resources are searched before the application's; none when the
            /// template is built outside a page.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
