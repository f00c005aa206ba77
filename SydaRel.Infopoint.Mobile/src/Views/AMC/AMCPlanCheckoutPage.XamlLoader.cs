/*
 * Builds this page's user interface at runtime from the XAML markup associated with its type.
 */
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanCheckoutPage : ContentPage
    {
        void __InitComponentRuntime()
        {
            // LoadFromXaml applies the markup to this existing instance rather than creating a new
            // page.
            this.LoadFromXaml(typeof(AMCPlanCheckoutPage));
        }
    }
}
