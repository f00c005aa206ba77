using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.ViewModels.Subscription;

namespace SydaRel.Infopoint.Mobile.Views.Subscription
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class SubscriptionsPage : ContentPage
    {
        public SubscriptionsPage()
        {
            // Builds the XAML tree; it must run before any property is set in code.
            InitializeComponent();

            // Throws if the "ThemeColor" resource is missing or isn't a Color, since the cast is
            // unchecked.
            BackgroundColor = (Color)Application.Current.Resources["ThemeColor"];

            // The rows are the templates built in code: a plan card that subscribes when tapped,
            // and a payment row.
            plansList.ItemTemplate = new DataTemplate(new PlanCardTemplate().LoadDataTemplate);
            paymentsList.ItemTemplate = new DataTemplate(LoadDataTemplate);
        }
    }
}
