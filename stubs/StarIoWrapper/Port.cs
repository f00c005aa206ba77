// Stand-in for StarIoWrapper's ports (PortInfo, Port, IPrinterStatus): the Star devices within reach
// of the phone are the ones a test or the phone stand-in puts in Port.DevicesInReach (none by
// default, as with no printer paired; emptied again when another phone starts, PhoneSettings.DataFolderChanged).
// A device in reach is always online.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;

namespace StarIoWrapper
{
    /// <summary>
    /// A device found by <see cref="Port.SearchPrinter"/>. A value type, so a setting that was
    /// never assigned reads as a device with a blank port name, which is how the app tests for
    /// "no cash drawer chosen yet".
    /// </summary>
    public struct PortInfo
    {
        public PortInfo(string portName, string modelName)
        {
            PortName = portName;
            ModelName = modelName;
        }

        /// <summary>
        /// The port the device answers on, prefixed by how it is reached ("BT:", "TCP:", "USB:").
        /// </summary>
        public string PortName { get; }

        public string ModelName { get; }
    }

    /// <summary>
    /// The status a device reports.
    /// </summary>
    public interface IPrinterStatus
    {
        bool Offline { get; }
    }

    /// <summary>
    /// An open connection to a device, and the search for devices.
    /// </summary>
    public class Port
    {
        static Port()
        {
            PhoneSettings.DataFolderChanged += () =>
            {
                lock (DevicesInReach)
                {
                    DevicesInReach.Clear();
                }
            };
        }

        private Port(PortInfo device)
        {
            Device = device;
        }

        /// <summary>
        /// The devices the phone can reach. Empty by default and for each new phone; a test adds one
        /// (for instance <c>new PortInfo("BT:Star Micronics", "mPOP")</c>) to pair a cash drawer.
        /// </summary>
        public static List<PortInfo> DevicesInReach { get; } = new List<PortInfo>();

        public PortInfo Device { get; }

        /// <summary>
        /// Lists the devices in reach whose port name starts with <paramref name="target"/>
        /// ("BT:" for Bluetooth; an empty target lists all).
        /// </summary>
        public static IList<PortInfo> SearchPrinter(string target)
        {
            lock (DevicesInReach)
            {
                return DevicesInReach
                    .Where(device => string.IsNullOrEmpty(target) || (device.PortName ?? string.Empty).StartsWith(target, StringComparison.OrdinalIgnoreCase))
                    .ToList();
            }
        }

        /// <summary>
        /// Opens the device on <paramref name="portName"/>, or answers null when no such device is
        /// in reach.
        /// </summary>
        public static Port GetPort(string portName, string portSettings, int timeoutMilliseconds)
        {
            var device = FindDevice(portName);
            return device.HasValue ? new Port(device.Value) : null;
        }

        public static void ReleasePort(Port port)
        {
        }

        /// <summary>
        /// Reads the status at the start of a checked block of commands.
        /// </summary>
        public IPrinterStatus BeginCheckedBlock()
        {
            return new PrinterStatus(FindDevice(Device.PortName) == null);
        }

        internal static PortInfo? FindDevice(string portName)
        {
            if (string.IsNullOrWhiteSpace(portName))
            {
                return null;
            }

            lock (DevicesInReach)
            {
                foreach (var device in DevicesInReach)
                {
                    if (string.Equals(device.PortName, portName, StringComparison.OrdinalIgnoreCase))
                    {
                        return device;
                    }
                }
            }

            return null;
        }
    }

    internal sealed class PrinterStatus : IPrinterStatus
    {
        public PrinterStatus(bool offline)
        {
            Offline = offline;
        }

        public bool Offline { get; }
    }
}
