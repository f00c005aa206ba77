/*
 * A second navigation page, also with XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainNavPage : NavigationPage
    {
        /// <summary>
        /// Its only setup is loading the compiled markup.
        /// </summary>
        public MainNavPage() => InitializeComponent();
    }
}
