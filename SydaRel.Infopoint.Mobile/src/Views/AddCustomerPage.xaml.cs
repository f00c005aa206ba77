/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AddCustomerPage : ContentPage
    {
        public AddCustomerPage()
        {
            // Builds the XAML-declared controls, which must exist before use.
            InitializeComponent();
        }
    }
}
