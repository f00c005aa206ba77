/*
 * Code-behind for a XAML-declared page whose constructor only builds the compiled layout.
 */
using Prism.Ioc;
using Prism.Services;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThreeDSPageTablet : ContentPage
    {
        public ThreeDSPageTablet()
        {
            InitializeComponent();
        }
    }

}
