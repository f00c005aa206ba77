// Stand-in for Xamarin.Essentials: DeviceInfo, DevicePlatform and DeviceIdiom, describing the stand-in phone
// (an Android phone, or a tablet when PhoneSettings.IsTablet is set).
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        private readonly string _name;

        private DevicePlatform(string name)
        {
            _name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static DevicePlatform UWP { get; } = new DevicePlatform("UWP");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);

        public bool Equals(DevicePlatform other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;
    }

    public readonly struct DeviceIdiom : IEquatable<DeviceIdiom>
    {
        private readonly string _name;

        private DeviceIdiom(string name)
        {
            _name = name;
        }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public static DeviceIdiom Desktop { get; } = new DeviceIdiom("Desktop");

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.Equals(right);

        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => !left.Equals(right);

        public bool Equals(DeviceIdiom other) => string.Equals(_name, other._name, StringComparison.Ordinal);

        public override bool Equals(object obj) => obj is DeviceIdiom other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public override string ToString() => _name ?? string.Empty;
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// Fixed at Android in this stub, unlike Xamarin.Essentials, which reports the platform the
        /// app actually runs on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;

        /// <summary>
        /// Taken from PhoneSettings.IsTablet here, as are Model and Name, where Xamarin.Essentials
        /// reads them from the device; Manufacturer is a fixed text.
        /// </summary>
        public static DeviceIdiom Idiom => PhoneSettings.IsTablet ? DeviceIdiom.Tablet : DeviceIdiom.Phone;

        public static string Manufacturer => "Stand-in";

        public static string Model => PhoneSettings.IsTablet ? "Headless tablet" : "Headless phone";

        public static string Name => PhoneSettings.IsTablet ? "Stand-in tablet" : "Stand-in phone";

        /// <summary>
        /// The operating system version of the stand-in phone.
        /// </summary>
        public static string VersionString => "13";
    }
}
