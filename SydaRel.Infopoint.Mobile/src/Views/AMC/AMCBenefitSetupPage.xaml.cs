/*
 * Code-behind for a content page whose XAML is compiled at build time; it adds no logic beyond
 * loading that markup.
 */
using Prism.Plugin.Popups;
using Prism.Events;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCBenefitSetupPage : ContentPage
    {
        public AMCBenefitSetupPage()
        {
            // Builds the page's elements from the compiled XAML, so named elements are null until
            // this runs.
            InitializeComponent();
        }
    }
}
