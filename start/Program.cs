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
            AppStart.Launch(phone);
            phone.RunConsole();
        }
    }
}
