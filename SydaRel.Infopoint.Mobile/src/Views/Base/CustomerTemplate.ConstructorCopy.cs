/*
 * Constructs a content view whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerTemplate : ContentView
    {
        public CustomerTemplate()
        {
            // Builds the XAML-declared children; elements named in markup stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
