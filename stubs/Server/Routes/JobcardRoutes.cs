// Stand-in for the app's backend server: the jobcard details routes (a jobcard's status moved
// through assigned, in progress and completed, with the SMS to the customer; a visit moved to
// another customer; the printable jobcard page), each change pushed to the business's other
// devices through the action hub.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Core;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Hubs;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Changes to a stored jobcard (a CustomerVisit of the business) after it was opened.
    /// </summary>
    public sealed class JobcardRoutes
    {
        /// <summary>
        /// The statuses the visit list's status popup sets.
        /// </summary>
        private static readonly string[] SettableStatuses =
        {
            VisitStatuses.Open.ToString(), VisitStatuses.Assigned.ToString(), VisitStatuses.WorkInProgress.ToString(), VisitStatuses.Completed.ToString()
        };

        private readonly ServerContext _context;
        private IHubContext<ActionHub> _actionHub;

        public JobcardRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            _actionHub = routes.ServiceProvider.GetRequiredService<IHubContext<ActionHub>>();
            routes.MapService(_context, "/Payment/UpdateVisitStatus", RouteAccess.Session, UpdateVisitStatus);
            routes.MapService(_context, "/Customer/ChangeCustomer", RouteAccess.Session, ChangeCustomer);
            routes.MapGet("/home/JobCard", JobCard);
        }

        /// <summary>
        /// Sets the jobcard's status (one of Open, Assigned, WorkInProgress, Completed) unless the
        /// jobcard is voided or finished; completing it keeps the odometer reading out. Answers an
        /// empty text, or the reason the change is refused (the app shows it). The customer is
        /// told by SMS when SendNotification is set.
        /// </summary>
        private ServiceReply UpdateVisitStatus(ServiceCall call)
        {
            var request = call.DataAs<UpdateVisitStatusRequest>() ?? new UpdateVisitStatusRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var refusal = _context.Store.Atomically(() =>
            {
                var visit = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), request.BusinessId, request.VisitId));
                var reason = StatusRefusal(visit, request.VisitStatus);
                if (reason != null)
                {
                    return reason;
                }

                visit.Status = request.VisitStatus;
                if (request.VisitStatus == VisitStatuses.Completed.ToString() && visit.VehicleDetails != null && request.KmDrivenOut > 0)
                {
                    visit.VehicleDetails.KmDrivenOut = request.KmDrivenOut;
                }

                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));
                return null;
            });
            if (refusal != null)
            {
                return ServiceReply.Ok(refusal);
            }

            var visitDocument = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), request.BusinessId, request.VisitId));
            var passDocument = FindPass(request.BusinessId, visitDocument.CustomerId);
            if (request.SendNotification && passDocument != null)
            {
                var company = _context.Business(request.BusinessId)?.Value<string>(nameof(BusinessEntity.CompanyName));
                TellCustomer(passDocument, $"{company}: jobcard {visitDocument.JobcardNumber} for {visitDocument.VehicleDetails?.Number} is now {StatusText(request.VisitStatus)}.");
            }

            if (passDocument != null)
            {
                ActionHub.Push(_actionHub, _context, call, request.BusinessId, "RefreshCustomer", Json.ToTyped<CustomerPass>(passDocument));
            }

            return ServiceReply.Ok(string.Empty);
        }

        /// <summary>
        /// Why the jobcard's status cannot become the asked one, or null when it can.
        /// </summary>
        public static string StatusRefusal(CustomerVisit visit, string status)
        {
            if (visit == null || visit.VisitType != VisitType.Jobcard)
            {
                return "The jobcard was not found.";
            }

            if (!SettableStatuses.Contains(status))
            {
                return $"A jobcard cannot be set to {status}.";
            }

            if (visit.VoidedDT != default || visit.Paid || !SettableStatuses.Contains(visit.Status))
            {
                return $"Jobcard {visit.JobcardNumber} is {(visit.VoidedDT != default ? "voided" : visit.Paid ? "paid" : visit.Status)} and its status can no longer change.";
            }

            return null;
        }

        /// <summary>
        /// Moves the visit to the customer sent (a pass of the same business): the visit takes the
        /// customer's name and contact, a check-in the old pass held goes to the new one, and the
        /// new pass gets the visit's vehicle.
        /// </summary>
        private ServiceReply ChangeCustomer(ServiceCall call)
        {
            var request = call.DataAs<EditVisitRequest>() ?? new EditVisitRequest();
            var businessId = request.Visit?.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var visitDocument = _context.Store.Find(nameof(CustomerVisit), businessId, request.Visit.Id);
            var newPass = FindPass(businessId, request.CustomerPass?.CustomerId) ?? FindPass(businessId, request.CustomerPass?.Id);
            if (visitDocument == null || newPass == null)
            {
                return ServiceReply.Refuse("The visit or the customer was not found.", new EditVisitResponse());
            }

            var reply = _context.Store.Atomically(() =>
            {
                var visit = Json.ToTyped<CustomerVisit>(visitDocument);
                var oldPass = FindPass(businessId, visit.CustomerId);
                var pass = Json.ToTyped<CustomerPass>(newPass);
                visit.CustomerId = pass.CustomerId;
                visit.CustomerName = pass.UserName;
                visit.CustomerMobileNumber = pass.MobileNumber;
                visit.CustomerEmailId = pass.EmailId;
                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));

                if (oldPass != null && oldPass != newPass && oldPass.Value<string>(nameof(CustomerPass.VisitId)) == visit.Id)
                {
                    pass.CheckIn = Json.ToTyped<CustomerPass>(oldPass).CheckIn;
                    pass.CheckInBranch = oldPass.Value<string>(nameof(CustomerPass.CheckInBranch));
                    pass.VisitId = visit.Id;
                    oldPass[nameof(CustomerPass.VisitId)] = null;
                    oldPass[nameof(CustomerPass.CheckIn)] = Json.FromTyped(default(DateTime));
                    _context.Store.Upsert(nameof(CustomerPass), oldPass);
                }

                pass.VehicleDetails = pass.VehicleDetails ?? new List<VehicleDetails>();
                if (visit.VehicleDetails != null && !pass.VehicleDetails.Any(v => v.Number == visit.VehicleDetails.Number))
                {
                    pass.VehicleDetails.Add(visit.VehicleDetails);
                }

                _context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));
                return (Visit: visit, Pass: pass, OldPass: oldPass);
            });

            ActionHub.Push(_actionHub, _context, call, businessId, "RefreshCustomer", reply.Pass);
            if (reply.OldPass != null)
            {
                ActionHub.Push(_actionHub, _context, call, businessId, "RefreshCustomer", Json.ToTyped<CustomerPass>(reply.OldPass));
            }

            return ServiceReply.Ok(new EditVisitResponse { Visit = reply.Visit, CustomerPass = reply.Pass, IsSuccess = true });
        }

        /// <summary>
        /// The printable jobcard (business, customer and visit ids; m=1 masks the customer's
        /// contact).
        /// </summary>
        private async Task JobCard(HttpContext httpContext)
        {
            var query = httpContext.Request.Query;
            var visit = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), query["bid"].ToString(), query["vid"].ToString()));
            if (visit == null || visit.CustomerId != query["cid"].ToString())
            {
                _context.Log($"GET /home/JobCard -> 404 (no visit {query["vid"]})");
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                await httpContext.Response.WriteAsync("No such jobcard.");
                return;
            }

            var masked = query["m"].ToString().Trim() == "1";
            var company = _context.Business(visit.BusinessId)?.Value<string>(nameof(BusinessEntity.CompanyName));
            var html = new ReportRoutes.Html($"{company}: jobcard {visit.JobcardNumber}");
            html.Table(new[] { "Customer", "Mobile", "Vehicle", "Status", "Technician" },
                new[] { new[] { visit.CustomerName, masked ? visit.CustomerMobileNumber.MaskMobileNumber() : visit.CustomerMobileNumber, visit.VehicleDetails?.Number, StatusText(visit.Status), visit.VehicleServiceDetails?.TechnicianName } },
                new string[0]);
            html.Table(new[] { "Item", "Quantity", "Price", "Tax", "Amount" },
                (visit.ServiceItems ?? new List<ServiceItem>()).Select(i => new[] { i.Description, i.Quantity.ToString("0.##", CultureInfo.InvariantCulture), Money(i.Price), Money(i.TaxAmount), Money(i.TotalPrice) }),
                new[] { "Total", string.Empty, string.Empty, Money(visit.ServiceItems?.Sum(i => i.TaxAmount) ?? 0), Money(visit.PaymentAmount) });
            _context.Log($"GET /home/JobCard business={visit.BusinessId} visit={visit.Id} -> ok");
            httpContext.Response.ContentType = "text/html; charset=utf-8";
            await httpContext.Response.WriteAsync(html.ToString());
        }

        private JObject FindPass(string businessId, string customerId)
        {
            return string.IsNullOrEmpty(customerId) ? null : _context.Store.InBusiness(nameof(CustomerPass), businessId)
                .FirstOrDefault(d => DataStore.SameId(d.Value<string>(nameof(CustomerPass.CustomerId)), customerId) || DataStore.SameId(d.Value<string>("Id"), customerId));
        }

        private void TellCustomer(JObject passDocument, string text)
        {
            var mobile = passDocument.Value<string>(nameof(CustomerPass.MobileNumber));
            if (!string.IsNullOrWhiteSpace(mobile))
            {
                _context.Outside.SendSms(passDocument.Value<string>(nameof(CustomerPass.CountryCode)) + mobile, text);
            }
        }

        private static string StatusText(string status)
        {
            return status == VisitStatuses.WorkInProgress.ToString() ? "in progress" : (status ?? string.Empty).ToLowerInvariant();
        }

        private static string Money(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
