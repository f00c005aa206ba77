/*
 * Constructs the page declared in its XAML markup and loads that layout, with no setup of its own
 * beyond that.
 */
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.UI.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Campaigns;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Models;
using ContextMenu.Controls;

namespace SydaRel.Infopoint.Mobile.Views.Campaigns
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectProductsPage : ContentPage
    {
        public SelectProductsPage()
        {
            // Elements named in the markup stay null until this call runs, so any setup added to
            // the constructor must come after it.
            InitializeComponent();
        }
    }
}
