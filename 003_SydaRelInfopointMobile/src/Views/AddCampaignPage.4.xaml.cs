using SydaRel.Infopoint.Mobile.ViewModels.Campaigns;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCampaignPage : ContentPage
    {
        public AddCampaignPage(AddCampaignPageViewModel vm)
        {
            InitializeComponent();
            // Assigned after InitializeComponent, so the injected view model replaces the one the
            // XAML markup creates.
            BindingContext = vm;
        }
    }
}
