/*
 * Builds the campaign-adding page by loading its XAML layout, which is compiled ahead of time
 * because of the XamlCompilation attribute.
 */
using Acr.UserDialogs;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCampaignPage
    {
        public AddCampaignPage()
        {
            InitializeComponent();
        }
    }
}
