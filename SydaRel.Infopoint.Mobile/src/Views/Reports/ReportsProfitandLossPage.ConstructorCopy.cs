/*
 * Constructs the page and builds its XAML-declared controls when it is created.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class ReportsProfitandLossPage : ContentPage
    {
        public ReportsProfitandLossPage()
        {
            // This must run before any code touches the page's named controls, because it creates
            // them.
            InitializeComponent();
        }
    }
}
