/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerBenefitsPage : ContentPage
    {
        public CustomerBenefitsPage()
        {
            // Builds the XAML-defined controls, which must exist before any other constructor code
            // uses them.
            InitializeComponent();
        }
    }
}
