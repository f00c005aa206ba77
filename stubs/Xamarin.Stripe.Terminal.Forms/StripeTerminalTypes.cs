// Stand-in for the card terminal binding's data types (readers, discovery settings, connection
// results, the connection-token source) as the app's payment pages use them.
namespace Xamarin.Stripe.Terminal.Forms
{
    /// <summary>
    /// A card reader.
    /// </summary>
    public class StripeTerminalReader
    {
        public StripeTerminalReader(string serialNumber, float batteryLevel)
        {
            SerialNumber = serialNumber;
            BatteryLevel = batteryLevel;
        }

        public string SerialNumber { get; }

        /// <summary>
        /// Battery charge in percent.
        /// </summary>
        public float BatteryLevel { get; }
    }

    /// <summary>
    /// How to look for readers.
    /// </summary>
    public class StripeDiscoveryConfiguration
    {
        /// <summary>
        /// How long to look, in seconds.
        /// </summary>
        public int TimeOut { get; set; }

        public string DeviceType { get; set; }

        /// <summary>
        /// How readers are reached (for instance "BluetoothScan"). The spelling is the binding's.
        /// </summary>
        public string DiscoveyMethod { get; set; }

        public bool IsSimulated { get; set; }
    }

    /// <summary>
    /// The outcome of connecting to a reader.
    /// </summary>
    public class ReaderConnectionResult
    {
        public bool IsConnected { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// The source of the connection tokens the terminal service needs before it looks for readers.
    /// The stand-in reader service needs none.
    /// </summary>
    public class StripeTokenFetchService
    {
    }
}

namespace Stripe.Terminal
{
    internal static class StripeTerminalNamespace
    {
    }
}
