/*
 * Sets up a Xamarin.Forms page whose list view gets its item template in code after the XAML
 * loads.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Campaigns
{
    public partial class SelectProductsPage : ContentPage
    {
        public SelectProductsPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns listView from the XAML.
            listView.ItemTemplate = CreateProductTemplate();
        }
    }
}
