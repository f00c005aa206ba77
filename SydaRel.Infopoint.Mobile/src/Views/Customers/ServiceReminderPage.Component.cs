using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    public partial class ServiceReminderPage : ContentPage
    {
        /// <summary>
        /// The reminder card's resource scope: none of its own, so its lookups fall back to the
        /// application's resources.
        /// </summary>
        private sealed partial class ServiceReminderItemTemplate
        {
            internal object[] parentValues;
        }
    }
}
