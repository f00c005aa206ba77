using SydaRel.Infopoint.Mobile.Resx;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCPlanCheckoutPage : ContentPage
    {
        /// <summary>
        /// The page has no XAML: its view is built here. The customer search and its results (the
        /// customer row), the chosen customer's vehicles (the vehicle card) and the plans on sale
        /// (the plan row); choosing a plan goes on to the payment.
        /// </summary>
        private void InitializeComponent()
        {
            Title = AppResources.StringAMCPlans;

            var search = new SearchBar { Placeholder = AppResources.StringSelectCustomer };
            search.SetBinding(SearchBar.TextProperty, nameof(AMCPlanCheckoutPageViewModel.SearchText));
            search.SetBinding(SearchBar.SearchCommandProperty, nameof(AMCPlanCheckoutPageViewModel.CommandSearch));

            var customers = new ListView { HasUnevenRows = true, ItemTemplate = CreateCustomerItemTemplate() };
            customers.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(AMCPlanCheckoutPageViewModel.Customers));

            var customer = new Label { FontAttributes = FontAttributes.Bold };
            customer.SetBinding(Label.TextProperty, "Customer.UserName");

            var vehicles = new ListView { HasUnevenRows = true, Header = AppResources.StringSelectVehicle, ItemTemplate = CreateVehicleItemTemplate() };
            vehicles.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(AMCPlanCheckoutPageViewModel.Vehicles));

            var plans = new ListView { HasUnevenRows = true, Header = AppResources.StringSelectPlan, ItemTemplate = new DataTemplate(new PlanCellTemplate().LoadDataTemplate) };
            plans.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(AMCPlanCheckoutPageViewModel.Plans));

            Content = new StackLayout { Children = { search, customers, customer, vehicles, plans } };
        }
    }
}
