/*
 * Loads the page's XAML layout, then makes the supplied view model the page's binding context.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AddCampaignPage : ContentPage
    {
        /// <summary>
        /// The caller must provide the view model, because the page does not create one itself.
        /// </summary>
        public AddCampaignPage(AddCampaignPageViewModel vm)
        {
            InitializeComponent();
            BindingContext = vm;
        }
    }
}
