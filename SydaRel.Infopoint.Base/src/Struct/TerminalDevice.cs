/*
 * Holds a device's type, model and serial, how the device is discovered, and a discovery timeout
 * whose unit this class does not fix.
 */
using System;
namespace SydaRel.Infopoint.Base.Struct
{
    public class TerminalDevice
    {
        public TerminalDevice()
        {
        }

        public string Type { get; set; }

        public string Model { get; set; }

        public string Serial { get; set; }

        public string DiscoveryMethod { get; set; }

        public int DiscoveryTimeout { get; set; }
    }
}
