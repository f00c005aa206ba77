/*
 * Code-behind for a XAML-declared page; the constructor only builds the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Controls;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SidecarPage : ContentPage
    {
        public SidecarPage()
        {
            InitializeComponent();
        }
    }
}
