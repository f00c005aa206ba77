/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads the layout declared in the
 * page's XAML.
 */
using SydaRel.Infopoint.Mobile.Controls;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AddCampaignPage : ContentPage
    {
        public AddCampaignPage()
        {
            // Builds the controls declared in the XAML; named elements cannot be used before this
            // call returns.
            InitializeComponent();
        }
    }
}
