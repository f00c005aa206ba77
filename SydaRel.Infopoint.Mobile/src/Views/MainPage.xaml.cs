/*
 * Tabbed main shell that turns off Android swipe paging and, whenever the selected tab changes,
 * reinitializes the view model of the page visible inside that tab's navigation stack.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using TabbedPage = Xamarin.Forms.TabbedPage;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class MainPage : TabbedPage
    {
        public MainPage()
        {
            InitializeComponent();
            // On Android, swipe paging is turned off, so the selected tab changes only through the
            // tab bar.
            On<Xamarin.Forms.PlatformConfiguration.Android>().SetIsSwipePagingEnabled(false);
            CurrentPageChanged += MainPage_CurrentPageChanged;
        }

        private void MainPage_CurrentPageChanged(object sender, System.EventArgs e)
        {
            // Each tab is treated as a NavigationPage, and its CurrentPage is the page on top of
            // that stack.
            var page = (sender as TabbedPage).CurrentPage as NavigationPage;
            var cPage = page.CurrentPage;
            // The switch dispatches on the visible page's type, and any other page type is left
            // without initialization.
            switch (cPage)
            {
                case CustomersPage customersPage:
                    (customersPage.BindingContext as CustomersPageViewModel).Init();
                    break;

                case CampaignsPage campaignsPage:
                    (campaignsPage.BindingContext as CampaignsPageViewModel).Init();
                    break;

                case MessagesPage messagesPage:
                    (messagesPage.BindingContext as MessagesPageViewModel).Initialize();
                    break;
            }
        }
    }
}
