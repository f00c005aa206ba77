/*
 * Xamarin.Forms content view whose layout and controls come entirely from its companion XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class CampaignsTemplate : ContentView
    {
        public CampaignsTemplate()
        {
            // Builds the XAML-defined children, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
