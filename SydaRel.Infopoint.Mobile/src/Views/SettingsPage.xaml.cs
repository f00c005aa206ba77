using SydaRel.Infopoint.Mobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    /// <summary>
    /// The phone's Settings tab: the settings menu (SettingsTemplate) under a title bar; the
    /// tablet shows the same menu in SettingsPageTablet's side panel.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        public SettingsPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // As on the other tab roots: back sends the app to the background instead of popping
            // the page.
            MessagingCenter.Send<object>(LocalSettings.DummyObject, "MoveTaskToBack");
            return true;
        }
    }
}
