/*
 * Builds the page's visual tree at runtime by parsing the XAML associated with the PayoutSetupPage
 * type.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    public partial class PayoutSetupPage : ContentPage
    {
        private void __InitComponentRuntime()
        {
            // The type argument selects which XAML resource is loaded, and its parsed elements are
            // applied to this instance.
            this.LoadFromXaml(typeof(PayoutSetupPage));
        }
    }
}
