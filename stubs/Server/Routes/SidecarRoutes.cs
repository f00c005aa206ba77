// Stand-in for the app's backend server: the customer display (sidecar) routes. The counter sends
// its cart to the sidecar paired with it (/Customer/ConfirmVisitRequest), the sidecar sends the
// customer's confirmation back (/Customer/ConfirmVisitResponse); the action hub carries both.

using System;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Hubs;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// A sidecar is known on the action hub as "sidecar:" + business id + branch id + sidecar id,
    /// the subject of the token it builds from its pairing.
    /// </summary>
    public sealed class SidecarRoutes
    {
        private readonly ServerContext _context;
        private IHubContext<ActionHub> _actionHub;

        public SidecarRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            _actionHub = routes.ServiceProvider.GetRequiredService<IHubContext<ActionHub>>();
            routes.MapService(_context, "/Customer/ConfirmVisitRequest", RouteAccess.Session, ConfirmVisitRequest);
            routes.MapService(_context, "/Customer/ConfirmVisitResponse", RouteAccess.SessionOrApp, ConfirmVisitResponse);
        }

        /// <summary>
        /// The hub user of the sidecar the calling counter is paired with (its SidecarId setting).
        /// </summary>
        public static string SidecarUser(string businessId, string branchId, string sidecarId)
        {
            return "sidecar:" + businessId + branchId + sidecarId;
        }

        /// <summary>
        /// Keeps the counter's cart as an unpaid visit (the same totals as a booking) and pushes it
        /// with the request to the counter's sidecar; answers the visit.
        /// </summary>
        private ServiceReply ConfirmVisitRequest(ServiceCall call)
        {
            var request = call.DataAs<WalletPayRequest>() ?? new WalletPayRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            if (string.IsNullOrEmpty(call.SidecarId))
            {
                return ServiceReply.Refuse("This device has no sidecar.");
            }

            if (request.ServiceItems == null || request.ServiceItems.Count == 0)
            {
                return ServiceReply.Refuse("There are no items to pay for.");
            }

            var business = Json.ToTyped<BusinessEntity>(_context.Business(request.BusinessId));
            var pass = string.IsNullOrEmpty(request.CustomerId) ? null : _context.Store.InBusiness(nameof(CustomerPass), request.BusinessId)
                .Select(Json.ToTyped<CustomerPass>).FirstOrDefault(p => p.CustomerId == request.CustomerId);
            var now = DateTime.UtcNow;
            var visit = request.Visit ?? new CustomerVisit { Id = Guid.NewGuid().ToString("N"), BusinessId = request.BusinessId, CreatedDT = now, CheckIn = now, VisitType = VisitType.Checkout };
            visit.BranchId = request.BranchId;
            visit.CustomerId = request.CustomerId;
            visit.CustomerName = pass?.UserName;
            visit.BookingRef = request.BookingRef;
            visit.Comments = request.Comments;
            visit.ServiceItems = request.ServiceItems;
            visit.Offers = request.Offers;
            visit.FeeMethod = request.FeeMethod;
            visit.CheckOutUser = call.SessionUserId;
            visit.ReservationConfirmationRequestDT = now;
            PaymentRoutes.SetTotals(visit, new BookPaymentRequest
            {
                ServiceItems = request.ServiceItems,
                Comps = request.Comps,
                PointsRedemption = request.PointsRedemption,
                TaxFree = request.TaxFree,
                Tip = request.Tip
            }, pass, business);
            _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));

            request.Visit = visit;
            request.Pass = pass;
            _ = _actionHub.Clients.User(SidecarUser(request.BusinessId, request.BranchId, call.SidecarId)).SendAsync("ConfirmVisitRequest", request);
            _context.Log($"visit {visit.Id} sent to sidecar {call.SidecarId} of {request.BusinessId}");
            return ServiceReply.Ok(Json.FromTyped(visit));
        }

        /// <summary>
        /// The customer confirmed on the sidecar, with the tip chosen there: the visit keeps the
        /// tip and its new amount, and the counter that sent it is told.
        /// </summary>
        private ServiceReply ConfirmVisitResponse(ServiceCall call)
        {
            var request = call.DataAs<ConfirmVisitRequest>() ?? new ConfirmVisitRequest();
            var sent = request.Visit;
            if (sent == null || !_context.MayUseBusiness(call, sent.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var visit = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), sent.BusinessId, sent.Id));
            if (visit == null || visit.Paid)
            {
                return ServiceReply.Refuse("This visit is not waiting for the customer.");
            }

            visit.PaymentAmount += sent.Tip - visit.Tip;
            visit.Tip = sent.Tip;
            visit.ReservationConfirmationDT = DateTime.UtcNow;
            _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));

            if (!string.IsNullOrEmpty(visit.CheckOutUser))
            {
                _ = _actionHub.Clients.User(visit.CheckOutUser).SendAsync("ConfirmVisitResponse", visit);
            }

            return ServiceReply.Ok(new JObject { ["Visit"] = Json.FromTyped(visit) });
        }
    }
}
