/*
 * Handles taps on the settings menu by reading the view's binding context as a
 * SettingsPageViewModel, then either navigating to a report or enquiry page or logging out. Each
 * handler does nothing when the binding context is any other type. On phones the bare page name is
 * navigated to; on other device idioms it is prefixed with "MainNavPage/".
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SydaRel.Infopoint.Mobile.Views.Base
{
    public partial class SettingsTemplate : ContentView
    {
        async void ReportsEmployee(object sender, System.EventArgs e)
        {
            if (BindingContext is SettingsPageViewModel vm)
            {
                // Barber businesses get the staff performance report, and every other category
                // gets the employee report.
                if (App.BusinessEntityConfiguration.Category == global::SydaRel.Infopoint.Base.BusinessCategories.Barber)
                {
                    await vm.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ReportsStaffPerformancePage" : "MainNavPage/ReportsStaffPerformancePage");
                }
                else
                {
                    await vm.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "ReportsEmployeePage" : "MainNavPage/ReportsEmployeePage");
                }
            }
        }

        async void ReportsAllJobcards(object sender, System.EventArgs e)
        {
            if (BindingContext is SettingsPageViewModel vm)
            {
                await vm.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "AllBusinessJobcardsReportPage" : "MainNavPage/AllBusinessJobcardsReportPage");
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one does not navigate itself and instead passes logout
        /// straight to the view model.
        /// </summary>
        void Logout(object sender, System.EventArgs e)
        {
            if (BindingContext is SettingsPageViewModel vm)
            {
                vm.Logout();
            }
        }

        async void CustomerEnquiries(object sender, System.EventArgs e)
        {
            if (BindingContext is SettingsPageViewModel vm)
            {
                await vm.NavigationService.NavigateAsync(DeviceInfo.Idiom == DeviceIdiom.Phone ? "CustomerEnquiriesPage" : "MainNavPage/CustomerEnquiriesPage");
            }
        }
    }
}
