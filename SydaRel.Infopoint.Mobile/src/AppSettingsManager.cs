/*
 * Lazily created singleton that reads the embedded appsettings.json resource into a JObject on
 * first use of Settings. The indexer takes a colon-separated path and walks the nested JSON
 * properties. It returns the value as a string, or an empty string on any failure. If loading
 * fails, the error is reported and _secrets stays null, so every lookup returns empty.
 */
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json.Linq;
using System;
using System.Reflection;

namespace SydaRel.Infopoint.Mobile
{

    public class AppSettingsManager
    {
        private static AppSettingsManager _instance;
        private readonly JObject _secrets;
        private const string Namespace = "SydaRel.Infopoint.Mobile";
        private const string FileName = "appsettings.json";
        private const string FileNameiOS = "appsettings.ios.json";
        private const string FileNameAndroid = "appsettings.android.json";
        private const string FileNameSimulator = "appsettings.simulator.json";
        private const string FileNameStaging = "appsettings.staging.json";
        private AppSettingsManager()
        {
            try
            {
                var assembly = typeof(AppSettingsManager).GetTypeInfo().Assembly;
                // The manifest resource name is the namespace and the file name joined by a dot.
                using (var stream = new System.IO.StreamReader(assembly.GetManifestResourceStream($"{Namespace}.{FileName}")))
                {
                    var json = stream.ReadToEnd();
                    _secrets = JObject.Parse(json);
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }
        public static AppSettingsManager Settings
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new AppSettingsManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Example: "Section:Key" returns _secrets["Section"]["Key"].ToString(). A missing segment
        /// yields a null token, and the exception that follows is caught and turned into an empty
        /// string.
        /// </summary>
        public string this[string name]
        {
            get
            {
                try
                {
                    var names = name.Split(':');
                    var parent = _secrets[names[0]];
                    for (var i = 1; i < names.Length; i++)
                    {
                        parent = parent[names[i]];
                    }

                    return parent.ToString();
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }
    }
}
