/*
 * Code-behind for a XAML-declared page; its constructor only builds the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Core;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PointServiceItemPage : ContentPage
    {
        public PointServiceItemPage()
        {
            InitializeComponent();
        }
    }
}
