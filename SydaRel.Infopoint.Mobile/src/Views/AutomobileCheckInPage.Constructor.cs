/*
 * Constructs the check-in page by loading its XAML-defined controls, then calling
 * SetItemTemplates.
 */
using Xamarin.Forms;
using Xamarin.KeyboardHelper;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPage : ContentPage
    {
        public AutomobileCheckInPage()
        {
            // Must run first, since it creates the page's XAML controls.
            InitializeComponent();
            SetItemTemplates();
        }
    }
}
