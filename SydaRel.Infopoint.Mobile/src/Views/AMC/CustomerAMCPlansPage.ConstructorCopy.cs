/*
 * Defines a parameterless constructor for the compiled-XAML CustomerAMCPlansPage that only loads
 * the page's XAML layout.
 */
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.Views.Base;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerAMCPlansPage : ContentPage {
        public CustomerAMCPlansPage() {
            // InitializeComponent builds the controls declared in the page's XAML, so code that
            // touches those controls must run after it.
            InitializeComponent();
        }
    }
}
