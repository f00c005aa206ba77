// Stand-in for Xamarin.Essentials: the phone's own storage behind Preferences and SecureStorage,
// one JSON file of keys and text values in PhoneSettings.DataFolder, so a restart remembers them.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    /// <summary>
    /// A file of key and value pairs in the phone's data folder. Every call reads the file anew, so a
    /// change of <see cref="PhoneSettings.DataFolder"/> takes effect at once.
    /// </summary>
    internal sealed class PhoneDataFile
    {
        private static readonly object FileLock = new object();

        private readonly string _fileName;

        public PhoneDataFile(string fileName)
        {
            _fileName = fileName;
        }

        private string FilePath => Path.Combine(PhoneSettings.DataFolder, _fileName);

        public bool TryGet(string key, out string value)
        {
            lock (FileLock)
            {
                return Read().TryGetValue(key, out value);
            }
        }

        public void Set(string key, string value)
        {
            lock (FileLock)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
        }

        public bool Remove(string key)
        {
            lock (FileLock)
            {
                var values = Read();
                if (!values.Remove(key))
                {
                    return false;
                }
                Write(values);
                return true;
            }
        }

        private Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath))
            {
                return new Dictionary<string, string>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>();
        }

        private void Write(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(PhoneSettings.DataFolder);
            var temporaryPath = FilePath + ".tmp";
            File.WriteAllText(temporaryPath, JsonConvert.SerializeObject(values, Formatting.Indented));
            File.Move(temporaryPath, FilePath, true);
        }
    }
}
