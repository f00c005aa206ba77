/*
 * Gives the partial settings page a parameterless constructor that builds its XAML-defined layout
 * when created.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPage
    {
        public ProductsPage()
        {
            // Loads the page's XAML; until this runs, any elements named in the markup are still
            // null.
            InitializeComponent();
        }
    }
}
