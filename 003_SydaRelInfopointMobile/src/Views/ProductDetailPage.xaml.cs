using SydaRel.Infopoint.Mobile.ViewModels.CheckOut;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlFilePath("Views\\CheckOut\\ProductDetailPage.xaml")]
    public partial class ProductDetailPage : ContentPage
    {
        /// <summary>
        /// Page is built in code; its layout comes from the XAML file named by XamlFilePath.
        /// </summary>
        public ProductDetailPage()
        {
            // Must run before touching any named XAML element, or those fields are still null.
            InitializeComponent();
        }
    }
}
