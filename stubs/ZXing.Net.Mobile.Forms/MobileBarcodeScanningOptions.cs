// Stand-in for ZXing.Mobile's scanning options and camera resolution, as the scanner page sets them.
using System.Collections.Generic;

namespace ZXing.Mobile
{
    /// <summary>
    /// Picks one of the camera's resolutions.
    /// </summary>
    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    /// <summary>
    /// How the scanner reads codes.
    /// </summary>
    public class MobileBarcodeScanningOptions
    {
        /// <summary>
        /// Spend more time per frame to find a code.
        /// </summary>
        public bool TryHarder { get; set; }

        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
    }

    /// <summary>
    /// A camera resolution in pixels.
    /// </summary>
    public class CameraResolution
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}
