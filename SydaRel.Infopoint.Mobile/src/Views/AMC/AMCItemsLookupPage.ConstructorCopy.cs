/*
 * Gives the compiled-XAML lookup page a parameterless constructor that only builds the controls
 * defined in its markup.
 */
using SydaRel.Infopoint.Mobile.Resources.Base;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using SydaRel.Infopoint.Mobile.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCItemsLookupPage : ContentPage
    {
        public AMCItemsLookupPage()
        {
            // Without this call, the controls from the page's markup are never created.
            InitializeComponent();
        }
    }
}
