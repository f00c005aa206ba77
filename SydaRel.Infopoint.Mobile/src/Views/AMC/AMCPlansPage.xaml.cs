/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; the constructor only
 * builds its content.
 */
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCPlansPage : ContentPage
    {
        public AMCPlansPage()
        {
            // Loads the XAML layout; named elements from the XAML stay null until this call runs.
            InitializeComponent();
        }
    }
}
