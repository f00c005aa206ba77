/*
 * Code-behind for a compiled XAML Xamarin.Forms page, whose constructor only builds the layout
 * defined in markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Services.Abstractions;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.ViewModels.Base;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerBenefitsPage : ContentPage
    {
        public CustomerBenefitsPage()
        {
            // The XAML-generated InitializeComponent creates the page's controls; named elements
            // stay null until it runs.
            InitializeComponent();
        }
    }

}
