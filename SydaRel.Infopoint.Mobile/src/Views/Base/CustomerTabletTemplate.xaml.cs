/*
 * Code-behind for a XAML content view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerTabletTemplate : ContentView
    {
        public CustomerTabletTemplate()
        {
            // Builds the controls declared in the paired XAML; skipping it leaves the view empty.
            InitializeComponent();
        }
    }
}
