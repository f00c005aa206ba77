/*
 * Backs a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Settings {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewCustomerEnquiryPage : ContentPage {
        public ViewCustomerEnquiryPage() {
            // Builds the XAML-declared controls; they don't exist before this call.
            InitializeComponent();
        }
    }
}
