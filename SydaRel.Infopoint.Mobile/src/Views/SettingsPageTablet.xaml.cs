/*
 * Tablet settings page whose back press sends a message instead of navigating back, and whose
 * flyout pane stays shown after every navigation.
 */
using SydaRel.Infopoint.Mobile.Core;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPageTablet : MasterDetailPage, IMasterDetailPageOptions, IFlyoutPageOptions
    {
        public SettingsPageTablet()
        {
            InitializeComponent();
        }
        protected override bool OnBackButtonPressed()
        {
            MessagingCenter.Send<object>(LocalSettings.DummyObject, "MoveTaskToBack");
            // True marks the press handled on non-desktop devices, so the default back navigation
            // is skipped; on desktop it proceeds.
            return DeviceInfo.Idiom != DeviceIdiom.Desktop;
        }

        /// <summary>
        /// Prism reads this after each navigation.
        /// </summary>
        public bool IsPresentedAfterNavigation => true;
    }
}
