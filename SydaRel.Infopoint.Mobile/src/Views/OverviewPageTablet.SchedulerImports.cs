namespace SydaRel.Infopoint.Mobile.Views
{
    using DevExpress.XamarinForms.Scheduler;
    using SydaRel.Infopoint.Mobile.ViewModels;
    using SydaRel.Infopoint.Mobile.Views.Popups.Overview;
    using Prism.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPageTablet : ContentPage
    {
    }
}
