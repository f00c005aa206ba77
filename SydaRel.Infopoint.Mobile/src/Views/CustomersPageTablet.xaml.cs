/*
 * Tablet customers master-detail page: back presses are consumed and relayed as a "MoveTaskToBack"
 * message, the bound view model is initialized on appearance while its static flag is unset, and
 * the master pane stays shown after navigation.
 */
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using SydaRel.Infopoint.Mobile.Core;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomersPageTablet : MasterDetailPage, Prism.Navigation.IMasterDetailPageOptions
    {
        public CustomersPageTablet()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send(LocalSettings.DummyObject, "MoveTaskToBack");
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }

        protected override void OnAppearing()
        {
            var context = BindingContext as CustomersPageViewModel;
            // Init runs only while the static Initialized flag is false; any other binding context
            // type is skipped.
            if (context != null && CustomersPageViewModel.Initialized == false)
            {
                context.Init();
            }
            base.OnAppearing();
        }

        public bool IsPresentedAfterNavigation { get { return true; } }
    }
}
