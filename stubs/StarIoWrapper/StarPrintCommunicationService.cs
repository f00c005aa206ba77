// Stand-in for StarIoWrapper's StarPrintCommunicationService: builds the cash drawer kick for the
// emulation and peripheral channel it is given (004's StarIoExtEmulation and SCBPeripheralChannel),
// and hands commands to the stand-in device, which writes what it received to the console.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using ZalvoVel.iOS;

namespace StarIoWrapper
{
    /// <summary>
    /// Builds printer commands and talks to a device on a port.
    /// </summary>
    /// <remarks>
    /// The result the callbacks receive is the app's own result enum (Success, GetPortError, …), so
    /// a callback is taken as a delegate whose first parameter is that enum; the result is handed
    /// over by member name.
    /// </remarks>
    public static class StarPrintCommunicationService
    {
        private const byte Escape = 0x1B;

        /// <summary>
        /// The commands that pulse the cash drawer on <paramref name="channel"/>. Star emulations
        /// take a single control byte (BEL for the first drawer, SUB for the second); ESC/POS
        /// emulations take "ESC p m t1 t2" (pin m, 50 ms on, 500 ms off). No emulation gives no
        /// commands.
        /// </summary>
        public static byte[] CreateData(StarIoExtEmulation emulation, SCBPeripheralChannel channel)
        {
            switch (emulation)
            {
                case StarIoExtEmulation.StarPRNT:
                case StarIoExtEmulation.StarPRNTL:
                case StarIoExtEmulation.StarLine:
                case StarIoExtEmulation.StarGraphic:
                case StarIoExtEmulation.StarDotImpact:
                    return new[] { channel == SCBPeripheralChannel.No1 ? (byte)0x07 : (byte)0x1A };
                case StarIoExtEmulation.EscPos:
                case StarIoExtEmulation.EscPosMobile:
                    return new byte[] { Escape, (byte)'p', channel == SCBPeripheralChannel.No1 ? (byte)0 : (byte)1, 25, 250 };
                default:
                    return Array.Empty<byte>();
            }
        }

        /// <summary>
        /// Sends <paramref name="commands"/> to the device on <paramref name="portName"/> and calls
        /// <paramref name="callback"/> (one parameter: the result) with Success, or with
        /// GetPortError when no such device is in reach.
        /// </summary>
        public static void SendCommands(byte[] commands, string portName, string portSettings, int timeoutMilliseconds, Delegate callback)
        {
            if (Port.FindDevice(portName) == null)
            {
                Report(callback, "GetPortError", null);
                return;
            }

            Console.WriteLine($"[star device {portName}] received {commands?.Length ?? 0} bytes: {string.Join(" ", (commands ?? Array.Empty<byte>()).Select(value => value.ToString("X2")))}{DescribeDrawerPulse(commands)}");
            Report(callback, "Success", null);
        }

        /// <summary>
        /// Asks the device on <paramref name="portName"/> for its status and calls
        /// <paramref name="callback"/> (parameters: the result and the <see cref="IPrinterStatus"/>).
        /// </summary>
        public static void GetDeviceStatus(string portName, string portSettings, int timeoutMilliseconds, Delegate callback)
        {
            var online = Port.FindDevice(portName) != null;
            Report(callback, online ? "Success" : "GetPortError", new PrinterStatus(!online));
        }

        private static string DescribeDrawerPulse(byte[] commands)
        {
            if (commands == null || commands.Length == 0)
            {
                return string.Empty;
            }

            if (commands.Length == 1 && (commands[0] == 0x07 || commands[0] == 0x1A))
            {
                return $" (cash drawer {(commands[0] == 0x07 ? 1 : 2)} opened)";
            }

            if (commands.Length == 5 && commands[0] == Escape && commands[1] == (byte)'p')
            {
                return $" (cash drawer {commands[2] + 1} opened)";
            }

            return string.Empty;
        }

        private static void Report(Delegate callback, string resultName, IPrinterStatus status)
        {
            if (callback == null)
            {
                return;
            }

            ParameterInfo[] parameters = callback.GetType().GetMethod("Invoke").GetParameters();
            if (parameters.Length == 0 || !parameters[0].ParameterType.IsEnum)
            {
                throw new ArgumentException("The callback's first parameter must be the result enum.", nameof(callback));
            }

            var arguments = new object[parameters.Length];
            arguments[0] = Enum.Parse(parameters[0].ParameterType, resultName);
            if (parameters.Length > 1)
            {
                arguments[1] = status;
            }

            try
            {
                callback.DynamicInvoke(arguments);
            }
            catch (TargetInvocationException exception) when (exception.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
            }
        }
    }
}
