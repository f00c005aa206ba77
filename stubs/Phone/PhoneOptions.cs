// Stand-in for the phone: the device settings of a run (idiom, data folder, position, fingerprint), read from command-line flags.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Xamarin.Essentials;

namespace SydaRel.Infopoint.Phone
{
    /// <summary>
    /// How the stand-in phone is set up for a run.
    /// </summary>
    public sealed class PhoneOptions
    {
        private static readonly double defaultLatitude = PhoneSettings.Latitude;
        private static readonly double defaultLongitude = PhoneSettings.Longitude;

        /// <summary>
        /// The flags <see cref="Parse"/> understands, for a program's usage text.
        /// </summary>
        public const string Usage =
            "--tablet                 a tablet instead of a phone\n" +
            "--data DIR               the phone's data folder (preferences, secure storage, app data, camera);\n" +
            "                         without it, a fresh folder under the temp folder\n" +
            "--position LAT,LON       where the phone stands\n" +
            "--fingerprint            a fingerprint is enrolled and the next scans match\n" +
            "--fingerprint-mismatch   a fingerprint is enrolled but the scans do not match\n" +
            "--quiet                  do not echo the phone's output to the console (it is still kept for ReadOutput)";

        public bool IsTablet { get; set; }

        /// <summary>
        /// The phone's data folder; created when the phone starts, with a <c>camera</c> folder inside.
        /// Unless one is given, each run gets a fresh folder under the temp folder.
        /// </summary>
        public string DataFolder { get; set; } = Path.Combine(Path.GetTempPath(), "sydarel-phone-" + Guid.NewGuid().ToString("N"));

        public double Latitude { get; set; } = defaultLatitude;

        public double Longitude { get; set; } = defaultLongitude;

        public bool FingerprintAvailable { get; set; }

        public bool FingerprintMatches { get; set; }

        /// <summary>
        /// False keeps the phone's output off the console; it is still recorded for <see cref="StandInPhone.ReadOutput"/>.
        /// </summary>
        public bool EchoOutput { get; set; } = true;

        /// <summary>
        /// The arguments that were not phone flags, in order, for the start program.
        /// </summary>
        public List<string> OtherArguments { get; } = new List<string>();

        /// <summary>
        /// Reads the phone flags out of a program's arguments; anything else lands in <see cref="OtherArguments"/>.
        /// </summary>
        public static PhoneOptions Parse(IEnumerable<string> arguments)
        {
            var options = new PhoneOptions();
            using (var argument = arguments.GetEnumerator())
            {
                while (argument.MoveNext())
                {
                    switch (argument.Current)
                    {
                        case "--tablet":
                            options.IsTablet = true;
                            break;
                        case "--data":
                            options.DataFolder = Path.GetFullPath(NextValue(argument, "--data"));
                            break;
                        case "--position":
                            var position = NextValue(argument, "--position").Split(',');
                            if (position.Length != 2)
                            {
                                throw new ArgumentException("--position takes LATITUDE,LONGITUDE");
                            }
                            options.Latitude = double.Parse(position[0], CultureInfo.InvariantCulture);
                            options.Longitude = double.Parse(position[1], CultureInfo.InvariantCulture);
                            break;
                        case "--fingerprint":
                            options.FingerprintAvailable = true;
                            options.FingerprintMatches = true;
                            break;
                        case "--fingerprint-mismatch":
                            options.FingerprintAvailable = true;
                            options.FingerprintMatches = false;
                            break;
                        case "--quiet":
                            options.EchoOutput = false;
                            break;
                        default:
                            options.OtherArguments.Add(argument.Current);
                            break;
                    }
                }
            }
            return options;
        }

        private static string NextValue(IEnumerator<string> argument, string flag)
        {
            if (!argument.MoveNext())
            {
                throw new ArgumentException(flag + " needs a value");
            }
            return argument.Current;
        }

        /// <summary>
        /// Hands the settings to the device services and makes the data folder.
        /// </summary>
        internal void Apply()
        {
            DataFolder = Path.GetFullPath(DataFolder);
            Directory.CreateDirectory(Path.Combine(DataFolder, "camera"));
            PhoneSettings.DataFolder = DataFolder;
            PhoneSettings.IsTablet = IsTablet;
            PhoneSettings.Latitude = Latitude;
            PhoneSettings.Longitude = Longitude;
            PhoneSettings.FingerprintAvailable = FingerprintAvailable;
            PhoneSettings.FingerprintMatches = FingerprintMatches;
            // Code that asks .NET for the per-user data folders lands inside the phone's data folder too.
            var localData = Directory.CreateDirectory(Path.Combine(DataFolder, "local")).FullName;
            var configuration = Directory.CreateDirectory(Path.Combine(DataFolder, "config")).FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", localData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configuration);
        }
    }
}
