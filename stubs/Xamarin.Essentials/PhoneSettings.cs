// Stand-in for Xamarin.Essentials: the settings of the stand-in phone that the device services read.
// The phone stand-in (stubs/Phone) sets them; until then they keep these defaults.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Xamarin.Essentials
{
    public static class PhoneSettings
    {
        private static string _dataFolder = Path.Combine(Path.GetTempPath(), "sydarel-phone-" + Guid.NewGuid().ToString("N"));

        private static Assembly _appAssembly;

        /// <summary>
        /// Raised when <see cref="DataFolder"/> changes, that is when another phone starts: the stand-ins of devices
        /// and payment services go back to their defaults then, so only a call made for this phone changes them.
        /// </summary>
        public static event Action DataFolderChanged;

        /// <summary>
        /// The phone's data folder: preferences, secure storage, app data and the camera folder live here.
        /// A fresh folder under the temp folder until the phone sets its own.
        /// </summary>
        public static string DataFolder
        {
            get => _dataFolder;
            set
            {
                if (_dataFolder == value)
                {
                    return;
                }
                _dataFolder = value;
                DataFolderChanged?.Invoke();
            }
        }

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
        /// Pixels per device-independent unit of the screen: 3 on the phone (1080 pixels across 360 units), 2 on the
        /// tablet (1600 across 800).
        /// </summary>
        public static double ScreenDensity => IsTablet ? 2 : 3;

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
        /// The app's assembly, whose version AppInfo reports. Null means the program's entry assembly.
        /// </summary>
        public static Assembly AppAssembly
        {
            get => _appAssembly ?? Assembly.GetEntryAssembly();
            set => _appAssembly = value;
        }

        /// <summary>
        /// The newest file in the folder (the latest written; of those, the last by name), or null when the folder
        /// is missing or empty: the file the camera, the gallery or the file picker hands over.
        /// </summary>
        public static FileInfo NewestFile(string folder)
        {
            var directory = new DirectoryInfo(folder);
            if (!directory.Exists)
            {
                return null;
            }
            return directory.GetFiles().OrderByDescending(file => file.LastWriteTimeUtc).ThenByDescending(file => file.Name).FirstOrDefault();
        }
    }
}
