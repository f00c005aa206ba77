/*
 * Code-behind for an admin page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SystemLogsPage : ContentPage
    {
        public SystemLogsPage()
        {
            // Creates the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }
    }
}
