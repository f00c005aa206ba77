// Stand-in for the app's backend server: its database. Everything lives in one JSON file, read at
// start and written again after every change.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Data
{
    /// <summary>
    /// Documents by type name (the 002 class name, as the app's StorageClient names them), each a
    /// JSON object with at least "Id" and "BusinessId". Documents are kept as the app sent them,
    /// so fields and enum names this build of 002 does not know survive a round trip. Also holds
    /// the platform admins, the app options and the key that signs session tokens.
    /// </summary>
    /// <remarks>
    /// File layout: { "SessionKey": base64, "AdminUserIds": [..], "AppOptions": {..},
    /// "MakeAndModels": [ MakeAndModels.. ], "Documents": { "TypeName": [ {..}, .. ], .. } }.
    /// </remarks>
    public sealed class DataStore
    {
        private readonly object _gate = new object();
        private readonly string _path;
        private readonly Dictionary<string, List<JObject>> _documents = new Dictionary<string, List<JObject>>(StringComparer.Ordinal);
        private readonly List<string> _adminUserIds = new List<string>();
        private JObject _appOptions;
        private JArray _makeAndModels = new JArray();

        private DataStore(string path)
        {
            _path = Path.GetFullPath(path);
        }

        public string FilePath => _path;

        public byte[] SessionKey { get; private set; }

        /// <summary>
        /// Reads the file, or starts empty (and writes it) when there is none yet.
        /// </summary>
        public static DataStore Open(string path)
        {
            var store = new DataStore(path);
            if (File.Exists(store._path) && new FileInfo(store._path).Length > 0)
            {
                store.Load((JObject)Json.Parse(File.ReadAllText(store._path)));
            }

            if (store.SessionKey == null)
            {
                store.SessionKey = RandomNumberGenerator.GetBytes(32);
            }

            store.Save();

            return store;
        }

        #region Documents

        /// <summary>
        /// Copies of every document of the type.
        /// </summary>
        public List<JObject> All(string type)
        {
            lock (_gate)
            {
                return _documents.TryGetValue(type, out var list) ? list.Select(d => (JObject)d.DeepClone()).ToList() : new List<JObject>();
            }
        }

        /// <summary>
        /// Copies of the type's documents that belong to the business.
        /// </summary>
        public List<JObject> InBusiness(string type, string businessId)
        {
            return All(type).Where(d => SameId(d.Value<string>("BusinessId"), businessId)).ToList();
        }

        /// <summary>
        /// The business's documents of a 002 type, read as that type.
        /// </summary>
        public List<T> Typed<T>(string businessId)
        {
            return InBusiness(typeof(T).Name, businessId).Select(Json.ToTyped<T>).ToList();
        }

        /// <summary>
        /// A copy of the document with this id in the business, else null.
        /// </summary>
        public JObject Find(string type, string businessId, string id)
        {
            return All(type).FirstOrDefault(d => SameId(d.Value<string>("Id"), id) && SameId(d.Value<string>("BusinessId"), businessId));
        }

        /// <summary>
        /// A copy of the first document of the type that matches, in any business.
        /// </summary>
        public JObject FindAny(string type, Func<JObject, bool> match)
        {
            return All(type).FirstOrDefault(match);
        }

        /// <summary>
        /// Inserts or replaces the document with the same id and business, and writes the file.
        /// </summary>
        public void Upsert(string type, JObject document)
        {
            lock (_gate)
            {
                if (!_documents.TryGetValue(type, out var list))
                {
                    list = new List<JObject>();
                    _documents[type] = list;
                }

                var id = document.Value<string>("Id");
                var businessId = document.Value<string>("BusinessId");
                var index = list.FindIndex(d => SameId(d.Value<string>("Id"), id) && SameId(d.Value<string>("BusinessId"), businessId));
                if (index >= 0)
                {
                    list[index] = (JObject)document.DeepClone();
                }
                else
                {
                    list.Add((JObject)document.DeepClone());
                }

                Save();
            }
        }

        /// <summary>
        /// Runs a read-modify-write under the store's lock and answers what it answers: no other
        /// call changes the store between what <paramref name="change"/> reads through this store
        /// and what it writes back.
        /// </summary>
        public T Atomically<T>(Func<T> change)
        {
            lock (_gate)
            {
                return change();
            }
        }

        /// <summary>
        /// Removes the document with this id in the business; false when there was none.
        /// </summary>
        public bool Remove(string type, string businessId, string id)
        {
            lock (_gate)
            {
                if (!_documents.TryGetValue(type, out var list))
                {
                    return false;
                }

                var removed = list.RemoveAll(d => SameId(d.Value<string>("Id"), id) && SameId(d.Value<string>("BusinessId"), businessId));
                if (removed > 0)
                {
                    Save();
                }

                return removed > 0;
            }
        }

        /// <summary>
        /// Removes every document of the type in the business and says how many went.
        /// </summary>
        public int RemoveAll(string type, string businessId)
        {
            lock (_gate)
            {
                if (!_documents.TryGetValue(type, out var list))
                {
                    return 0;
                }

                var removed = list.RemoveAll(d => SameId(d.Value<string>("BusinessId"), businessId));
                if (removed > 0)
                {
                    Save();
                }

                return removed;
            }
        }

        #endregion

        #region Users, admins and options

        /// <summary>
        /// A copy of the user with this id, in whichever business it is kept.
        /// </summary>
        public JObject FindUser(string userId)
        {
            return string.IsNullOrWhiteSpace(userId) ? null : FindAny(nameof(UserProfile), d => SameId(d.Value<string>("Id"), userId));
        }

        /// <summary>
        /// A copy of the user who signs in with this mobile number (with or without the country
        /// code in front), in any business, else null.
        /// </summary>
        public JObject FindUserByMobile(string mobileNumber, string countryCode)
        {
            var digits = Digits(mobileNumber);
            var withCountry = Digits(countryCode) + digits;

            return FindAny(nameof(UserProfile), u => MobileMatches(u, digits) || MobileMatches(u, withCountry));
        }

        /// <summary>
        /// A copy of the user who signs in with this e-mail address (case ignored), in any
        /// business, else null.
        /// </summary>
        public JObject FindUserByEmail(string emailId)
        {
            return string.IsNullOrWhiteSpace(emailId) ? null : FindAny(nameof(UserProfile), u => string.Equals(u.Value<string>("EmailId")?.Trim(), emailId.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public bool IsAdmin(string userId)
        {
            lock (_gate)
            {
                return !string.IsNullOrWhiteSpace(userId) && _adminUserIds.Contains(userId);
            }
        }

        /// <summary>
        /// Marks the user with this mobile number as a platform admin, creating the user (with no
        /// business) when nobody has that number. Returns the user's id.
        /// </summary>
        public string MarkAdmin(string mobileNumber)
        {
            lock (_gate)
            {
                var user = FindUserByMobile(mobileNumber, null);
                if (user == null)
                {
                    var profile = new UserProfile
                    {
                        Id = "usr-" + Guid.NewGuid().ToString("N"),
                        BusinessId = string.Empty,
                        Active = true,
                        MobileNumber = mobileNumber.Trim(),
                        UserName = mobileNumber.Trim(),
                        FirstName = "Platform",
                        LastName = "Admin",
                        Role = UserRoles.GlobalAdmin,
                        CreatedDT = DateTime.UtcNow,
                        LastModifiedDT = DateTime.UtcNow,
                        Collection = nameof(UserProfile)
                    };
                    user = (JObject)Json.FromTyped(profile);
                    Upsert(nameof(UserProfile), user);
                }

                var id = user.Value<string>("Id");
                if (!_adminUserIds.Contains(id))
                {
                    _adminUserIds.Add(id);
                }

                Save();

                return id;
            }
        }

        /// <summary>
        /// The app options the server hands out with its configuration (empty options when the
        /// file holds none).
        /// </summary>
        public AppOptions AppOptions
        {
            get
            {
                lock (_gate)
                {
                    return Json.ToTyped<AppOptions>(_appOptions) ?? new AppOptions();
                }
            }
        }

        /// <summary>
        /// Keeps these app options (a platform admin's System Config, the admin users list).
        /// </summary>
        public void SaveAppOptions(AppOptions options)
        {
            lock (_gate)
            {
                _appOptions = (JObject)Json.FromTyped(options);
                Save();
            }
        }

        /// <summary>
        /// The vehicle makes and models kept for a country code, or an empty set.
        /// </summary>
        public MakeAndModels MakeAndModelsFor(string countryCode)
        {
            lock (_gate)
            {
                var match = _makeAndModels.OfType<JObject>().FirstOrDefault(m => m.Value<string>("CountryCode") == countryCode);
                return Json.ToTyped<MakeAndModels>(match) ?? new MakeAndModels { CountryCode = countryCode, MakeModel = new List<MakeAndModel>() };
            }
        }

        #endregion

        #region Matching helpers

        public static bool SameId(string left, string right)
        {
            return string.Equals(left ?? string.Empty, right ?? string.Empty, StringComparison.Ordinal);
        }

        public static string Digits(string text)
        {
            return new string((text ?? string.Empty).Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// A user document matches a mobile number given as digits, with or without the user's
        /// country code in front.
        /// </summary>
        public static bool MobileMatches(JObject user, string digits)
        {
            if (string.IsNullOrEmpty(digits))
            {
                return false;
            }

            var mobile = Digits(user.Value<string>("MobileNumber"));
            if (mobile.Length == 0)
            {
                return false;
            }

            var withCountry = Digits(user.Value<string>("CountryCode")) + mobile;

            return digits == mobile || digits == withCountry;
        }

        #endregion

        #region File

        private void Load(JObject file)
        {
            var key = file.Value<string>("SessionKey");
            if (!string.IsNullOrWhiteSpace(key))
            {
                SessionKey = Convert.FromBase64String(key);
            }

            foreach (var id in file["AdminUserIds"]?.Values<string>() ?? Enumerable.Empty<string>())
            {
                _adminUserIds.Add(id);
            }

            _appOptions = file["AppOptions"] as JObject;
            _makeAndModels = file["MakeAndModels"] as JArray ?? new JArray();

            if (file["Documents"] is JObject documents)
            {
                foreach (var property in documents.Properties())
                {
                    _documents[property.Name] = (property.Value as JArray)?.OfType<JObject>().ToList() ?? new List<JObject>();
                }
            }
        }

        private void Save()
        {
            lock (_gate)
            {
                var documents = new JObject();
                foreach (var pair in _documents.OrderBy(p => p.Key, StringComparer.Ordinal))
                {
                    documents[pair.Key] = new JArray(pair.Value);
                }

                var file = new JObject
                {
                    ["SessionKey"] = SessionKey == null ? null : Convert.ToBase64String(SessionKey),
                    ["AdminUserIds"] = new JArray(_adminUserIds),
                    ["AppOptions"] = _appOptions,
                    ["MakeAndModels"] = _makeAndModels,
                    ["Documents"] = documents
                };

                var directory = Path.GetDirectoryName(_path);
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                var temporary = _path + ".tmp";
                File.WriteAllText(temporary, file.ToString(Formatting.Indented));
                File.Move(temporary, _path, true);
            }
        }

        #endregion
    }
}
