/*
 * Code-behind for a XAML-declared page; its constructor only builds the compiled layout.
 */
using Prism.Ioc;
using Prism.Services;
using Xamarin.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ThreeDSPage : ContentPage
    {
        public ThreeDSPage()
        {
            InitializeComponent();
        }
    }

}
