/*
 * Page that notifies the tap-target services as it appears and disappears and, on every size
 * change, scales a wrapper fixed at 1080 units wide. It converts the allocated height into wrapper
 * units, adds the height of barcodehh, stores the sum in hsizzz and applies it to MainWrapper with
 * an 855 minimum.
 */
using SydaRel.Infopoint.Mobile.Services;
using SydaRel.Infopoint.Mobile.Extensions;
using SydaRel.Infopoint.Mobile.ViewModels;
using Prism.Navigation;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SydaRel.Infopoint.Mobile.Controls;
using Device = Xamarin.Forms.Device;
using MediaManager;
using MediaManager.Media;
using MediaManager.Player;
using MediaManager.Playback;

namespace SydaRel.Infopoint.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TexerPage : ContentPage
    {
        public TexerPage()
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
                // Subtracting a 50-unit margin from the width and dividing by 2.2 gives the scaled
                // size. For example, width 1130 and height 1000 give a size of about 490.9, a
                // ratio of 2.2 and hheight of about 454.5; with barcodehh 100 tall, the request is
                // 554.5, which is then raised to 855.
                double size = (width - 50) / 2.2;
                double ratio = 1080 / size;
                double hheight = height / ratio;
                hsizzz = hheight + barcodehh.Height;
                OnHeightResized(hheight + barcodehh.Height);
            }
            base.OnSizeAllocated(width, height);
        }

        public void OnHeightResized(double height)
        {
            this.MainWrapper.WidthRequest = 1080;
            // Heights below 855 are raised to 855, and both the minimum and the actual request get
            // the same value.
            this.MainWrapper.MinimumHeightRequest = height < 855 ? 855 : height;
            this.MainWrapper.HeightRequest = height < 855 ? 855 : height;
        }
    }

}
