using System;
using Microsoft.AppCenter.Crashes;

namespace SydaRel.Infopoint.Mobile.Helpers
{
    /// <summary>
    /// Reports to App Center.
    /// </summary>
    public static class AppCenterHelper
    {
        /// <summary>
        /// Reports an error the page caught and showed to the user.
        /// </summary>
        public static void TrackEvent(Exception exception)
        {
            Crashes.TrackError(exception);
        }
    }
}
