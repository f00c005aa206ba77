/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from compiled XAML.
 */
using SydaRel.Infopoint.Mobile.Converters;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels.Customers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.Customers
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class SelectCheckoutOptionsPage : ContentPage
    {
        public SelectCheckoutOptionsPage ()
        {
            // Builds the controls declared in XAML, and named elements stay null until this runs.
            InitializeComponent ();
        }
    }
}
