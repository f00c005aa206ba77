/*
 * Loads the page layout from XAML, then sets the item templates of its times list and its products
 * list.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.ViewModels.Reservations;
using Prism.DryIoc;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReservationPage : ContentPage
    {
        public ReservationPage()
        {
            // Must run first, because it sets up TimesView and ProductsView before their templates
            // are set.
            InitializeComponent();
            TimesView.ItemTemplate = LoadDataTemplate();
            // One ProductTemplate instance is shared, and its LoadDataTemplate method is called to
            // build the content for each product item.
            ProductsView.ItemTemplate = new DataTemplate(new ProductTemplate().LoadDataTemplate);
        }
    }
}
