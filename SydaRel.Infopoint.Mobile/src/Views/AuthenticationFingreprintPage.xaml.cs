/*
 * Code-behind for a XAML-declared page with no logic of its own: its constructor only builds the
 * compiled layout.
 */
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationFingreprintPage : ContentPage
    {
        public AuthenticationFingreprintPage()
        {
            InitializeComponent();
        }
    }
}
