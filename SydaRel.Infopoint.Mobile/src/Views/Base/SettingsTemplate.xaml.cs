/*
 * Builds the settings menu for the current session and routes each tapped menu cell to a page. The
 * constructor loads the XAML table and then removes cells and sections according to admin status,
 * user role, subscribed modules, business country and business category, so the list a user sees
 * is whatever survives these rules. Each event handler runs only when the BindingContext is a
 * SettingsPageViewModel and uses that view model's Prism navigation service. Most handlers go
 * straight to a page on phones but navigate through MainNavPage on other device idioms.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Helpers;
using Prism.Navigation;

namespace SydaRel.Infopoint.Mobile.Views.Base
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsTemplate : ContentView
    {
        public SettingsTemplate()
        {
            InitializeComponent();

            // Removing the admin section comes first. Every later Root[n] index is read after this
            // removal, so the same index can point to a different section depending on App.Admin.
            if (!App.Admin)
            {
                SettingsTable.Root.Remove(AdminSection);
            }

            // With no signed-in user this test is false and the all-job-cards report stays. Only a
            // known user who is not an enterprise admin loses it.
            if (LocalSettings.User != null && !LocalSettings.User.IsEnterpriseAdmin)
            {
                SettingsTable.Root[1].Remove(ReportsAllJobcardsItem);
            }

            // Any one of these conditions hides the job-card report: the module is not in the
            // subscription, the role is one of the two job-card roles, or the branch is in the
            // USA. The null-conditional role checks make a missing user count as neither job-card
            // role.
            if (!SubscriptionHelper.IsModuleAvailable(App.BusinessEntityConfiguration, "JobcardReport") 
                || LocalSettings.User?.Role == UserRoles.jobcard
                || LocalSettings.User?.Role == UserRoles.jobcard_with_csr
                || App.Branch.IsBusinessCountryUSA())
            {
                SettingsTable.Root[1].Remove(ReportsJobcardItem);
            }

            // Job-card roles lose most business setup cells and the financial reports. Several of
            // these cells are removed again by the country rules below. Removing a cell that is
            // already gone does nothing, so the rules can overlap without conflict.
            if (LocalSettings.User?.Role == UserRoles.jobcard || LocalSettings.User?.Role == UserRoles.jobcard_with_csr)
            {
                SettingsTable.Root[0].Remove(BusinessSetupItem);
                SettingsTable.Root[0].Remove(BranchSetupItem);
                SettingsTable.Root[0].Remove(CustomerSetupItem);
                SettingsTable.Root[0].Remove(CustomerGroupSetupItem);
                SettingsTable.Root[0].Remove(PayoutSetupItem);
                SettingsTable.Root[0].Remove(UPISetupItem);
                SettingsTable.Root[0].Remove(TierSetupItem);
                SettingsTable.Root[0].Remove(UserSetupItem);
                SettingsTable.Root[0].Remove(Enquiries);

                SettingsTable.Root[1].Remove(ReportsProfitandLossItem);
                SettingsTable.Root[1].Remove(ReportsInvoiceItem);
                SettingsTable.Root[1].Remove(ReportsStatementItem);
                SettingsTable.Root[1].Remove(ReportsEmployeeItem);
            }

            // For an India job-card user, the rule above has already removed Payout, UPI and
            // Enquiries, and the job-card report was removed earlier. This block then removes only
            // the hardware-related cells from Root[2]; its second removal of Payout and Enquiries
            // has no effect.
            if (App.Branch.IsBusinessCountryIndia() || App.Branch.IsBusinessCountryUAE())
            {
                SettingsTable.Root[0].Remove(PayoutSetupItem);
                SettingsTable.Root[2].Remove(CashDrawerInstalledItem);
                SettingsTable.Root[2].Remove(HandHeldBarcodeScannerItem);
                SettingsTable.Root[2].Remove(ThisDeviceIsSideCarItem);
                SettingsTable.Root[2].Remove(SideCarIDItem);
                SettingsTable.Root[2].Remove(TerminalSoftwareUpdateItem);
                SettingsTable.Root[0].Remove(Enquiries);

                // India keeps the UPI setup cell, while UAE loses it here in addition to the items
                // shared with India.
                if (App.Branch.IsBusinessCountryUAE())
                {
                    SettingsTable.Root[0].Remove(UPISetupItem);
                }
            }
            else if (App.Branch.IsBusinessCountryUSA())
            {
                SettingsTable.Root[0].Remove(UPISetupItem);
            }

            // The AMC plan cell stays only for businesses whose category is All. Its section index
            // depends on whether the admin section survived at the top.
            if (App.BusinessEntityConfiguration.Category != BusinessCategories.All)
            {
                if (App.Admin)
                {
                    SettingsTable.Root[1].Remove(AMCPlanSetupItem);
                }
                else
                {
                    SettingsTable.Root[0].Remove(AMCPlanSetupItem);
                }
            }
        }

        #region Events

        /// <summary>
        /// Like the other setup and report handlers below, this ignores the tap unless the view
        /// model is bound. Prism reads the slash-separated path as a chain of pages, so off phones
        /// MainNavPage is pushed first and the target page goes inside it.
        /// </summary>
        async void AdminUsers(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "AdminUsersPage" : "MainNavPage/AdminUsersPage");
            }
        }

        async void AdminSystemConfig(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "SystemConfigPage" : "MainNavPage/SystemConfigPage");
            }
        }

        async void AdminSystemLogs(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "SystemLogsPage" : "MainNavPage/SystemLogsPage");
            }
        }

        async void BusinessConfig(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "BusinessConfigPage" : "MainNavPage/BusinessConfigPage");
            }
        }

        async void EditLanguage(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "SettingsLanguagePage" : "MainNavPage/SettingsLanguagePage");
            }
        }

        /// <summary>
        /// Opens the website page on every idiom, with no MainNavPage wrapper. The page is given
        /// the locally stored country code, the "pricing" detail type, and a flag asking it to show
        /// a close button.
        /// </summary>
        async void Pricing(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {

                await viewModel.NavigationService.NavigateAsync("ShowWebsitePage",
                        new NavigationParameters()
                        {
                                {"SelectedCountry", LocalSettings.CountryCode},
                                {"DetailType", "pricing"},
                                {"ShowCloseButton", true}
                        });
            }
        }

        /// <summary>
        /// This handler matches Pricing but passes the "contactus" detail type, so the same website
        /// page shows contact content.
        /// </summary>
        async void ContactUs(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync("ShowWebsitePage",
                        new NavigationParameters()
                        {
                                {"SelectedCountry", LocalSettings.CountryCode},
                                {"DetailType", "contactus"},
                                {"ShowCloseButton", true}
                        });
            }
        }

        /// <summary>
        /// Users with the unknown role always reach the branch list. Any other role sends the
        /// current App.Branch as the "Branch" parameter. On phones that parameter goes to the
        /// branch list, and on other idioms it goes straight to the setup page for that branch.
        /// </summary>
        async void BranchSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                // LocalSettings.User is read here without a null-conditional, unlike the
                // constructor's checks.
                if (LocalSettings.User.Role == UserRoles.unknown)
                {
                    await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "BranchesPage" : "MainNavPage/BranchesPage");
                }
                else
                {
                    await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "BranchesPage" : "MainNavPage/BranchSetupPage", new NavigationParameters() {
                                        {"Branch", App.Branch}
                                    });
                }
            }
        }

        async void BusinessSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "BusinessSetupPage" : "MainNavPage/BusinessSetupPage");
            }
        }

        async void PayoutSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "PayoutBranchesPage" : "MainNavPage/PayoutBranchesPage");
            }
        }

        async void UPISetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "UPISetupPage" : "MainNavPage/UPISetupPage");
            }
        }

        async void CustomerSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "CustomerSetupPage" : "MainNavPage/CustomerSetupPage");
            }
        }

        async void CustomerGroupSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "CustomerGroupsPage" : "MainNavPage/CustomerGroupsPage");
            }
        }

        /// <summary>
        /// ProductsPage receives IsMaterial = false. Material setup sets the same key to true, but
        /// it targets ServicesPage.
        /// </summary>
        async void ProductSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                var navigationParams = new NavigationParameters()
                {
                    { "IsMaterial", false }
                };
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ProductsPage" : "MainNavPage/ProductsPage", navigationParams);
            }
        }

        /// <summary>
        /// Material and service setup both open ServicesPage and differ only in their parameter:
        /// this one sends IsMaterial = true, and ServiceSetup sends Service = true.
        /// </summary>
        async void MaterialSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                var navigationParams = new NavigationParameters()
                {
                    { "IsMaterial", true }
                };
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ServicesPage" : "MainNavPage/ServicesPage", navigationParams);
            }
        }

        /// <summary>
        /// The "Service" key differs from the "IsMaterial" key used above, so ServicesPage tells
        /// its two callers apart by which key is present.
        /// </summary>
        async void ServiceSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                var navigationParams = new NavigationParameters()
                {
                    { "Service", true }
                };
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ServicesPage" : "MainNavPage/ServicesPage", navigationParams);
            }
        }

        async void TierSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "TiersPage" : "MainNavPage/TiersPage");
            }
        }

        async void UserSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "UsersPage" : "MainNavPage/UsersPage");
            }
        }

        /// <summary>
        /// This handler is reachable only when the constructor left the AMC plan cell in place,
        /// which happens when the business category is All.
        /// </summary>
        async void AMCPlanSetup(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "AMCPlansPage" : "MainNavPage/AMCPlansPage");
            }
        }

        /// <summary>
        /// The invoice, statement and profit-and-loss report handlers match the others. Their cells
        /// are removed for job-card roles, so those users never trigger them.
        /// </summary>
        async void ReportsInvoice(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ReportsInvoicePage" : "MainNavPage/ReportsInvoicePage");
            }
        }

        async void ReportsStatement(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "StatementPage" : "MainNavPage/StatementPage");
            }
        }

        /// <summary>
        /// The expense report cell is not removed by any constructor rule, so this entry stays for
        /// every role and country.
        /// </summary>
        async void ReportsExpense(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ReportsExpensePage" : "MainNavPage/ReportsExpensePage");
            }
        }

        async void ReportsProfitandLoss(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ReportsProfitandLossPage" : "MainNavPage/ReportsProfitandLossPage");
            }
        }

        /// <summary>
        /// Opens the per-user job-card report. Its cell survives only when the module is
        /// subscribed, the role is not a job-card role and the branch is not in the USA.
        /// </summary>
        async void ReportsJobcard(object sender, EventArgs e)
        {
            if (this.BindingContext is SettingsPageViewModel viewModel)
            {
                await viewModel.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ReportsJobcardPage" : "MainNavPage/ReportsJobcardPage");
            }
        }
        #endregion
    }
}
