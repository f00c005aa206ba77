// Stand-in for App Center (Microsoft.AppCenter, .Crashes, .Analytics): the start is recorded, errors and events are printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly List<Type> startedServices = new List<Type>();

        /// <summary>Whether <see cref="Start"/> was called.</summary>
        public static bool Configured { get; private set; }

        /// <summary>The services named at start.</summary>
        public static IReadOnlyList<Type> StartedServices
        {
            get
            {
                lock (startedServices)
                {
                    return startedServices.ToList();
                }
            }
        }

        /// <summary>Records that the services were started; nothing is sent anywhere.</summary>
        public static void Start(string appSecret, params Type[] services)
        {
            lock (startedServices)
            {
                Configured = true;
                foreach (var service in services ?? Array.Empty<Type>())
                {
                    if (!startedServices.Contains(service))
                    {
                        startedServices.Add(service);
                    }
                }
            }
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        /// <summary>Prints the error (<c>[error] …</c>) to standard error.</summary>
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            var details = properties == null || properties.Count == 0 ? string.Empty : " (" + string.Join(", ", properties.Select(property => property.Key + "=" + property.Value)) + ")";
            Console.Error.WriteLine($"[error] {exception?.GetType().Name}: {exception?.Message}{details}");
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
