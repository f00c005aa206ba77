/*
 * Code-behind for a XAML-defined content page whose constructor only loads its markup and adds no
 * logic.
 */
using SydaRel.Infopoint.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SystemLogPage : ContentPage
    {
        public SystemLogPage()
        {
            // Builds the controls declared in the page's XAML; without this call the page shows
            // nothing.
            InitializeComponent();
        }
    }
}
