// Stand-in for the app's backend server: what every route shares (the data, the tokens, the
// outside services) and the rules on who may read which business.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Outside;
using SydaRel.Infopoint.Server.Protocol;
using SydaRel.Infopoint.Server.Routes;
using ZXing;

namespace SydaRel.Infopoint.Server
{
    /// <summary>
    /// Shared state of one running server.
    /// </summary>
    public sealed class ServerContext
    {
        /// <summary>
        /// The secret the app ships in its appsettings.json ("Secret").
        /// </summary>
        public const string DefaultSecret = "sydarel-infopoint-local-secret";

        /// <summary>
        /// The route StorageClient is pointed at; "{0}" is the app's own server address.
        /// </summary>
        public const string StorageRoute = "{0}/Storage/";

        private readonly object _logGate = new object();

        public ServerContext(DataStore store, string secret)
        {
            Store = store;
            Secret = secret;
            Tokens = new TokenService(secret, store.SessionKey);
            Outside = new OutsideServices();
            Figures = new BranchFigures(store);
            Mailbox = new Mailbox(store);
        }

        public DataStore Store { get; }

        public string Secret { get; }

        public TokenService Tokens { get; }

        public OutsideServices Outside { get; }

        public BranchFigures Figures { get; }

        public Mailbox Mailbox { get; }

        /// <summary>
        /// The server's own address, for the addresses it hands out (the maps stand-in).
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Every 002 type StorageClient can keep (the subclasses of StorageBase), by name.
        /// </summary>
        public static IReadOnlyList<string> StorageTypes { get; } = typeof(StorageBase).Assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && typeof(StorageBase).IsAssignableFrom(t))
            .Select(t => t.Name)
            .Distinct()
            .OrderBy(n => n, StringComparer.Ordinal)
            .ToList();

        /// <summary>
        /// Where the log of calls is kept, one file a day (UTC): beside the data file, in a folder
        /// named after it ("infopoint.json" → "infopoint-logs").
        /// </summary>
        public string LogFolder => Path.ChangeExtension(Store.FilePath, null) + "-logs";

        /// <summary>
        /// Writes one log line, on the console and in the day's log file.
        /// </summary>
        public void Log(string line)
        {
            lock (_logGate)
            {
                Console.WriteLine($"[call] {DateTime.Now:HH:mm:ss} {line}");
                Directory.CreateDirectory(LogFolder);
                File.AppendAllText(Path.Combine(LogFolder, $"log-{DateTime.UtcNow:yyyy-MM-dd}.txt"), $"{DateTime.UtcNow:HH:mm:ss} {line}{Environment.NewLine}");
            }
        }

        /// <summary>
        /// Gives each branch of the business document that has none the address of a QR code image
        /// of this server's making, which holds the branch's id.
        /// </summary>
        public void GiveBranchesQRCodes(JObject business)
        {
            foreach (var branch in business["BranchLocations"] as JArray ?? new JArray())
            {
                var branchId = branch.Value<string>("BranchId");
                if (string.IsNullOrWhiteSpace(branch.Value<string>("QRCodeUrl")) && !string.IsNullOrWhiteSpace(branchId))
                {
                    branch["QRCodeUrl"] = CodeImageRoutes.ImageAddress(Url, BarcodeFormat.QR_CODE, branchId);
                }
            }
        }

        /// <summary>
        /// The configuration handed to the app at login: one storage address per type, pointing
        /// at this server's storage route, and the app options from the data file.
        /// </summary>
        public AppConfig AppConfiguration()
        {
            return new AppConfig
            {
                ServiceConfig = new ServiceUrlConfig
                {
                    AppServiceUrls = StorageTypes.Select(t => new AppServiceUrl { Type = t, URL = StorageRoute + t }).ToList(),
                    GoogleMapsApiGeocodeURL = MapsRoutes.GeocodeAddress(Url),
                    GoogleMapsApiReverseGeocodeURL = MapsRoutes.GeocodeAddress(Url)
                },
                Options = Store.AppOptions,
                AppModulesInformation = new AppModulesInformation { Modules = BusinessLicenceRoutes.Modules() }
            };
        }

        /// <summary>
        /// The caller's user document, or null before login.
        /// </summary>
        public JObject SessionUser(ServiceCall call)
        {
            return call.SessionUserId == null ? null : Store.FindUser(call.SessionUserId);
        }

        /// <summary>
        /// The business document with this id, or null.
        /// </summary>
        public JObject Business(string businessId)
        {
            return string.IsNullOrWhiteSpace(businessId) ? null : Store.FindAny(nameof(BusinessEntity), d => DataStore.SameId(d.Value<string>("Id"), businessId));
        }

        /// <summary>
        /// A platform admin may use every business, an enterprise admin the businesses of the
        /// enterprise, any other user only the business the user belongs to. Before login (the
        /// sidecar's token) only the business the token was built for.
        /// </summary>
        public bool MayUseBusiness(ServiceCall call, string businessId)
        {
            if (string.IsNullOrWhiteSpace(businessId))
            {
                return false;
            }

            if (call.SessionUserId == null)
            {
                return IsSidecarPairing(call, businessId);
            }

            return MayUserUseBusiness(call.SessionUserId, businessId);
        }

