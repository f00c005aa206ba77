/*
 * A navigation page whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginNavPage : NavigationPage
    {
        /// <summary>
        /// InitializeComponent builds the page from that compiled XAML.
        /// </summary>
        public LoginNavPage() => InitializeComponent();
    }
}
