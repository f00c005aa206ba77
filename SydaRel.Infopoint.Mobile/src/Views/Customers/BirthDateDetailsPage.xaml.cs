/*
 * Xamarin.Forms page whose layout comes entirely from its compiled XAML; the code only builds it
 * on construction.
 */
namespace SydaRel.Infopoint.Mobile.Views.Customers {
    using System.Runtime.CompilerServices;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using System.Diagnostics.CodeAnalysis;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BirthDateDetailsPage : global::Xamarin.Forms.ContentPage {
        
        public BirthDateDetailsPage() {
            // Builds the views declared in XAML, so any code that uses them must run after this
            // call.
            this.InitializeComponent();
        }
    }
}
