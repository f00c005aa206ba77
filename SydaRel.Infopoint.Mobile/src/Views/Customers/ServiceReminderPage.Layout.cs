/*
 * Builds the page in code, binding its buttons, two-way date pickers and visit list to view-model
 * properties by name.
 */
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceReminderPage : ContentPage
    {
        /// <summary>
        /// Repeats the item template once per entry in CustomerVisits.
        /// </summary>
        private StackLayout VisitsView;

        #region Constructor
        public ServiceReminderPage()
        {
            InitializeComponent();
        }
        #endregion

        private void InitializeComponent()
        {
            var homeButton = new Button { Text = "Home" };
            homeButton.SetBinding(Button.CommandProperty, nameof(ServiceReminderPageViewModel.CommandGoHome));

            var fromDatePicker = new DatePicker();
            fromDatePicker.SetBinding(DatePicker.DateProperty, nameof(ServiceReminderPageViewModel.FromDate), BindingMode.TwoWay);

            var toDatePicker = new DatePicker();
            toDatePicker.SetBinding(DatePicker.DateProperty, nameof(ServiceReminderPageViewModel.ToDate), BindingMode.TwoWay);

            var submitButton = new Button { Text = "Submit" };
            submitButton.SetBinding(Button.CommandProperty, nameof(ServiceReminderPageViewModel.CommandSubmit));

            VisitsView = new StackLayout();
            VisitsView.SetBinding(BindableLayout.ItemsSourceProperty, nameof(ServiceReminderPageViewModel.CustomerVisits));
            BindableLayout.SetItemTemplate(VisitsView, new DataTemplate(() => new ServiceReminderItemTemplate().LoadDataTemplate()));

            Content = new StackLayout
            {
                Children =
                {
                    homeButton,
                    fromDatePicker,
                    toDatePicker,
                    submitButton,
                    new ScrollView { Content = VisitsView }
                }
            };
        }
    }
}
