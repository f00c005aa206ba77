// Stand-in for the app's backend server: the AMC route the start path calls (/AMC/GetList).

using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// AMC (maintenance contract) plan reads.
    /// </summary>
    public sealed class AmcRoutes
    {
        private readonly ServerContext _context;

        public AmcRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/AMC/GetList", RouteAccess.Session, GetList);
        }

        /// <summary>
        /// Data is the business id: the business's plans as stored (ViewModelBase.GetAMCPlans).
        /// </summary>
        private ServiceReply GetList(ServiceCall call)
        {
            var businessId = call.Data?.Type == JTokenType.String ? call.Data.ToString() : call.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return ServiceReply.Ok(new JArray(_context.Store.InBusiness(nameof(AMCPlan), businessId)));
        }
    }
}