        /// <summary>
        /// The same rule for a logged-in user known by id (the hubs' caller).
        /// </summary>
        public bool MayUserUseBusiness(string userId, string businessId)
        {
            if (string.IsNullOrWhiteSpace(businessId))
            {
                return false;
            }

            if (Store.IsAdmin(userId))
            {
                return true;
            }

            var user = Json.ToTyped<UserProfile>(Store.FindUser(userId));
            if (user == null)
            {
                return false;
            }

            if (DataStore.SameId(user.BusinessId, businessId))
            {
                return true;
            }

            if (user.IsEnterpriseAdmin && !string.IsNullOrEmpty(user.EnterpriseId))
            {
                var business = Json.ToTyped<BusinessEntity>(Business(businessId));
                return business != null && business.EnterpriseId == user.EnterpriseId;
            }

            return false;
        }

        /// <summary>
        /// The LoginResponse for a known user: a new session token, the admin mark from the data
        /// file, the configuration, and for a branch user the business, its branch and the
        /// branch's starting data for today. Login and registration answer with it.
        /// </summary>
        public ServiceReply LoginReply(ServiceCall call, JObject user, JToken loggedInWith, string oneTimePassword)
        {
            if (user == null)
            {
                return ServiceReply.Refuse("This account no longer exists.");
            }

            var profile = Json.ToTyped<UserProfile>(user);
            var isAdmin = Store.IsAdmin(profile.Id);
            var options = Store.AppOptions;
            var forceUpdate = !string.IsNullOrWhiteSpace(options.AppUpdateVersions) && !string.IsNullOrEmpty(call.AppVersion)
                && options.AppUpdateVersions.Split(',').Select(v => v.Trim()).Contains(call.AppVersion);

            var response = (JObject)Json.FromTyped(new LoginResponse
            {
                Admin = isAdmin,
                ForceAppUpdate = forceUpdate,
                OTP = oneTimePassword,
                Token = Tokens.IssueSessionToken(profile.Id),
                SupportContactNumber = profile.CountryCode == "+1" ? options.SupportContactNumberUS : options.SupportContactNumberIN,
                AppConfiguration = AppConfiguration()
            });
            response["User"] = user;
            // The reply carries the user's previous access; this login is the last access from now on.
            Store.Atomically(() =>
            {
                var accessed = Store.FindUser(profile.Id);
                accessed["LastAccessed"] = Json.FromTyped(DateTime.UtcNow);
                Store.Upsert(nameof(UserProfile), accessed);
                return true;
            });
            if (loggedInWith != null)
            {
                response["LoggedInWith"] = loggedInWith;
            }

            if (isAdmin)
            {
                response["BusinessEntities"] = new JArray(Store.All(nameof(BusinessEntity)));
                return ServiceReply.Ok(response);
            }

            if (profile.IsEnterpriseAdmin)
            {
                response["BusinessEntities"] = new JArray(Store.All(nameof(BusinessEntity))
                    .Where(b => !string.IsNullOrEmpty(profile.EnterpriseId) && b.Value<string>("EnterpriseId") == profile.EnterpriseId));
                return ServiceReply.Ok(response);
            }

            var businessDocument = Business(profile.BusinessId);
            var business = Json.ToTyped<BusinessEntity>(businessDocument);
            if (business == null)
            {
                return ServiceReply.Refuse("The business of this account is not set up on the server.");
            }

            if (business.BranchLocations == null || business.BranchLocations.Count == 0)
            {
                return ServiceReply.Refuse("The business of this account has no branch.");
            }

            var branch = business.GetBranch(profile.BranchId);
            response["BusinessEntityConfig"] = businessDocument;
            response["BusinessEntities"] = new JArray(businessDocument.DeepClone());
            response["ProductsDT"] = Json.FromTyped(branch.ProductsDT);
            var (start, end) = BranchFigures.Today();
            Figures.FillStartingData(response, business, branch.BranchId, start, end);

            return ServiceReply.Ok(response);
        }

        /// <summary>
        /// The sidecar's pre-login token names its pairing as SidecarPageViewModel builds it: the
        /// business id, the branch id and the sidecar id (which the call's envelope carries too).
        /// The business must be stored and the branch one of its branches.
        /// </summary>
        private bool IsSidecarPairing(ServiceCall call, string businessId)
        {
            var business = Json.ToTyped<BusinessEntity>(Business(businessId));
            if (call.PreLoginSubject == null || business?.BranchLocations == null)
            {
                return false;
            }

            return business.BranchLocations.Any(b => !string.IsNullOrEmpty(b.BranchId)
                && string.Equals(call.PreLoginSubject, business.Id + b.BranchId + call.SidecarId, StringComparison.Ordinal));
        }
    }
}
