/*
 * Code-behind for a Xamarin.Forms content page whose constructor only loads the layout declared in
 * XAML.
 */
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamForms.Controls;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    public partial class ReportsProfitandLossPage : ContentPage
    {
        public ReportsProfitandLossPage()
        {
            // Builds the XAML-declared controls; they cannot be accessed before this call.
            InitializeComponent();
        }
    }
}
