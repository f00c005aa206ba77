/*
 * Builds the Xamarin.Forms branch setup page, whose layout is XAML compiled at build time.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchSetupPage : ContentPage
    {
        public BranchSetupPage()
        {
            // Creates the XAML-declared controls, so named elements stay null until this call
            // returns.
            this.InitializeComponent();
        }
    }
}
