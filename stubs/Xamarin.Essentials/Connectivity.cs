// Stand-in for Xamarin.Essentials: Connectivity. The stand-in phone is always online, so its connection never changes.
using System;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    /// <summary>
    /// What <see cref="Connectivity.ConnectivityChanged"/> would carry; the app's handler reads nothing from it.
    /// </summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        /// <summary>
        /// Never raised: the connection never changes.
        /// </summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
            }
            remove
            {
            }
        }
    }
}
