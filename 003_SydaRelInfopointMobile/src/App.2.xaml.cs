using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Views;
using Prism;
using Prism.Ioc;
using Prism.Plugin.Popups;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile
{
    public partial class App
    {
        public static double kioskMargin;

        /// <summary>
        /// Keeps the Forms dependency resolver off by default, passing false to the full
        /// constructor.
        /// </summary>
        public App(IPlatformInitializer initializer) : this(initializer, false)
        {
        }
        public App(IPlatformInitializer initializer, bool setFormsDependencyResolver)
            : base(initializer, (_) =>
            {
                // Touch and character services are handed to the shared managers inside the Prism
                // initialization callback, so both exist before any page is built.
                FormsControls.Touch.Manager.Touch.SetService(new TouchService());
                FormsControls.Character.Manager.Touch.SetService(new CharacterService());
            }, setFormsDependencyResolver)
        {
        }

        [Obsolete]
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IServiceClient, ServiceClient>();
            containerRegistry.RegisterSingleton<IStorageClient, StorageClient>();
            containerRegistry.RegisterPopupNavigationService();

            containerRegistry.RegisterForNavigation<LaunchPage, LaunchPageViewModel>();
            containerRegistry.RegisterForNavigation<LoginNavPage>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Subscription.SubscriptionEndedPage, ViewModels.Subscription.SubscriptionEndedPageViewModel>();
            containerRegistry.RegisterForNavigation<ServiceUrlPage, ServiceUrlPageViewModel>();
            containerRegistry.RegisterDialog<Views.CustomDialogs.ConfirmCustomDialog, CustomDialogs.ConfirmCustomDialogViewModel>("ConfirmCustomDialog");

            // The main page, its tabs and their first screens; the tablet pages share the phone
            // pages' view models.
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
            containerRegistry.RegisterForNavigation<MainPageTablet, MainPageViewModel>();
            containerRegistry.RegisterForNavigation<MainNavPage>();
            containerRegistry.RegisterForNavigation<MainTabletPage>();
            containerRegistry.RegisterForNavigation<CustomersPage, CustomersPageViewModel>();
            containerRegistry.RegisterForNavigation<CustomersPageTablet, CustomersPageViewModel>();
            containerRegistry.RegisterForNavigation<CampaignsPage, CampaignsPageViewModel>();
            containerRegistry.RegisterForNavigation<CampaignsPageTablet, CampaignsPageViewModel>();
            containerRegistry.RegisterForNavigation<MessagesPage, MessagesPageViewModel>();
            containerRegistry.RegisterForNavigation<MessagesPageTablet, MessagesPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPage, SettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsPageTablet, SettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<OverviewPage, OverviewPageViewModel>();
            containerRegistry.RegisterForNavigation<OverviewPageTablet, OverviewPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Overview.RevenueDetailsPage, ViewModels.Overview.RevenueDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectBusinessPage, SelectBusinessPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectBranchPage, SelectBranchPageViewModel>();

            // Registering a business, and the platform admin's licence page.
            containerRegistry.RegisterForNavigation<Views.Settings.BusinessSetupPage, ViewModels.Settings.BusinessSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.BranchSetupPage, ViewModels.Settings.BranchSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Admin.BusinessConfigPage, ViewModels.Admin.BusinessConfigPageViewModel>();
            // The last step of a USA sign-up (and the staff user page).
            containerRegistry.RegisterForNavigation<Views.Settings.UserSetupPage, ViewModels.Settings.UserSetupPageViewModel>();
            // Visits, jobcards and check-in.
            containerRegistry.RegisterForNavigation<ImageViewerPage, ImageViewerPageViewModel>();
            containerRegistry.RegisterForNavigation<VideoViewerPage, VideoViewerPageViewModel>();
            containerRegistry.RegisterForNavigation<AutomobileCheckInPage, AutomobileCheckInPageViewModel>();
            containerRegistry.RegisterForNavigation<ProductLookupPage, ProductLookupPageViewModel>();
            containerRegistry.RegisterForNavigation<ProductDetailPage, ProductDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<CheckInsPage, CheckInsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Customers.SelectCheckoutOptionsPage, ViewModels.Customers.SelectCheckoutOptionsPageViewModel>();
        }
    }
}
