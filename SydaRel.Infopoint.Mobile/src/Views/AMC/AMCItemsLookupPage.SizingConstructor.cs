/*
 * Builds the lookup page, setting Sizing to six size labels, XS through XXL, and then loading its
 * compiled XAML.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Mobile.ViewModels.AMC;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views.AMC
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AMCItemsLookupPage : ContentPage
    {
        public AMCItemsLookupPage()
        {
            Sizing = new List<string>
            {
                "XS", "SM", "MD", "LG", "XL", "XXL"
            };

            // Runs after Sizing is set, so the list already exists while the markup loads.
            InitializeComponent();

        }
    }
}
