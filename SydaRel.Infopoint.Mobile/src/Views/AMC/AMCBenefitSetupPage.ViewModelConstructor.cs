/*
 * Loads the page's XAML layout, then binds the page to the view model passed in by the caller.
 */
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    public partial class AMCBenefitSetupPage : ContentPage
    {
        private void InitializeComponent()
        {
            this.LoadFromXaml(typeof(AMCBenefitSetupPage));
        }

        public AMCBenefitSetupPage(AMCBenefitSetupPageViewModel viewModel)
        {
            InitializeComponent();

            // Bindings declared in the loaded XAML resolve against this view model.
            BindingContext = viewModel;
        }
    }
}
