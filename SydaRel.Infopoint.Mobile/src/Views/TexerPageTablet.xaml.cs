/*
 * Tablet page that notifies the tap-target services as it appears and disappears and, each time it
 * is sized, rescales its layout to a fixed width of 1080 units. The allocated height is converted
 * into those units, stored in hsizzz and applied to MainWrapper with an 800 minimum. The text
 * entry is also given fixed dimensions.
 */
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.ViewModels;
using SydaRel.Infopoint.Mobile.Controls;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using MediaManager;
using MediaManager.Media;
using MediaManager.Player;
using MediaManager.Playback;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TexerPageTablet : ContentPage
    {
        public TexerPageTablet()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            this.GetServices<IMarkUnAviableTapTarget>()?.Invoke(this, EventArgs.Empty);
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            this.GetServices<IMarkAviableTapTarget>()?.Invoke(this, EventArgs.Empty);
            base.OnAppearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            if (width > 0)
            {
                // Unlike the phone page, the full width maps to 1080 with no margin or barcode
                // term, so hheight = height × width / 1080; for example, width 540 and height 1600
                // give a ratio of 2 and hheight of 800.
                double size = width;
                double ratio = 1080 / size;
                double hheight = height / ratio;
                hsizzz = hheight;
                OnHeightResized(hheight);
            }
            base.OnSizeAllocated(width, height);
        }

        public void OnHeightResized(double height)
        {
            this.MainWrapper.WidthRequest = 1080;
            this.MainWrapper.MinimumHeightRequest = height < 800 ? 800 : height;
            this.MainWrapper.HeightRequest = height < 800 ? 800 : height;

            // The entry's size is fixed on every resize and does not depend on the computed
            // height.
            this.textEntry.WidthRequest = 900;
            this.textEntry.HeightRequest = 50;
            this.textEntry.MinimumHeightRequest = 50;
        }
    }

}
