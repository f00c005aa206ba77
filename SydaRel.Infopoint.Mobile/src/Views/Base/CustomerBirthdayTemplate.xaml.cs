/*
 * Code-behind for a reusable Xamarin.Forms view whose layout comes from its paired XAML, compiled
 * at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerBirthdayTemplate : ContentView
    {
        public CustomerBirthdayTemplate()
        {
            // Builds the elements declared in the XAML, so they cannot be used before this call.
            InitializeComponent();
        }
    }
}
