using SydaRel.Infopoint.Phone;

namespace SydaRel.Infopoint.Mobile.Start
{
    /// <summary>
    /// Starts the stand-in phone, the app on it, and hands over to the phone's keyboard.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = PhoneOptions.Parse(args);
            using var phone = StandInPhone.Start(options);
            // Devices in reach of the phone (its Bluetooth), as a person pairs them: a card reader
            // (--card-reader SERIAL) and a Star cash drawer (--cash-drawer PORT, e.g. BT:mPOP).
            for (var index = 0; index + 1 < options.OtherArguments.Count; index++)
            {
                if (options.OtherArguments[index] == "--card-reader")
                {
                    Xamarin.Stripe.Terminal.Forms.StripeTerminalService.ConfiguredReaders.Add(new Xamarin.Stripe.Terminal.Forms.StripeTerminalReader(options.OtherArguments[index + 1], 100f));
                }
                else if (options.OtherArguments[index] == "--cash-drawer")
                {
                    StarIoWrapper.Port.DevicesInReach.Add(new StarIoWrapper.PortInfo(options.OtherArguments[index + 1], "Star cash drawer"));
                }
            }

            AppStart.Launch(phone);
            phone.RunConsole();
        }
    }
}
