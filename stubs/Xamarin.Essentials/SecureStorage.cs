// Stand-in for Xamarin.Essentials: SecureStorage, kept in secure-storage.json in the phone's data folder
// (this phone has no keystore; the file stays with the run's data folder).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly PhoneDataFile Store = new PhoneDataFile("secure-storage.json");

        /// <summary>
        /// The stored value, or null when the key was never set.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            return Task.FromResult(Store.TryGet(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                Store.Remove(key);
            }
            else
            {
                Store.Set(key, value);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return Store.Remove(key);
        }
    }
}
