/*
 * Code-behind for a Xamarin.Forms page whose layout is defined in XAML.
 */
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class VisitDetailsPage : ContentPage
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the page's XAML.
        /// </summary>
        public VisitDetailsPage() => InitializeComponent();
    }
}
