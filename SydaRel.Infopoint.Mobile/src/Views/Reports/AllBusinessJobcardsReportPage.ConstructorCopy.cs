/*
 * Constructs the report page, whose XAML is compiled at build time and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllBusinessJobcardsReportPage : ContentPage
    {
        public AllBusinessJobcardsReportPage()
        {
            // Elements named in the XAML stay null until this call builds the visual tree.
            InitializeComponent();
        }
    }
}
