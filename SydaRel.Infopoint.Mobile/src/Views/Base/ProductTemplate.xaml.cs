/*
 * Reusable content view whose layout is defined in its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductTemplate : ContentView
    {
        public ProductTemplate()
        {
            // Builds the children declared in XAML; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
