/*
 * A Xamarin.Forms page whose content is defined in its companion XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Subscription
{
    public partial class SubscriptionsPage : ContentPage
    {
        public SubscriptionsPage()
        {
            // Builds the page's controls from the XAML before anything can use them.
            InitializeComponent();
        }
    }
}
