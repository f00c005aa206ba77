/*
 * Reusable XAML-defined view; its constructor loads the build-time-compiled markup into the view's
 * element tree.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayoutTemplate : ContentView
    {
        public PayoutTemplate()
        {
            InitializeComponent();
        }
    }
}
