// Stand-in for Xamarin.Essentials: Preferences, the app's settings kept in preferences.json in the phone's data folder.
using System.Globalization;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly PhoneDataFile Store = new PhoneDataFile("preferences.json");

        public static bool ContainsKey(string key)
        {
            return Store.TryGet(key, out _);
        }

        public static string Get(string key, string defaultValue)
        {
            return Store.TryGet(key, out var value) ? value : defaultValue;
        }

        /// <summary>
        /// A stored value that is not a truth value reads as the default, as a value of another type would on a phone.
        /// </summary>
        public static bool Get(string key, bool defaultValue)
        {
            return Store.TryGet(key, out var value) && bool.TryParse(value, out var stored) ? stored : defaultValue;
        }

        /// <summary>
        /// Setting null removes the key, as on a phone.
        /// </summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Store.Remove(key);
                return;
            }
            Store.Set(key, value);
        }

        public static void Set(string key, bool value)
        {
            Store.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
