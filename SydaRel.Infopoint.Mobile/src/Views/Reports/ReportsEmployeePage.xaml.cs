/*
 * Code-behind for a Xamarin.Forms page whose layout comes entirely from its paired XAML markup.
 */
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.ViewModels.Reports;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportsEmployeePage : ContentPage
    {
        public ReportsEmployeePage()
        {
            // Builds the controls declared in XAML, so it must run before any named element is
            // used.
            InitializeComponent();
        }
    }
}
