/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    public partial class SystemConfigPage : ContentPage
    {
        public SystemConfigPage()
        {
            // Builds the XAML layout; named controls are null until this runs.
            InitializeComponent();
        }
    }
}
