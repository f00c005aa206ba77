/*
 * Code-behind for a Xamarin.Forms page whose content and layout come entirely from its XAML,
 * compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Subscription
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubscriptionEndedPage : ContentPage
    {
        public SubscriptionEndedPage()
        {
            // Builds the controls declared in the paired XAML; without it the page shows nothing.
            InitializeComponent();
        }
    }
}
