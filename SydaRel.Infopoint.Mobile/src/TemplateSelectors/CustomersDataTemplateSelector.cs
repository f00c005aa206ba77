/*
 * Picks the item template for the customer list: the mobile layout on phones, or when a
 * CustomerViewModel item asks for it, and the desktop layout otherwise.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.TemplateSelectors
{
    public class CustomersDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MobileTemplate { get; set; }
        public DataTemplate DesktopTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item's flag and the device idiom are either-or, so on a phone every item gets
            // MobileTemplate. On a tablet or desktop, only items that are CustomerViewModel with
            // UseMobileTemplate set get MobileTemplate.
            if ((item is CustomerViewModel c && c.UseMobileTemplate) || DeviceInfo.Idiom == DeviceIdiom.Phone)
            {
                return MobileTemplate;
            }

            return DesktopTemplate;
        }
    }
}
