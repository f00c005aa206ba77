// Stand-in for Xamarin.Essentials: Connectivity, whether the phone reaches the internet (PhoneSettings.InternetAvailable).
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess networkAccess)
        {
            NetworkAccess = networkAccess;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => PhoneSettings.InternetAvailable ? NetworkAccess.Internet : NetworkAccess.None;

        /// <summary>
        /// Raised on the phone's main thread when <see cref="PhoneSettings.InternetAvailable"/> changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        internal static void OnConnectivityChanged()
        {
            var eventArgs = new ConnectivityChangedEventArgs(NetworkAccess);
            PhoneSettings.RunOnMainThread(() => ConnectivityChanged?.Invoke(null, eventArgs));
        }
    }
}
