/*
 * Backs a Xamarin.Forms page whose XAML layout is compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Admin {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BusinessConfigPage : ContentPage {

        public BusinessConfigPage() {

            // Builds the page's controls from its XAML markup.
            this.InitializeComponent();
        }
    }
}
