/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCPlanCheckoutPage : ContentPage
    {
        public AMCPlanCheckoutPage()
        {
            // Builds the XAML-declared controls; any code using them must come after this call.
            InitializeComponent();
        }
    }
}
