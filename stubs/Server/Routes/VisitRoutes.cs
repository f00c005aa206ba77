// Stand-in for the app's backend server: the visit and jobcard routes of the check-in screens
// (open and save a jobcard, its vehicle photos, conflicting jobcards, the staff to assign, the
// checked-in customers), with the SMS to the customer and the action hub's pushes to the
// business's other devices.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Hubs;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Jobcards are CustomerVisit documents of the business, in the caller's branch.
    /// </summary>
    public sealed class VisitRoutes
    {
        private const string PhotosPath = "/photos/";

        private readonly ServerContext _context;
        private IHubContext<ActionHub> _actionHub;

        public VisitRoutes(ServerContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The folder beside the data file where uploaded photos and signatures are kept.
        /// </summary>
        private string PhotosFolder => Path.Combine(Path.GetDirectoryName(Path.GetFullPath(_context.Store.FilePath)), "photos");

        public void Map(IEndpointRouteBuilder routes)
        {
            _actionHub = routes.ServiceProvider.GetRequiredService<IHubContext<ActionHub>>();
            routes.MapService(_context, "/Account/GetUsers", RouteAccess.Session, GetUsers);
            routes.MapService(_context, "/Customer/GetConflictingJobcard", RouteAccess.Session, GetConflictingJobcard);
            routes.MapService(_context, "/Customer/InitiateVisit", RouteAccess.Session, InitiateVisit);
            routes.MapService(_context, "/Customer/GetCheckIns", RouteAccess.Session, GetCheckIns);
            routes.MapService(_context, "/Customer/UploadVehiclePhoto", RouteAccess.Session, UploadPhoto);
            routes.MapService(_context, "/Customer/UploadCustomerSignature", RouteAccess.Session, UploadPhoto);
            routes.MapGet(PhotosPath + "{name}", ServePhoto);
        }

        /// <summary>
        /// The active users of the caller's business with the asked role (the service staff when
        /// ServiceStaff is set).
        /// </summary>
        private ServiceReply GetUsers(ServiceCall call)
        {
            if (!_context.MayUseBusiness(call, call.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var request = call.DataAs<GetUserRequest>() ?? new GetUserRequest();
            var users = _context.Store.InBusiness(nameof(UserProfile), call.BusinessId)
                .Where(d =>
                {
                    var user = Json.ToTyped<UserProfile>(d);
                    return user.Active && (request.ServiceStaff ? user.ServiceStaff : user.Role == request.Role);
                });

            return ServiceReply.Ok(new JObject { [nameof(GetUserResponse.UserProfiles)] = new JArray(users) });
        }

        /// <summary>
        /// The jobcards (visits of type Jobcard) of the same vehicle (number compared without
        /// spaces or dashes, case ignored) opened on the asked day (UTC) and neither closed,
        /// rejected nor voided.
        /// </summary>
        private ServiceReply GetConflictingJobcard(ServiceCall call)
        {
            var request = call.DataAs<GetJobcardRequest>() ?? new GetJobcardRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var plate = Plate(request.VehicleNumber);
            var day = Json.ToUtc(request.CreatedDT).Date;
            var conflicts = _context.Figures.Documents<CustomerVisit>(request.BusinessId)
                .Where(d => d.Typed.VisitType == VisitType.Jobcard && plate.Length > 0 && Plate(d.Typed.VehicleDetails?.Number) == plate
                    && Json.ToUtc(d.Typed.CheckIn).Date == day
                    && d.Typed.VoidedDT == default
                    && !IsFinished(d.Typed.Status))
                .Select(d => d.Raw);

            return ServiceReply.Ok(new JArray(conflicts));
        }

        /// <summary>
        /// Opens a jobcard for the customer (a new visit, numbered in the business, status Open,
        /// the customer checked in now at the caller's branch), or saves the changes to an
        /// existing one (UpdateVisit, or a VisitId that is stored). An open jobcard saved with a
        /// technician chosen (the service advisor) becomes Assigned. The totals, tax included,
        /// and the list's description (the first item and the count of the others) come from the
        /// items. The customer's pass gets the vehicle; a new jobcard is told to the customer by
        /// SMS and to the business's other devices through the action hub.
        /// </summary>
        private ServiceReply InitiateVisit(ServiceCall call)
        {
            var request = call.DataAs<InitiateVisitRequest>() ?? new InitiateVisitRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var additional = request.AdditionalData ?? new AdditionalVisitData();
            if (string.IsNullOrWhiteSpace(additional.VehicleDetails?.Number))
            {
                return ServiceReply.Refuse("A jobcard needs the vehicle's number.");
            }

            var passDocument = FindPass(request.BusinessId, request.CustomerId);
            if (passDocument == null)
            {
                return ServiceReply.Refuse("There is no such customer in this business.");
            }

            var reply = _context.Store.Atomically(() =>
            {
                var stored = string.IsNullOrEmpty(request.VisitId) ? null : _context.Store.Find(nameof(CustomerVisit), request.BusinessId, request.VisitId);
                var isNew = stored == null;
                var visit = isNew ? NewJobcard(call, request) : Json.ToTyped<CustomerVisit>(stored);

                var pass = Json.ToTyped<CustomerPass>(passDocument);
                visit.CustomerName = pass.UserName;
                visit.CustomerMobileNumber = additional.CustomerMobileNumber;
                visit.CustomerEmailId = additional.CustomerEmailId;
                visit.CustomerTaxId = additional.CustomerTaxId;
                visit.ShippingToAddress = new ShippingAddress { Address = additional.CustomerAddress };
                visit.Comments = request.Comments;
                visit.VehicleDetails = additional.VehicleDetails;
                visit.VehicleServiceDetails = additional.ServiceDetails ?? new VehicleServiceDetails();
                visit.VehicleServiceDetails.ImageUrls = (visit.VehicleServiceDetails.ImageUrls ?? new List<string>())
                    .Except(request.DeletedImages ?? new List<string>()).ToList();
                visit.ServiceLocations = new[] { additional.ServiceStartLocation, additional.ServiceEndLocation }.Where(l => l != null).ToList();
                visit.ServiceItems = request.ServiceItems ?? new List<ServiceItem>();
                visit.ServiceDesc = ReservationRoutes.ServiceDescription(visit.ServiceItems);
                visit.Spend = visit.ServiceItems.Sum(i => i.TotalPrice);
                visit.Tax = visit.ServiceItems.Sum(i => i.TaxAmount);
                visit.PaymentAmount = visit.ServiceItems.Sum(i => i.TotalPrice + i.TaxAmount);

                if (visit.Status == VisitStatuses.Open.ToString() && !string.IsNullOrWhiteSpace(visit.VehicleServiceDetails.TechnicianName))
                {
                    visit.Status = VisitStatuses.Assigned.ToString();
                }

                var visitDocument = (JObject)Json.FromTyped(visit);
                _context.Store.Upsert(nameof(CustomerVisit), visitDocument);

                var vehicles = pass.VehicleDetails ?? new List<VehicleDetails>();
                if (!vehicles.Any(v => Plate(v.Number) == Plate(visit.VehicleDetails.Number)))
                {
                    vehicles.Add(visit.VehicleDetails);
                    passDocument[nameof(CustomerPass.VehicleDetails)] = Json.FromTyped(vehicles);
                }

                if (isNew)
                {
                    passDocument[nameof(CustomerPass.CheckIn)] = Json.FromTyped(visit.CheckIn);
                    passDocument[nameof(CustomerPass.CheckInBranch)] = visit.BranchId;
                    passDocument[nameof(CustomerPass.VisitId)] = visit.Id;
                }

                _context.Store.Upsert(nameof(CustomerPass), passDocument);

                return (IsNew: isNew, Visit: visit, VisitDocument: visitDocument);
            });

            if (reply.IsNew)
            {
                var company = _context.Business(request.BusinessId)?.Value<string>(nameof(BusinessEntity.CompanyName));
                TellCustomer(passDocument, $"{company}: your vehicle {reply.Visit.VehicleDetails.Number} is checked in, jobcard {reply.Visit.JobcardNumber}.");
                Push(call, request.BusinessId, "CustomerCheckIn", Json.ToTyped<CustomerPass>(passDocument));
            }
            else
            {
                Push(call, request.BusinessId, "RefreshCustomer", Json.ToTyped<CustomerPass>(passDocument));
            }

            return ServiceReply.Ok(new JObject
            {
                [nameof(InitiateVisitResponse.BusinessId)] = request.BusinessId,
                [nameof(InitiateVisitResponse.CustomerId)] = request.CustomerId,
                [nameof(InitiateVisitResponse.CustomerVisit)] = reply.VisitDocument,
                [nameof(InitiateVisitResponse.CustomerPass)] = passDocument
            });
        }

        /// <summary>
        /// The customers checked in at the branch and not checked out since.
        /// </summary>
        private ServiceReply GetCheckIns(ServiceCall call)
        {
            var request = call.DataAs<CheckInsRequest>() ?? new CheckInsRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return ServiceReply.Ok(new JObject { [nameof(CheckInsResponse.PassList)] = new JArray(_context.Figures.CheckIns(request.BusinessId, request.BranchId)) });
        }

        private CustomerVisit NewJobcard(ServiceCall call, InitiateVisitRequest request)
        {
            var number = _context.Store.InBusiness(nameof(CustomerVisit), request.BusinessId)
                .Count(d => !string.IsNullOrEmpty(d.Value<string>(nameof(CustomerVisit.JobcardNumber)))) + 1;

            return new CustomerVisit
            {
                Id = string.IsNullOrWhiteSpace(request.VisitIdForJobCard) ? Guid.NewGuid().ToString("N") : request.VisitIdForJobCard,
                BusinessId = request.BusinessId,
                BranchId = call.BranchId,
                CustomerId = request.CustomerId,
                BookingRef = request.BookingRef,
                VisitType = request.VisitType,
                Status = VisitStatuses.Open.ToString(),
                CreatedDT = DateTime.UtcNow,
                CheckIn = DateTime.UtcNow,
                CheckOut = request.PaymentMethod == PaymentMethodTypes.Provisional ? DateTime.UtcNow : default,
                JobcardNumber = "JC" + number.ToString("D5")
            };
        }

        /// <summary>
        /// Keeps the base64 image of the request as a file and answers its address on this server.
        /// </summary>
        private ServiceReply UploadPhoto(ServiceCall call)
        {
            var request = call.DataAs<UploadPhotoRequest>() ?? new UploadPhotoRequest();
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(request.ImageData ?? string.Empty);
            }
            catch (FormatException)
            {
                return ServiceReply.Refuse("The image is not readable.");
            }

            if (bytes.Length == 0)
            {
                return ServiceReply.Refuse("The image is empty.");
            }

            Directory.CreateDirectory(PhotosFolder);
            var name = Guid.NewGuid().ToString("N") + ".jpg";
            File.WriteAllBytes(Path.Combine(PhotosFolder, name), bytes);
            _context.Log($"photo of visit {request.VisitId} kept as {name}");

            return ServiceReply.Ok(new JObject { [nameof(UploadPhotoResponse.ImageUrl)] = _context.Url + PhotosPath + name });
        }

        private async Task ServePhoto(HttpContext httpContext)
        {
            var name = Path.GetFileName(httpContext.Request.RouteValues["name"]?.ToString() ?? string.Empty);
            var file = Path.Combine(PhotosFolder, name);
            if (name.Length == 0 || !File.Exists(file))
            {
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                return;
            }

            httpContext.Response.ContentType = "image/jpeg";
            await httpContext.Response.SendFileAsync(file);
        }

        /// <summary>
        /// The customer's pass in the business, by its customer id (or its own id).
        /// </summary>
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

        /// <summary>
        /// Sends the event to the business's other devices connected to the action hub.
        /// </summary>
        private void Push(ServiceCall call, string businessId, string method, object argument = null)
        {
            ActionHub.Push(_actionHub, _context, call, businessId, method, argument);
        }

        private static bool IsFinished(string status)
        {
            return status == VisitStatuses.Closed.ToString() || status == VisitStatuses.Rejected.ToString()
                || status == VisitStatuses.Void.ToString() || status == VisitStatuses.Cancelled.ToString();
        }

        private static string Plate(string number)
        {
            return (number ?? string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty).ToUpperInvariant();
        }
    }
}
