/*
 * Creates the check-out content page and builds its layout from the XAML file named in the
 * attribute.
 */
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlFilePath("Views\\CheckOut\\CheckOutPage.xaml")]
    public partial class CheckOutPage : ContentPage
    {
        public CheckOutPage()
        {
            // Loads the XAML layout; it must run before any code uses the page's controls.
            InitializeComponent();
        }
    }
}
