using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPageTab : ContentPage
    {
        /// <summary>
        /// Hands the code-built row templates to the lists the XAML names: the job types, the
        /// inventory checklist, the job card items and the vehicle photos.
        /// </summary>
        private void SetItemTemplates()
        {
            BindableLayout.SetItemTemplate(JobTypesList, CreateCheckSelectItemTemplate());
            BindableLayout.SetItemTemplate(InventoryList, (DataTemplate)InventoryTemplateDataItemToggle);
            ServiceItemsList.ItemTemplate = new DataTemplate(() => new ServiceItemTemplate().LoadDataTemplate());
            VehicleImagesList.ItemTemplate = CreatePictureItemTemplate();
        }

        private sealed partial class ServiceItemTemplate
        {
            /// <summary>
            /// The elements whose resources are searched before the application's; none when the
            /// template is built outside a page.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
