// Stand-in for App Center (Microsoft.AppCenter, .Crashes, .Analytics): the start, errors and events are printed
// on standard output, which the phone shows; nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        /// <summary>Records the start (<c>[appcenter] …</c>) with the services asked for.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            Console.Out.WriteLine($"[appcenter] started: {string.Join(", ", services.Select(service => service.Name))}");
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>Prints the error (<c>[error] …</c>) to standard output, so the phone's output shows it.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var details = properties == null || properties.Count == 0 ? string.Empty : " (" + string.Join(", ", properties.Select(property => property.Key + "=" + property.Value)) + ")";
            Console.Out.WriteLine($"[error] {exception?.GetType().Name}: {exception?.Message}{details}");
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        /// <summary>Prints the event (<c>[event] …</c>) to standard output.</summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            var details = properties == null || properties.Count == 0 ? string.Empty : " (" + string.Join(", ", properties.Select(property => property.Key + "=" + property.Value)) + ")";
            Console.WriteLine($"[event] {name}{details}");
        }
    }
}
