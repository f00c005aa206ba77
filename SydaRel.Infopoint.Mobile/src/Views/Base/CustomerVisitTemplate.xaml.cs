/*
 * Code-behind for a Xamarin.Forms content view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerVisitTemplate : ContentView
    {
        public CustomerVisitTemplate()
        {
            // Builds the XAML-declared elements; they are unavailable until this runs.
            InitializeComponent();
        }
    }
}
