// Stand-in for the app's backend server: the Business routes the start and the dashboard call
// (/Business/GetBusiness for the sidecar, /Business/GetCustomerVisitsData for the revenue popup).

using System;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Business reads the start and the dashboard need.
    /// </summary>
    public sealed class BusinessRoutes
    {
        private readonly ServerContext _context;

        public BusinessRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            // The sidecar calls it before any login, with the token it builds from its pairing.
            routes.MapService(_context, "/Business/GetBusiness", RouteAccess.SessionOrApp, GetBusiness);
            routes.MapService(_context, "/Business/GetCustomerVisitsData", RouteAccess.Session, GetCustomerVisitsData);
        }

        /// <summary>
        /// A SelectOne envelope (StorageClient.GetAsync with this address) for BusinessEntity
        /// Data.Id: the business as stored.
        /// </summary>
        private ServiceReply GetBusiness(ServiceCall call)
        {
            var request = call.DataAs<BusinessEntity>() ?? new BusinessEntity();
            var businessId = string.IsNullOrEmpty(request.Id) ? request.BusinessId : request.Id;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var business = _context.Business(businessId);
            return business == null ? ServiceReply.Refuse("The business was not found.") : ServiceReply.Ok(business);
        }

        /// <summary>
        /// The branch's visits (voided ones left out) between StartDT and EndDT, for the revenue
        /// and profit breakdown.
        /// </summary>
        private ServiceReply GetCustomerVisitsData(ServiceCall call)
        {
            var request = call.DataAs<VisitsDataRequest>() ?? new VisitsDataRequest();
            var businessId = call.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var start = request.StartDT == default ? DateTime.MinValue : Json.ToUtc(request.StartDT);
            var end = request.EndDT == default ? DateTime.MaxValue : Json.ToUtc(request.EndDT);
            var visits = _context.Figures.Documents<CustomerVisit>(businessId)
                .Where(v => !v.Typed.Deleted && v.Typed.VoidedDT == default)
                .Where(v => string.IsNullOrEmpty(request.BranchId) || v.Typed.BranchId == request.BranchId)
                .Where(v =>
                {
                    var date = BranchFigures.VisitDate(v.Typed);
                    return date != default && Json.ToUtc(date) >= start && Json.ToUtc(date) <= end;
                })
                .Select(v => v.Raw);

            return ServiceReply.Ok(new JObject { ["Visits"] = new JArray(visits) });
        }
    }
}
