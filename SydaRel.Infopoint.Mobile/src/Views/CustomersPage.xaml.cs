/*
 * Customers page that overrides back-button handling: desktop keeps default behaviour, other
 * devices broadcast a "MoveTaskToBack" message instead.
 */
using SydaRel.Infopoint.Mobile.Core;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Mobile.Views
{
    public partial class CustomersPage : ContentPage
    {
        public CustomersPage()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            if (Device.Idiom == TargetIdiom.Desktop)
                return false;

            MessagingCenter.Send<object>(LocalSettings.DummyObject, "MoveTaskToBack");

            // Returning true marks the press as handled, so Xamarin.Forms skips its default back
            // navigation.
            return true;
        }
    }
}
