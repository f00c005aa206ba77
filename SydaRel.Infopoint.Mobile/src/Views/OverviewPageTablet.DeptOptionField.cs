/*
 * Adds a private field to the tablet overview page's partial class; this part only declares it.
 */
using SydaRel.Infopoint.Logic.Models;
using SydaRel.Infopoint.Logic.RevenueDisplayOptions;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPageTablet : ContentPage
    {
        /// <summary>
        /// Has no initializer, so it holds its type's default value until code assigns it.
        /// </summary>
        private RevenueDeptDisplayOptions _deptOption;
    }
}
