/*
 * Sets up the Prism app. The constructors hand touch and character services to the FormsControls
 * managers during Prism's startup, and RegisterTypes fills the container. Two clients are
 * registered as singletons, and every screen is registered for navigation by pairing a view with
 * the view model Prism builds for it. Pages are then opened by the string key of their
 * registration, such as "PaymentPage" in the AMC plan checkout, so each key has to match the
 * string a caller passes. Prism calls RegisterTypes during initialization, so all of this is in
 * place before the first navigation.
 */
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
        /// <summary>
        /// Static, so one value is shared across the whole app; as a double field it starts at 0
        /// until some code assigns it.
        /// </summary>
        public static double kioskMargin;

        /// <summary>
        /// Keeps the Forms dependency resolver off by default, passing false to the full
        /// constructor.
        /// </summary>
        public App(IPlatformInitializer initializer) : this(initializer, false)
        {
        }
        /// <summary>
        /// The lambda ignores its argument and only wires services; the flag is passed straight on
        /// to the Prism base constructor.
        /// </summary>
        public App(IPlatformInitializer initializer, bool setFormsDependencyResolver)
            : base(initializer, (_) =>
            {
                // Touch and character services are handed to the shared managers inside the Prism
                // initialization callback, so both exist before any page is built.
                FormsControls.Touch.Manager.Touch.SetService(new TouchService());
                // Both services are created here with new rather than resolved from the container,
                // so they are not the singletons registered in RegisterTypes and cannot receive
                // container dependencies.
                FormsControls.Character.Manager.Touch.SetService(new CharacterService());
            }, setFormsDependencyResolver)
        {
        }

        /// <summary>
        /// The attribute only makes direct calls produce compiler warnings; Prism still calls this
        /// override while it initializes, before the first page is navigated to.
        /// </summary>
        [Obsolete]
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // One ServiceClient and one StorageClient serve every view model that asks for these
            // interfaces for the app's lifetime, so anything they hold is shared across screens.
            // ProvisionalInvoiceHelper instead builds its own StorageClient around a service
            // client.
            containerRegistry.RegisterSingleton<IServiceClient, ServiceClient>();
            containerRegistry.RegisterSingleton<IStorageClient, StorageClient>();
            // Comes from Prism.Plugin.Popups and lets the navigation service push popup pages as
            // well as ordinary ones.
            containerRegistry.RegisterPopupNavigationService();

            // Without a name argument, the key is the view's class name, here "LaunchPage", and
            // NavigateAsync must be given that exact string. Renaming a view class silently
            // changes its key, which matters for literals such as "PaymentPage" in the AMC plan
            // checkout.
            containerRegistry.RegisterForNavigation<LaunchPage, LaunchPageViewModel>();
            // Registered with no view model type, so this registration binds none to the page.
            containerRegistry.RegisterForNavigation<LoginNavPage>();
            containerRegistry.RegisterForNavigation<LoginPage, LoginPageViewModel>();
            // The namespaces only locate the types; the key stays the bare class name
            // "SubscriptionEndedPage", so two views sharing a class name in different namespaces
            // would compete for one key.
            containerRegistry.RegisterForNavigation<Views.Subscription.SubscriptionEndedPage, ViewModels.Subscription.SubscriptionEndedPageViewModel>();
            containerRegistry.RegisterForNavigation<ServiceUrlPage, ServiceUrlPageViewModel>();
            // A dialog, not a page: it is opened through Prism's dialog service under the string
            // "ConfirmCustomDialog", which callers must spell exactly.
            containerRegistry.RegisterDialog<Views.CustomDialogs.ConfirmCustomDialog, CustomDialogs.ConfirmCustomDialogViewModel>("ConfirmCustomDialog");

            // The main page, its tabs and their first screens; the tablet pages share the phone
            // pages' view models.
            containerRegistry.RegisterForNavigation<MainPage, MainPageViewModel>();
            // A separate key, "MainPageTablet", with the same view model type. Callers pick the
            // phone or tablet key themselves, and the container builds a fresh view model object
            // for each page it creates.
            containerRegistry.RegisterForNavigation<MainPageTablet, MainPageViewModel>();
            // MainNavPage and MainTabletPage are likewise registered without view models and carry
            // only their class names as keys.
            containerRegistry.RegisterForNavigation<MainNavPage>();
            containerRegistry.RegisterForNavigation<MainTabletPage>();
            // Each main tab follows the same pattern: a phone key and a Tablet key over one shared
            // view model type, so a change to that view model affects both layouts.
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

            // The business's subscription.
            containerRegistry.RegisterForNavigation<Views.Subscription.SubscriptionsPage, ViewModels.Subscription.SubscriptionsPageViewModel>();

            // Customers: add and edit with vehicles, the licence scan, pick a customer or a vehicle, and the dashboard's follow-ups.
            containerRegistry.RegisterForNavigation<AddCustomerPage, AddCustomerPageViewModel>();
            containerRegistry.RegisterForNavigation<AddVehiclePage, AddVehiclePageViewModel>();
            containerRegistry.RegisterForNavigation<ScanDLPage, ScanDLPageViewModel>();
            containerRegistry.RegisterForNavigation<VehiclesPage, VehiclesPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectCustomerPage, SelectCustomerPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Customers.BirthDateDetailsPage, ViewModels.Customers.BirthDateDetailsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Customers.ServiceReminderPage, ViewModels.Customers.ServiceReminderPageViewModel>();
            containerRegistry.RegisterForNavigation<InsuranceReminderPage, InsuranceReminderPageViewModel>();
            // Visits, jobcards and check-in.
            containerRegistry.RegisterForNavigation<ImageViewerPage, ImageViewerPageViewModel>();
            containerRegistry.RegisterForNavigation<VideoViewerPage, VideoViewerPageViewModel>();
            containerRegistry.RegisterForNavigation<AutomobileCheckInPage, AutomobileCheckInPageViewModel>();
            // The tab-style check-in view shares AutomobileCheckInPageViewModel with the plain
            // check-in page but has its own key, "AutomobileCheckInPageTab".
            containerRegistry.RegisterForNavigation<AutomobileCheckInPageTab, AutomobileCheckInPageViewModel>();
            containerRegistry.RegisterForNavigation<ProductLookupPage, ProductLookupPageViewModel>();
            containerRegistry.RegisterForNavigation<ProductDetailPage, ProductDetailPageViewModel>();
            containerRegistry.RegisterForNavigation<CheckInsPage, CheckInsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Customers.SelectCheckoutOptionsPage, ViewModels.Customers.SelectCheckoutOptionsPageViewModel>();
            // Reservations: the month and day calendars (one view model), a reservation (its own page on a tablet), one made outside the app.
            containerRegistry.RegisterForNavigation<ReservationsMonthPage, ReservationsPageViewModel>();
            containerRegistry.RegisterForNavigation<ReservationsPage, ReservationsPageViewModel>();
            // One key, "ReservationPage", serves both idioms: Prism builds ReservationPageTablet
            // on a tablet and ReservationPage otherwise, so callers need not choose, unlike the
            // separate Tablet keys above.
            containerRegistry.RegisterForNavigationOnIdiom<ReservationPage, ReservationPageViewModel>(tabletView: typeof(ReservationPageTablet));
            containerRegistry.RegisterForNavigation<Views.Reservations.ExternalReservationDetailsPage, ViewModels.Reservations.ExternalReservationDetailsPageViewModel>();
            // Settings: the business, its branches, its staff and its customer programme.
            containerRegistry.RegisterForNavigation<Views.Settings.BranchesPage, ViewModels.Settings.BranchesPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.UsersPage, ViewModels.Settings.UsersPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.BusinessDeleteConfirmationPage, ViewModels.Settings.BusinessDeleteConfirmationPageViewModel>();
            containerRegistry.RegisterForNavigation<SettingsLanguagePage, SettingsLanguagePageViewModel>();
            containerRegistry.RegisterForNavigation<ShowWebsitePage, ShowWebsitePageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.OTPPage, ViewModels.Settings.OTPPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.TiersPage, ViewModels.Settings.TiersPageViewModel>();
            // The key is given as AppPages.TierSetupPage.ToString(), which yields the enum
            // member's name. It equals the class name only while the enum member keeps the same
            // spelling, and callers navigating through the enum rely on that.
            containerRegistry.RegisterForNavigation<Views.Settings.TierSetupPage, ViewModels.Settings.TierSetupPageViewModel>(AppPages.TierSetupPage.ToString());
            containerRegistry.RegisterForNavigation<Views.Settings.CustomerGroupsPage, ViewModels.Settings.CustomerGroupsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.CustomerGroupSetupPage, ViewModels.Settings.CustomerGroupSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.CustomerSetupPage, ViewModels.Settings.CustomerSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.CustomerEnquiriesPage, ViewModels.Settings.CustomerEnquiriesPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.ViewCustomerEnquiryPage, ViewModels.Settings.ViewCustomerEnquiryPageViewModel>();
            // Reports and platform administration.
            containerRegistry.RegisterForNavigation<Views.Reports.StatementPage, ViewModels.Reports.StatementPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.ReportsExpensePage, ViewModels.Reports.ReportsExpensePageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.WebViewPage, ViewModels.Reports.WebViewPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.EmailPopupPage, ViewModels.Reports.EmailPopupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.ReportsProfitandLossPage, ViewModels.Reports.ReportsProfitandLossPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.ReportsInvoicePage, ViewModels.Reports.ReportsInvoicePageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.ReportsJobcardPage, ViewModels.Reports.ReportsJobcardPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.ReportsEmployeePage, ViewModels.Reports.ReportsEmployeePageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.ReportsStaffPerformancePage, ViewModels.Reports.ReportsStaffPerformancePageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.AllBusinessJobcardsReportPage, ViewModels.Reports.AllBusinessJobcardsReportPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Admin.AdminUsersPage, ViewModels.Admin.AdminUsersPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Admin.AdminUserSetupPage, ViewModels.Admin.AdminUserSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Admin.SystemConfigPage, ViewModels.Admin.SystemConfigPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Admin.SystemSettingsPage, ViewModels.Admin.SystemSettingsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Admin.SystemLogsPage, ViewModels.Admin.SystemLogsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Admin.SystemLogPage, ViewModels.Admin.SystemLogPageViewModel>();
            // The counter: check-out, payment, the card reader, the business QR code and the barcode scanner.
            containerRegistry.RegisterForNavigation<CheckOutPage, CheckOutPageViewModel>();
            // "PaymentPage" is the key the AMC plan checkout navigates to with its Pass,
            // ServiceItems, VehicleDetails and AMCPurchase parameters, so the page behind it must
            // read those names.
            containerRegistry.RegisterForNavigation<PaymentPage, PaymentPageViewModel>();
            containerRegistry.RegisterForNavigation<PaymentTerminalsPage, PaymentTerminalsPageViewModel>();
            containerRegistry.RegisterForNavigation<QRCodePage, QRCodePageViewModel>();
            containerRegistry.RegisterForNavigation<BarcodePage, BarcodePageViewModel>();
            // Catalogue and money: products, services, materials, labels, payout accounts, UPI, payouts, expenses.
            containerRegistry.RegisterForNavigation<Views.Settings.ProductsPage, ViewModels.Settings.ProductsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.ProductSetupPage, ViewModels.Settings.ProductSetupPageViewModel>();
            // The view class has no Page suffix, so its key is "PrintProductCode".
            containerRegistry.RegisterForNavigation<PrintProductCode, ViewModels.Settings.PrintProductCodeViewModel>();
            // ServicesPage reuses ProductsPageViewModel, so one view model type drives both the
            // products list and the services list, and a change to it affects both screens.
            containerRegistry.RegisterForNavigation<Views.Settings.ServicesPage, ViewModels.Settings.ProductsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.ServiceSetupPage, ViewModels.Settings.ServiceSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.MaterialSetupPage, ViewModels.Settings.MaterialSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.PayoutBranchesPage, ViewModels.Settings.PayoutBranchesPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.PayoutSetupPage, ViewModels.Settings.PayoutSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.UPISetupPage, ViewModels.Settings.UPISetupPageViewModel>();
            // The phone and tablet payout lists are two keys over PayoutsPageViewModel.
            containerRegistry.RegisterForNavigation<PayoutsPage, PayoutsPageViewModel>();
            containerRegistry.RegisterForNavigation<PayoutsPageTablet, PayoutsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.ExpenseManagementPage, ViewModels.Settings.ExpenseManagementPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Settings.ExpenseManagementSetupPage, ViewModels.Settings.ExpenseManagementSetupPageViewModel>();
            // AMC plans and campaigns: a campaign with its products and creative.
            containerRegistry.RegisterForNavigation<AddCampaignPage, AddCampaignPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.Campaigns.SelectProductsPage, ViewModels.Campaigns.SelectProductsPageViewModel>();
            // Only the view's class name forms the key, "CreativePage"; qualifying the view
            // model's namespace does not change it.
            containerRegistry.RegisterForNavigation<CreativePage, ViewModels.Campaigns.CreativePageViewModel>();
            // Messaging: a conversation with customers.
            containerRegistry.RegisterForNavigation<MessagingPage, MessagingPageViewModel>();
            containerRegistry.RegisterForNavigation<SelectUserPage, SelectUserPageViewModel>();
            // Visits: the visit list and a visit's details.
            containerRegistry.RegisterForNavigation<VisitsPage, VisitsPageViewModel>();
            containerRegistry.RegisterForNavigation<VisitDetailsPage, VisitDetailsPageViewModel>();
            // AMC plans: setup, a customer's plans and benefits, selling a plan.
            containerRegistry.RegisterForNavigation<Views.AMC.AMCPlansPage, ViewModels.AMC.AMCPlansPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.AMC.AMCPlanSetupPage, ViewModels.AMC.AMCPlanSetupPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.AMC.AMCBenefitSetupPage, ViewModels.AMC.AMCBenefitSetupPageViewModel>();
            // Named through AppPages like TierSetupPage, so its key follows the enum member's
            // name.
            containerRegistry.RegisterForNavigation<Views.AMC.AMCItemsLookupPage, ViewModels.AMC.AMCItemsLookupPageViewModel>(AppPages.AMCItemsLookupPage.ToString());
            containerRegistry.RegisterForNavigation<Views.AMC.CustomerAMCPlansPage, ViewModels.AMC.CustomerAMCPlansPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.AMC.CustomerBenefitsPage, ViewModels.AMC.CustomerBenefitsPageViewModel>();
            containerRegistry.RegisterForNavigation<Views.AMC.AMCPlanCheckoutPage, ViewModels.AMC.AMCPlanCheckoutPageViewModel>();
            // Jobcard details.
            containerRegistry.RegisterForNavigation<Views.Customers.JobcardDetailsPage, ViewModels.Customers.JobcardDetailsPageViewModel>();
            // The counter, the rest: the customer display and the checkout stand under their phone names on a tablet; receipt and invoice pages (nothing opens them).
            containerRegistry.RegisterForNavigation<SidecarPage, SidecarPageViewModel>();
            containerRegistry.RegisterForNavigation<ReceiptPage, ReceiptPageViewModel>();
            containerRegistry.RegisterForNavigation<InvoicePage, InvoicePageViewModel>();
            // Xamarin.Essentials reads the device idiom once, here at registration, so these extra
            // tablet registrations exist only on devices reported as tablets.
            if (Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet)
            {
                // nameof(SidecarPage) is the string "SidecarPage", the key already registered for
                // the phone view just above. On a tablet, the tablet view is registered a second
                // time under that key with the same view model, and how the container treats a
                // repeated key decides which view the name opens.
                containerRegistry.RegisterForNavigation<SidecarPageTablet, SidecarPageViewModel>(nameof(SidecarPage));
                // The same double registration applies to the "CheckOutPage" key and
                // CheckOutPageViewModel.
                containerRegistry.RegisterForNavigation<CheckOutPageTablet, CheckOutPageViewModel>(nameof(CheckOutPage));
            }
        }
    }
}
