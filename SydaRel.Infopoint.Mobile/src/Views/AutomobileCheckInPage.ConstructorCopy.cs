/*
 * Builds the check-in page by loading its XAML-declared layout on construction.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class AutomobileCheckInPage : ContentPage
    {
        /// <summary>
        /// Named controls stay null until InitializeComponent has run.
        /// </summary>
        public AutomobileCheckInPage()
            => InitializeComponent();
    }
}
