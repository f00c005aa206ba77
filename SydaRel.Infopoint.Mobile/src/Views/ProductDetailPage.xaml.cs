using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class ProductDetailPage : ContentPage
    {
        /// <summary>
        /// The XAML gives the title; the details view is built in code (CreateProductDetailsLayout).
        /// </summary>
        public ProductDetailPage()
        {
            // Must run before touching any named XAML element, or those fields are still null.
            InitializeComponent();
            Content = CreateProductDetailsLayout();
        }
    }
}
