/*
 * Xamarin.Forms page code-behind whose constructor only loads the layout declared in XAML.
 */
using SydaRel.Infopoint.Mobile.ViewModels;
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class PayoutsPage : ContentPage
    {
        public PayoutsPage()
        {
            // Builds the XAML-declared controls, so named elements are null until this runs.
            InitializeComponent();
        }
    }
}
