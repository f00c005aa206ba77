/*
 * Code-behind for a Xamarin.Forms page whose layout is compiled from XAML at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SystemSettingsPage : ContentPage
    {
        public SystemSettingsPage()
        {
            // Builds the XAML-defined controls; code touching named elements must run after this
            // call.
            InitializeComponent();
        }
    }
}
