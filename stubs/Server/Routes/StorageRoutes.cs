// Stand-in for the app's backend server: the document store behind AppServiceUrls, which the
// app's StorageClient calls (POST /Storage/{Type}).

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// One route per stored type, dispatched on the envelope's Operation as StorageClient sends
    /// it: SelectOne (GetAsync), SelectAll (GetListAsync), NoAccessCheckList (GetAggregateAsync),
    /// Save, Delete and HardDeleteAll. Documents are kept per business.
    /// </summary>
    public sealed class StorageRoutes
    {
        private static readonly Regex TypeName = new Regex("^[A-Za-z][A-Za-z0-9_]*$");

        /// <summary>
        /// Fields a storage save cannot change, by type: they keep their stored values. A
        /// business's licence changes only through the platform admin's route, and a user's
        /// enterprise admin rights are set on the server.
        /// </summary>
        private static readonly Dictionary<string, IReadOnlyList<string>> KeptFields = new Dictionary<string, IReadOnlyList<string>>(StringComparer.Ordinal)
        {
            [nameof(BusinessEntity)] = BusinessLicenceRoutes.LicenceFields,
            [nameof(UserProfile)] = new[] { nameof(UserProfile.IsEnterpriseAdmin), nameof(UserProfile.EnterpriseId) }
        };

        private readonly ServerContext _context;
        private readonly StorageQueries _queries;

        public StorageRoutes(ServerContext context)
        {
            _context = context;
            _queries = new StorageQueries(context);
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Storage/{type}", RouteAccess.Session, Serve);
        }

        private ServiceReply Serve(ServiceCall call)
        {
            var type = call.Path.Substring(call.Path.LastIndexOf('/') + 1);
            if (!TypeName.IsMatch(type))
            {
                return ServiceReply.Refuse($"'{type}' is not a stored type.");
            }

            var data = call.Data as JObject ?? new JObject();

            switch (call.Operation)
            {
                case "SelectOne":
                    return SelectOne(call, type, data);
                case "SelectAll":
                case "NoAccessCheckList":
                    return SelectMany(call, type);
                case "Save":
                    return Save(call, type, data);
                case "Delete":
                    return Delete(call, type, data);
                case "HardDeleteAll":
                    return HardDeleteAll(call, type, data);
                default:
                    return ServiceReply.Refuse($"The storage route does not do '{call.Operation}'.");
            }
        }

        /// <summary>
        /// The document with Data.Id in Data.BusinessId (the caller's business when empty), or
        /// null.
        /// </summary>
        private ServiceReply SelectOne(ServiceCall call, string type, JObject data)
        {
            var businessId = BusinessOf(call, data);
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return ServiceReply.Ok(_context.Store.Find(type, businessId, data.Value<string>("Id")));
        }

        /// <summary>
        /// A named query (QueryId with QueryParameters, the first being the business id), or,
        /// with no QueryId, every document of the type in the caller's business.
        /// </summary>
        private ServiceReply SelectMany(ServiceCall call, string type)
        {
            if (string.IsNullOrEmpty(call.QueryId))
            {
                if (!_context.MayUseBusiness(call, call.BusinessId))
                {
                    return ServiceReply.Refuse("You do not have access to this business.");
                }

                return ServiceReply.Ok(new JArray(_context.Store.InBusiness(type, call.BusinessId).Where(NotDeleted)));
            }

            var parameters = call.QueryParameters;
            if (!_queries.Knows(type, call.QueryId))
            {
                return ServiceReply.Refuse($"The query '{call.QueryId}' is not known for {type}.");
            }

            var businessId = parameters.FirstOrDefault();
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return ServiceReply.Ok(new JArray(_queries.Run(type, call.QueryId, parameters).Where(NotDeleted)));
        }

        /// <summary>
        /// Inserts or replaces the document; the server stamps the business (when empty), the
        /// creation and change times and the user who changed it. An id another business's
        /// document of the type has is refused; the kept fields keep their stored values, and a
        /// business is never created here (registration creates it).
        /// </summary>
        private ServiceReply Save(ServiceCall call, string type, JObject data)
        {
            var businessId = BusinessOf(call, data);
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var document = (JObject)data.DeepClone();
            if (string.IsNullOrWhiteSpace(document.Value<string>("Id")))
            {
                document["Id"] = type.ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N");
            }

            document["BusinessId"] = businessId;
            document["Collection"] = type;

            return _context.Store.Atomically(() => SaveUnderLock(call, type, businessId, document));
        }

        /// <summary>
        /// The save itself, with the store locked: what is stored decides what may change.
        /// </summary>
        private ServiceReply SaveUnderLock(ServiceCall call, string type, string businessId, JObject document)
        {
            var id = document.Value<string>("Id");
            if (_context.Store.FindAny(type, d => DataStore.SameId(d.Value<string>("Id"), id) && !DataStore.SameId(d.Value<string>("BusinessId"), businessId)) != null)
            {
                return ServiceReply.Refuse($"The id {id} is taken by another business's {type}.");
            }

            var existing = _context.Store.Find(type, businessId, id);
            if (existing == null && type == nameof(BusinessEntity))
            {
                return ServiceReply.Refuse("A business is created only by registering it.");
            }

            foreach (var field in KeptFields.TryGetValue(type, out var kept) ? kept : Array.Empty<string>())
            {
                document.Remove(field);
                if (existing?[field] != null)
                {
                    document[field] = existing[field].DeepClone();
                }
            }

            var now = Json.FromTyped(DateTime.UtcNow);
            var created = existing?["CreatedDT"];
            if (created == null || Json.ReadDate(created) == null || Json.ReadDate(created) == DateTime.MinValue)
            {
                created = Json.ReadDate(document["CreatedDT"]) is DateTime given && given != DateTime.MinValue ? document["CreatedDT"] : now;
            }

            document["CreatedDT"] = created.DeepClone();
            document["LastModifiedDT"] = now;
            document["LastModifiedUser"] = call.SessionUserId;
            document["Sync"] = true;
            if (type == nameof(BusinessEntity))
            {
                _context.GiveBranchesQRCodes(document);
            }

            _context.Store.Upsert(type, document);

            return ServiceReply.Ok(true);
        }

        /// <summary>
        /// Removes the document with Data.Id; false when there was none. A business is not
        /// removed here.
        /// </summary>
        private ServiceReply Delete(ServiceCall call, string type, JObject data)
        {
            if (type == nameof(BusinessEntity))
            {
                return ServiceReply.Refuse("A business cannot be deleted through storage.");
            }

            var businessId = BusinessOf(call, data);
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return ServiceReply.Ok(_context.Store.Remove(type, businessId, data.Value<string>("Id")));
        }

        /// <summary>
        /// Removes every document of the type in Data.BusinessId (never the business itself).
        /// </summary>
        private ServiceReply HardDeleteAll(ServiceCall call, string type, JObject data)
        {
            if (type == nameof(BusinessEntity))
            {
                return ServiceReply.Refuse("A business cannot be deleted through storage.");
            }

            var businessId = BusinessOf(call, data);
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            _context.Store.RemoveAll(type, businessId);

            return ServiceReply.Ok(true);
        }

        /// <summary>
        /// Data.BusinessId, else the envelope's business, else the caller's own.
        /// </summary>
        private string BusinessOf(ServiceCall call, JObject data)
        {
            var businessId = data.Value<string>("BusinessId");
            if (string.IsNullOrWhiteSpace(businessId))
            {
                businessId = call.BusinessId;
            }

            if (string.IsNullOrWhiteSpace(businessId))
            {
                businessId = _context.SessionUser(call)?.Value<string>("BusinessId");
            }

            return businessId ?? string.Empty;
        }

        private static bool NotDeleted(JObject document)
        {
            return document.Value<bool?>("Deleted") != true;
        }
    }
}
