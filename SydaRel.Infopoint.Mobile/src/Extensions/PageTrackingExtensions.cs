using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace SydaRel.Infopoint.Shared.Extensions
{
    public static class PageTrackingExtensions
    {
        /// <summary>
        /// Reports what the user did on the page to App Center, with the page's name.
        /// </summary>
        public static void TrackUserAction(this Page page, string action)
        {
            Analytics.TrackEvent(action, new Dictionary<string, string> { { "Page", page.GetType().Name } });
        }

        /// <summary>
        /// Reports an error the page caught to App Center, with the page's name, the method it
        /// happened in and which message was sent.
        /// </summary>
        public static void TrackError(this Page page, string message, string method, string source)
        {
            Crashes.TrackError(new Exception(message), new Dictionary<string, string>
            {
                { "Page", page.GetType().Name },
                { "Method", method },
                { "Source", source },
            });
        }
    }
}
