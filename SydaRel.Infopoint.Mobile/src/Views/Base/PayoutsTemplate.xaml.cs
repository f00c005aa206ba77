/*
 * Code-behind for a reusable Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayoutsTemplate : ContentView
    {
        public PayoutsTemplate()
        {
            // Builds the XAML-declared children; these are not available until this has run.
            InitializeComponent();
        }
    }
}
