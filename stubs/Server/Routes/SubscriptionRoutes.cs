// Stand-in for the app's backend server: the Subscription routes of the subscriptions page. The
// plans on offer are the SubscriptionPlan documents the operator keeps in the data file; buying one
// makes an order for the payment gateway and records its payment. No gateway is reached from here:
// a payment counts only with the gateway's signature of its order and payment ids, made with the
// server's own key, so nothing the app's checkout stand-in answers extends a subscription.

using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Base.Struct.RazorPay;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Plans, payment history, orders and payments (CustomerSubscription documents of the business).
    /// </summary>
    public sealed class SubscriptionRoutes
    {
        private readonly ServerContext _context;

        public SubscriptionRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapGet("/Subscription/GetAvailablePlans", httpContext => ServeGet(httpContext, AvailablePlans));
            routes.MapGet("/Subscription/GetSubscriptionPayments", httpContext => ServeGet(httpContext, Payments));
            routes.MapService(_context, "/Subscription/InitiateSubscriptionPayment", RouteAccess.Session, InitiateSubscriptionPayment);
            routes.MapService(_context, "/Subscription/SaveSubscriptionPayment", RouteAccess.Session, SaveSubscriptionPayment);
        }

        /// <summary>
        /// The gateway's signature of a payment: HMAC-SHA256 of "orderId|paymentId" with the
        /// server's key, as lowercase hex.
        /// </summary>
        private static string Signature(byte[] key, string gatewayOrderId, string paymentId)
        {
            using var hmac = new HMACSHA256(key);
            return Convert.ToHexString(hmac.ComputeHash(Encoding.UTF8.GetBytes(gatewayOrderId + "|" + paymentId))).ToLowerInvariant();
        }

        /// <summary>
        /// A GET the app reads as the ServiceResponse itself; it takes only a session token.
        /// </summary>
        private async Task ServeGet(HttpContext httpContext, Func<string, IQueryCollection, ServiceReply> handler)
        {
            var userId = _context.Tokens.ValidateSessionToken(ServiceEndpoints.BearerToken(httpContext.Request));
            if (userId == null || _context.Store.FindUser(userId) == null)
            {
                _context.Log($"{httpContext.Request.Path} -> 401");
                httpContext.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }

            var reply = handler(userId, httpContext.Request.Query);
            _context.Log($"{httpContext.Request.Path} user={userId} -> {(reply.Error ? "refused: " + reply.ErrorMessage : "ok")}");
            httpContext.Response.ContentType = "application/json; charset=utf-8";
            await httpContext.Response.WriteAsync(reply.ToJson());
        }

        /// <summary>
        /// The active plans available today for the caller's country (a plan with no country is
        /// for every country).
        /// </summary>
        private ServiceReply AvailablePlans(string userId, IQueryCollection query)
        {
            var countryCode = _context.Store.FindUser(userId).Value<string>("CountryCode");
            var now = DateTime.UtcNow;
            var plans = _context.Store.All(nameof(SubscriptionPlan))
                .Where(document => IsAvailable(Json.ToTyped<SubscriptionPlan>(document), countryCode, now));

            return ServiceReply.Ok(new JArray(plans));
        }

        /// <summary>
        /// The business's payments, newest first; orders never paid or declined are not payments.
        /// </summary>
        private ServiceReply Payments(string userId, IQueryCollection query)
        {
            var businessId = query["businessId"].ToString();
            if (!_context.MayUserUseBusiness(userId, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var payments = _context.Store.InBusiness(nameof(CustomerSubscription), businessId)
                .Where(document => Json.ToTyped<CustomerSubscription>(document).PaymentStatus != PaymentStatuses.Pending)
                .OrderByDescending(document => Json.ReadDate(document["PaymentDT"]));

            return ServiceReply.Ok(new JArray(payments));
        }

        /// <summary>
        /// An order for the chosen plan at its stored price and tax: a pending CustomerSubscription
        /// with the gateway's order id, and what the checkout needs (the amount in the currency's
        /// smallest unit).
        /// </summary>
        private ServiceReply InitiateSubscriptionPayment(ServiceCall call)
        {
            var request = call.DataAs<SubscriptionInitiateRequest>() ?? new SubscriptionInitiateRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var caller = _context.SessionUser(call);
            var plan = _context.Store.All(nameof(SubscriptionPlan)).Select(Json.ToTyped<SubscriptionPlan>)
                .FirstOrDefault(stored => stored.Id == request.Plan?.Id && IsAvailable(stored, caller.Value<string>("CountryCode"), DateTime.UtcNow));
            if (plan == null)
            {
                return ServiceReply.Refuse("This plan is not available.");
            }

            var tax = Math.Round(plan.Price * plan.TaxPercentage / 100, 2);
            var order = new CustomerSubscription
            {
                Id = "sub-" + Guid.NewGuid().ToString("N"),
                BusinessId = request.BusinessId,
                Collection = nameof(CustomerSubscription),
                CreatedDT = DateTime.UtcNow,
                BusinessName = _context.Business(request.BusinessId)?.Value<string>("CompanyName"),
                PaymentDT = DateTime.UtcNow,
                OrderId = request.OrderId,
                Plan = plan,
                Price = plan.Price,
                Tax = tax,
                PaymentAmount = plan.Price + tax,
                PaymentStatus = PaymentStatuses.Pending,
                PaymentData = new RazorpayPaymentData { OrderId = "order_" + Guid.NewGuid().ToString("N"), PaymentAmount = plan.Price + tax }
            };
            _context.Store.Upsert(nameof(CustomerSubscription), (JObject)Json.FromTyped(order));

            return ServiceReply.Ok(new SubscriptionInitiateResponse
            {
                Response = new ContactResponse { Id = order.PaymentData.OrderId },
                PaymentAccessKey = "local-gateway",
                TransactionValue = order.PaymentAmount * 100
            });
        }

        /// <summary>
        /// The checkout's answer for an order of the business. With the gateway's signature the
        /// payment is captured and the subscription runs the plan's validity on from its end (or
        /// from today, once ended); without it the payment is recorded as failed and nothing changes.
        /// </summary>
        private ServiceReply SaveSubscriptionPayment(ServiceCall call)
        {
            var request = call.DataAs<SubscriptionPaymentSaveRequest>() ?? new SubscriptionPaymentSaveRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var payment = request.PaymentData ?? new RazorpayPaymentData();
            return _context.Store.Atomically(() =>
            {
                var document = _context.Store.InBusiness(nameof(CustomerSubscription), request.BusinessId)
                    .FirstOrDefault(stored => stored["PaymentData"]?.Value<string>("OrderId") == payment.OrderId);
                var order = Json.ToTyped<CustomerSubscription>(document);
                if (order == null || order.PaymentStatus != PaymentStatuses.Pending)
                {
                    return ServiceReply.Refuse("This order is not awaiting a payment.");
                }

                order.PaymentDT = DateTime.UtcNow;
                order.PaymentData.PaymentId = payment.PaymentId;
                order.PaymentData.Signature = payment.Signature;
                var signed = !string.IsNullOrEmpty(payment.PaymentId) && payment.Signature == Signature(_context.Store.SessionKey, payment.OrderId, payment.PaymentId);
                order.PaymentStatus = signed ? PaymentStatuses.Captured : PaymentStatuses.Failed;
                if (!signed)
                {
                    _context.Store.Upsert(nameof(CustomerSubscription), (JObject)Json.FromTyped(order));
                    return ServiceReply.Refuse("The payment could not be verified.");
                }

                var businessDocument = _context.Business(request.BusinessId);
                var business = Json.ToTyped<BusinessEntity>(businessDocument);
                var now = DateTime.UtcNow;
                var start = business.SubscriptionEndDate > now ? business.SubscriptionEndDate : now;
                if (business.SubscriptionEndDate <= now)
                {
                    businessDocument["SubscriptionDate"] = Json.FromTyped(now);
                }

                order.SubscriptionEndDT = start.AddDays(order.Plan.GetValidityInDays());
                businessDocument["SubscriptionEndDate"] = Json.FromTyped(order.SubscriptionEndDT);
                _context.Store.Upsert(nameof(BusinessEntity), businessDocument);
                _context.Store.Upsert(nameof(CustomerSubscription), (JObject)Json.FromTyped(order));

                return ServiceReply.Ok(new SubscriptionPaymentSaveResponse { Subscription = order, Business = Json.ToTyped<BusinessEntity>(businessDocument) });
            });
        }

        private static bool IsAvailable(SubscriptionPlan plan, string countryCode, DateTime now)
        {
            return plan.Active
                && plan.AvailableFrom <= now
                && (plan.AvailabltTill == default || plan.AvailabltTill >= now)
                && (string.IsNullOrEmpty(plan.Country) || plan.Country == countryCode);
        }
    }
}
