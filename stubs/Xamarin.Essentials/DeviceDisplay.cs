// Stand-in for Xamarin.Essentials: DeviceDisplay, the stand-in phone's screen in pixels (a tablet's when PhoneSettings.IsTablet is set).
namespace Xamarin.Essentials
{
    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double density)
        {
            Width = width;
            Density = density;
        }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public double Width { get; }

        /// <summary>
        /// Pixels per device-independent unit.
        /// </summary>
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(PhoneSettings.IsTablet ? 1600 : 1080, PhoneSettings.ScreenDensity);
    }
}
