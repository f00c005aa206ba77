/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessDeleteConfirmationPage : ContentPage
    {
        public BusinessDeleteConfirmationPage()
        {
            // Builds the page from its XAML, so markup-declared elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
