// Stand-in for Xamarin.Essentials: the settings of the stand-in phone that the device services read.
// The phone stand-in (stubs/Phone) sets them; until then they keep these defaults.
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace Xamarin.Essentials
{
    public static class PhoneSettings
    {
        private static bool _internetAvailable = true;

        private static Assembly _appAssembly;

        /// <summary>
        /// The phone's data folder: preferences, secure storage, app data and the camera folder live here.
        /// </summary>
        public static string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "sydarel-phone");

        /// <summary>
        /// The photos and videos the camera "takes" and the gallery offers: the newest file here is the one taken or picked.
        /// </summary>
        public static string CameraFolder => Path.Combine(DataFolder, "camera");

        /// <summary>
        /// The documents the file picker offers: the newest file here is the one picked.
        /// </summary>
        public static string FilesFolder => Path.Combine(DataFolder, "files");

        /// <summary>
        /// True when the phone is a tablet.
        /// </summary>
        public static bool IsTablet { get; set; }

        /// <summary>
        /// Where the phone stands.
        /// </summary>
        public static double Latitude { get; set; } = 12.9716;

        public static double Longitude { get; set; } = 77.5946;

        /// <summary>
        /// Whether the phone has an enrolled fingerprint, and whether the next scan matches.
        /// </summary>
        public static bool FingerprintAvailable { get; set; }

        public static bool FingerprintMatches { get; set; }

        /// <summary>
        /// The phone's UI loop; work for the main thread is posted here. Null runs it at once.
        /// </summary>
        public static SynchronizationContext MainThreadContext { get; set; }

        /// <summary>
        /// Whether the phone reaches the internet; a change raises Connectivity.ConnectivityChanged.
        /// </summary>
        public static bool InternetAvailable
        {
            get => _internetAvailable;
            set
            {
                if (_internetAvailable == value)
                {
                    return;
                }
                _internetAvailable = value;
                Connectivity.OnConnectivityChanged();
            }
        }

        /// <summary>
        /// The app's assembly, whose version AppInfo reports. Null means the program's entry assembly.
        /// </summary>
        public static Assembly AppAssembly
        {
            get => _appAssembly ?? Assembly.GetEntryAssembly();
            set => _appAssembly = value;
        }

        /// <summary>
        /// Posts the action to <see cref="MainThreadContext"/>, or runs it at once when there is none.
        /// </summary>
        internal static void RunOnMainThread(Action action)
        {
            var context = MainThreadContext;
            if (context == null)
            {
                action();
            }
            else
            {
                context.Post(_ => action(), null);
            }
        }
    }
}
