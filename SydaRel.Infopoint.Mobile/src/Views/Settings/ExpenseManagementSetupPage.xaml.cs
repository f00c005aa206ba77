/*
 * Code-behind for a Xamarin.Forms page whose layout is defined and compiled from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseManagementSetupPage : ContentPage
    {
        public ExpenseManagementSetupPage()
        {
            // Builds the XAML-declared controls, which are unusable before this call.
            InitializeComponent();
        }
    }
}
