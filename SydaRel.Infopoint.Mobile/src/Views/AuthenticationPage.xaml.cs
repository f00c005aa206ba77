/*
 * Code-behind for a XAML-declared page whose constructor loads the compiled layout and nothing
 * else, so all its behaviour comes from the XAML and its bindings.
 */
using Prism.DryIoc;
using Newtonsoft.Json;
using RestSharp;
using SydaRel.Infopoint.Mobile.Services;
using System.Net.WebSockets;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthenticationPage : ContentPage
    {
        public AuthenticationPage()
        {
            InitializeComponent();
        }
    }
}
