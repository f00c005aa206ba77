/*
 * Code-behind for a content view whose layout comes from its XAML, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationTemplate : ContentView
    {
        public ReservationTemplate()
        {
            // Builds the view's elements from the markup, so this must run before any of them are
            // used.
            InitializeComponent();
        }
    }
}
