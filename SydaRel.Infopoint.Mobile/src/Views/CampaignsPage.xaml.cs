/*
 * Campaigns page that builds its XAML layout and replaces the hardware back button's default
 * navigation with a "MoveTaskToBack" message sent through MessagingCenter.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dial = Xamarin.Essentials.PhoneDialer;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampaignsPage
    {
        public CampaignsPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send(LocalSettings.DummyObject, "MoveTaskToBack");
            // Returning true marks the press as handled, so Xamarin.Forms does not pop this page.
            return true;
        }
    }
}
