/*
 * Code-behind for a Xamarin.Forms ContentView whose layout comes from XAML compiled at build time.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectUserTemplate : ContentView
    {
        public SelectUserTemplate()
        {
            // Builds the XAML-defined content; elements named in the XAML stay null until this
            // call runs.
            InitializeComponent();
        }
    }
}
