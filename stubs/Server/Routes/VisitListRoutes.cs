// Stand-in for the app's backend server: the visit list's routes (the refund of a paid visit and
// the search of the business's visits without a date range).

using System;
using System.Collections.Generic;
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
    /// Acting on the visits the visit list shows.
    /// </summary>
    public sealed class VisitListRoutes
    {
        private readonly ServerContext _context;

        public VisitListRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Payment/RefundPayment", RouteAccess.Session, RefundPayment);
            routes.MapService(_context, "/Customer/SearchVisit", RouteAccess.Session, SearchVisit);
        }

        /// <summary>
        /// Refunds part or all of what was paid for a visit: the chosen items are marked refunded
        /// (whole quantity, with the amount the app gives each), the visit's refund amount grows
        /// by the amount, which may not exceed what is paid and not yet refunded, and the
        /// customer loses the points earned on it. Answers the visit.
        /// </summary>
        private ServiceReply RefundPayment(ServiceCall call)
        {
            var request = call.DataAs<PaymentRefundRequest>() ?? new PaymentRefundRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            if (string.IsNullOrWhiteSpace(request.Reason))
            {
                return ServiceReply.Refuse("A refund needs a reason.");
            }

            return _context.Store.Atomically(() =>
            {
                var visit = string.IsNullOrEmpty(request.VisitId) ? null : Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), businessId, request.VisitId));
                if (visit == null || visit.VoidedDT != default)
                {
                    return ServiceReply.Refuse("The visit was not found.");
                }

                var refundable = visit.PaidAmount - visit.RefundAmount;
                if (request.Amount <= 0 || request.Amount > refundable)
                {
                    return ServiceReply.Refuse($"The refund must be more than 0 and at most {refundable:0.00}.");
                }

                foreach (var refunded in request.ServiceItems ?? new List<ServiceItem>())
                {
                    var item = (visit.ServiceItems ?? new List<ServiceItem>()).FirstOrDefault(i => i.Sequence == refunded.Sequence && i.Description == refunded.Description);
                    if (item != null && item.RefundQuantity < item.Quantity)
                    {
                        item.RefundQuantity = item.Quantity;
                        item.RefundPrice += refunded.RefundTotal;
                        item.RefundTotal += refunded.RefundTotal;
                    }
                }

                visit.RefundAmount += request.Amount;
                visit.RefundReason = request.Reason.Trim();
                visit.LastModifiedDT = DateTime.UtcNow;
                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));

                var pass = _context.Store.Typed<CustomerPass>(businessId).FirstOrDefault(p => !p.Deleted && p.CustomerId == visit.CustomerId && !string.IsNullOrEmpty(visit.CustomerId));
                if (pass != null && request.PointsEarnRatio > 0)
                {
                    pass.PointsAccrued = Math.Max(0, pass.PointsAccrued - Math.Floor(request.Amount * request.PointsEarnRatio));
                    _context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));
                }

                _context.Log($"refund of {request.Amount:0.00} on visit {visit.Id} of {businessId}: {visit.RefundReason}");
                return ServiceReply.Ok(new JObject { [nameof(PaymentRefundResponse.Visit)] = Json.FromTyped(visit) });
            });
        }

        /// <summary>
        /// The business's visits, voided ones left out, whose customer, contact, invoice or
        /// jobcard number or vehicle number holds the text (case ignored), newest first.
        /// </summary>
        private ServiceReply SearchVisit(ServiceCall call)
        {
            var request = call.DataAs<CustomerVisitSearchRequest>() ?? new CustomerVisitSearchRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var text = request.SearchText?.Trim() ?? string.Empty;
            bool Holds(string value) => !string.IsNullOrEmpty(value) && value.Contains(text, StringComparison.OrdinalIgnoreCase);
            var visits = _context.Figures.Documents<CustomerVisit>(businessId)
                .Where(d => text.Length > 0 && d.Typed.VoidedDT == default)
                .Where(d => Holds(d.Typed.CustomerName) || Holds(d.Typed.CustomerMobileNumber) || Holds(d.Typed.CustomerEmailId)
                    || Holds(d.Typed.InvoiceNumber) || Holds(d.Typed.JobcardNumber) || Holds(d.Typed.VehicleDetails?.Number))
                .OrderByDescending(d => BranchFigures.VisitDate(d.Typed))
                .Select(d => d.Raw);

            return ServiceReply.Ok(new JArray(visits));
        }
    }
}
