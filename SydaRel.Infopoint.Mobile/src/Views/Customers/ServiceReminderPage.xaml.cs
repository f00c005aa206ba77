/*
 * Xamarin.Forms page code-behind whose XAML is compiled at build time and loaded by the
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceReminderPage : ContentPage
    {
        public ServiceReminderPage()
        {
            // Builds the controls declared in the XAML; without this call the page shows no
            // content.
            this.InitializeComponent();
        }
    }
}
