// Stand-in for the app's backend server: the routes of the reservation screens (the calendar,
// blocked times, booking, changing, cancelling and checking in a reservation, a reservation's deposit).

using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Reservations are kept as customer visits with a reservation time; a check-in sets the
    /// visit's check-in time, a cancellation its cancellation time.
    /// </summary>
    public sealed class ReservationRoutes
    {
        private readonly ServerContext _context;
        private IHubContext<ActionHub> _actionHub;

        public ReservationRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            _actionHub = routes.ServiceProvider.GetRequiredService<IHubContext<ActionHub>>();
            routes.MapService(_context, "/Reservation/GetReservations", RouteAccess.Session, GetReservations);
            routes.MapService(_context, "/Reservation/GetActiveReservationsOnSelectedDate", RouteAccess.Session, GetActiveReservationsOnSelectedDate);
            routes.MapService(_context, "/Customer/Reservation", RouteAccess.Session, SaveReservation);
            routes.MapService(_context, "/Customer/CheckIn", RouteAccess.Session, CheckIn);
            routes.MapService(_context, "/Business/BlockCalendar", RouteAccess.Session, BlockCalendar);
            routes.MapService(_context, "/Payment/ChargeVisits", RouteAccess.Session, ChargeVisits);
        }

        /// <summary>
        /// A reservation's deposit, paid by card on the reservation page: once the card is
        /// charged, the reservation visit is booked (or moved) with the deposit paid, and the
        /// customer's pass keeps the deposit for the check-out. A time that cannot be booked is
        /// refused before the card is charged.
        /// </summary>
        private ServiceReply ChargeVisits(ServiceCall call)
        {
            var request = call.DataAs<PaymentChargeRequest>() ?? new PaymentChargeRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var visit = request.ReservationVisit;
            var business = Json.ToTyped<BusinessEntity>(_context.Business(request.BusinessId));
            var branch = business?.BranchLocations?.FirstOrDefault(b => b.BranchId == request.BranchId);
            if (visit == null || branch == null || request.Amount <= 0)
            {
                return ServiceReply.Refuse("There is no deposit to charge.");
            }

            return _context.Store.Atomically(() =>
            {
                var existing = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), request.BusinessId, visit.Id));
                var start = visit.ReservationDT.ToUniversalTime();
                var end = start.AddMinutes((double)(visit.ServiceTime > 0 ? visit.ServiceTime : 60));
                var refusal = BlockedOrFull(branch, null, ReservationVisits(request.BusinessId, request.BranchId).Where(v => v.Id != visit.Id && IsActive(v)).ToList(), start, end);
                if (refusal != null)
                {
                    return ServiceReply.Refuse(refusal);
                }

                if (!_context.Outside.ChargeCard(request.PaymentMethod?.Name, request.Amount, request.Currency))
                {
                    return ServiceReply.Refuse("The card was declined.");
                }

                var user = Json.ToTyped<UserProfile>(_context.SessionUser(call));
                visit.ReservationCode = existing?.ReservationCode ?? new Random().Next(100000, 1000000).ToString();
                visit.ReservationByUserId = existing?.ReservationByUserId ?? user?.Id;
                visit.ReservationByUsername = existing?.ReservationByUsername ?? user?.UserName;
                visit.PaidAmount = (existing?.PaidAmount ?? 0) + request.Amount / 100m;
                visit.CardPayment = visit.PaidAmount;
                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));

                var pass = Pass(request.BusinessId, visit.CustomerId);
                if (pass != null)
                {
                    pass.ReservationPayment = visit.PaidAmount;
                    pass.ReservationBranch = visit.BranchId;
                    pass.Reservation = visit.ReservationDT;
                    _context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));
                }

                return ServiceReply.Ok(new PaymentChargeResponse { Pass = pass, Visits = new List<CustomerVisit> { visit } });
            });
        }

        /// <summary>
        /// The branch's reservations from Start to End (the calendar), or, for the available
        /// times, the active reservations of the selected local day and the customer.
        /// </summary>
        private ServiceReply GetReservations(ServiceCall call)
        {
            var request = call.DataAs<ReservationsRequest>() ?? new ReservationsRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var business = Json.ToTyped<BusinessEntity>(_context.Business(request.BusinessId));
            var response = new ReservationsResponse();
            if (request.GetAvailableTimeSlots)
            {
                var day = request.SelectedLocalDT.Kind == DateTimeKind.Utc ? request.SelectedLocalDT.ToLocalTime().Date : request.SelectedLocalDT.Date;
                response.Reservations = Reservations(business, request.BranchId, day.ToUniversalTime(), day.AddDays(1).ToUniversalTime(), activeOnly: true);
                response.Customer = Json.ToTyped<Customer>(_context.Store.FindAny(nameof(Customer), d => DataStore.SameId(d.Value<string>("Id"), request.CustomerId)));
            }
            else
            {
                response.Reservations = Reservations(business, request.BranchId, request.Start.ToUniversalTime(), request.End.ToUniversalTime(), activeOnly: false);
            }

            return ServiceReply.Ok(response);
        }

        /// <summary>
        /// The branch's active reservations (not cancelled, checked in or closed) of one local day.
        /// </summary>
        private ServiceReply GetActiveReservationsOnSelectedDate(ServiceCall call)
        {
            var request = call.DataAs<GetReservationsOnSelectedDateRequest>() ?? new GetReservationsOnSelectedDateRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var day = request.StartDate.Date;
            var visits = ReservationVisits(request.BusinessId, request.BranchId)
                .Where(v => v.ReservationDT >= day.ToUniversalTime() && v.ReservationDT < day.AddDays(1).ToUniversalTime() && IsActive(v))
                .ToList();

            return ServiceReply.Ok(new GetReservationsOnSelectedDateResponse { ReservationsOnSelectedDate = visits });
        }

        /// <summary>
        /// Books a reservation for the customer (a new visit), moves an existing one (VisitId), or
        /// with Delete cancels the customer's active reservations at the branch. A time inside a
        /// blocked time of the branch or of the chosen staff member, or at a start whose slot is
        /// full, is refused.
        /// </summary>
        private ServiceReply SaveReservation(ServiceCall call)
        {
            var request = call.DataAs<ReservationRequest>() ?? new ReservationRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var business = Json.ToTyped<BusinessEntity>(_context.Business(request.BusinessId));
            var branch = business?.BranchLocations?.FirstOrDefault(b => b.BranchId == request.BranchId);
            if (branch == null)
            {
                return ServiceReply.Refuse("The branch was not found.");
            }

            if (string.IsNullOrWhiteSpace(request.CustomerId))
            {
                return ServiceReply.Refuse("Choose a customer for the reservation.");
            }

            var refusal = _context.Store.Atomically(() => request.Delete ? Cancel(request) : Book(call, request, branch));
            if (refusal != null)
            {
                return ServiceReply.Refuse(refusal);
            }

            return ServiceReply.Ok(new ReservationResponse
            {
                BusinessEntity = business,
                ReservationsResponse = new ReservationsResponse
                {
                    Reservations = Reservations(business, request.BranchId, request.StartDT.ToUniversalTime(), request.EndDT.ToUniversalTime(), activeOnly: false)
                }
            });
        }

        private string Cancel(ReservationRequest request)
        {
            var visits = ReservationVisits(request.BusinessId, request.BranchId).Where(v => v.CustomerId == request.CustomerId && IsActive(v)).ToList();
            if (!visits.Any())
            {
                return "The customer has no reservation to cancel.";
            }

            foreach (var visit in visits)
            {
                visit.ReservationCanceledDT = DateTime.UtcNow;
                _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));
            }

            return null;
        }

        private string Book(ServiceCall call, ReservationRequest request, BranchLocation branch)
        {
            var start = request.Reservation.ToUniversalTime();
            if (start < DateTime.UtcNow.AddMinutes(-1))
            {
                return "A reservation cannot start in the past.";
            }

            var existing = string.IsNullOrWhiteSpace(request.VisitId) ? null : Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), request.BusinessId, request.VisitId));
            var items = request.ServiceItems ?? new List<ServiceItem>();
            var minutes = items.Sum(i => i.ServiceTime);
            var end = start.AddMinutes((double)(minutes > 0 ? minutes : 60));
            var staff = request.SelectedStaff == null ? null : Json.ToTyped<UserProfile>(_context.Store.FindUser(request.SelectedStaff.Id));

            var refusal = BlockedOrFull(branch, staff, ReservationVisits(request.BusinessId, request.BranchId).Where(v => v.Id != existing?.Id && IsActive(v)).ToList(), start, end);
            if (refusal != null)
            {
                return refusal;
            }

            var visit = existing ?? NewVisit(request);
            visit.ReservationDT = start;
            visit.ServiceItems = items;
            visit.ServiceTime = minutes;
            visit.ServiceQty = items.Sum(i => i.Quantity);
            visit.ServiceDesc = ServiceDescription(items);
            visit.Spend = items.Sum(i => i.TotalPrice);
            visit.ReservationForUserId = staff?.Id;
            visit.ReservationForUsername = staff?.UserName;
            if (existing == null)
            {
                var user = Json.ToTyped<UserProfile>(_context.SessionUser(call));
                visit.ReservationByUserId = user?.Id;
                visit.ReservationByUsername = user?.UserName;
            }

            _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));
            return null;
        }

        private CustomerVisit NewVisit(ReservationRequest request)
        {
            var pass = Pass(request.BusinessId, request.CustomerId);
            return new CustomerVisit
            {
                Id = Guid.NewGuid().ToString("N"),
                BusinessId = request.BusinessId,
                BranchId = request.BranchId,
                CustomerId = request.CustomerId,
                CustomerName = pass?.UserName,
                CustomerMobileNumber = pass?.MobileNumber,
                ReservationCode = new Random().Next(100000, 1000000).ToString()
            };
        }

        /// <summary>
        /// The visit lists' description of a visit's items: the first item and the count of the others ("Haircut +2").
        /// </summary>
        public static string ServiceDescription(IList<ServiceItem> items)
        {
            return items.Any() ? items.First().Description + (items.Count > 1 ? $" +{items.Count - 1}" : string.Empty) : null;
        }

        /// <summary>
        /// Why [start, end) cannot be booked: it overlaps a blocked time of the branch or of the
        /// staff member, or the start's slot already holds the branch's count of reservations.
        /// Null when it is free. Times that only touch (one ends as the other starts) do not
        /// overlap.
        /// </summary>
        public static string BlockedOrFull(BranchLocation branch, UserProfile staff, IList<CustomerVisit> activeReservations, DateTime start, DateTime end)
        {
            if ((branch.ReservationBlockedTimes ?? new List<Timeframe>()).Any(t => t.Start < end && start < t.End))
            {
                return "The branch is closed for reservations at that time.";
            }

            if (staff != null && (staff.BlockedTimes ?? new List<Timeframe>()).Any(t => t.Start < end && start < t.End))
            {
                return $"{staff.UserName} is not available at that time.";
            }

            if (activeReservations.Count(v => v.ReservationDT == start) >= Math.Max(1, branch.ReservationCountPerSlot))
            {
                return "That time is fully booked.";
            }

            return null;
        }

        /// <summary>
        /// Checks the customer in on the reservation: the visit gets today's check-in time and
        /// the customer's pass points at it; the business's other devices are told.
        /// </summary>
        private ServiceReply CheckIn(ServiceCall call)
        {
            var request = call.DataAs<CustomerCheckInRequest>() ?? new CustomerCheckInRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var visit = Json.ToTyped<CustomerVisit>(_context.Store.Find(nameof(CustomerVisit), request.BusinessId, request.VisitId));
            if (visit == null || visit.CustomerId != request.CustomerId)
            {
                return ServiceReply.Refuse("The reservation was not found.");
            }

            if (!IsActive(visit))
            {
                return ServiceReply.Refuse("The reservation is no longer open for check-in.");
            }

            if (visit.ReservationDT.ToLocalTime().Date != DateTime.Today)
            {
                return ServiceReply.Refuse("Only a reservation of today can be checked in.");
            }

            visit.CheckIn = DateTime.UtcNow;
            visit.BranchId = request.BranchId ?? visit.BranchId;
            _context.Store.Upsert(nameof(CustomerVisit), (JObject)Json.FromTyped(visit));

            var pass = Pass(request.BusinessId, request.CustomerId) ?? new CustomerPass
            {
                Id = request.PassId,
                BusinessId = request.BusinessId,
                CustomerId = visit.CustomerId,
                UserName = visit.CustomerName,
                MobileNumber = visit.CustomerMobileNumber
            };
            pass.VisitId = visit.Id;
            pass.CheckIn = visit.CheckIn;
            pass.CheckInBranch = visit.BranchId;
            _context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));
            ActionHub.Push(_actionHub, _context, call, request.BusinessId, "CustomerCheckIn", pass);

            return ServiceReply.Ok(new CustomerCheckInResponse { CheckedIn = true, Pass = pass, Visit = visit });
        }

        /// <summary>
        /// Replaces the user's blocked times and the branch's blocked times with the lists sent.
        /// </summary>
        private ServiceReply BlockCalendar(ServiceCall call)
        {
            var request = call.DataAs<BlockCalendarRequest>() ?? new BlockCalendarRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var userDocument = _context.Store.FindUser(request.UserId);
            if (userDocument == null || !DataStore.SameId(userDocument.Value<string>("BusinessId"), request.BusinessId))
            {
                return ServiceReply.Refuse("The user was not found.");
            }

            return _context.Store.Atomically(() =>
            {
                var business = Json.ToTyped<BusinessEntity>(_context.Business(request.BusinessId));
                var branch = business.BranchLocations?.FirstOrDefault(b => b.BranchId == request.BranchId);
                if (branch == null)
                {
                    return ServiceReply.Refuse("The branch was not found.");
                }

                branch.ReservationBlockedTimes = request.BranchBlockedTimes ?? new List<Timeframe>();
                _context.Store.Upsert(nameof(BusinessEntity), (JObject)Json.FromTyped(business));

                var user = Json.ToTyped<UserProfile>(_context.Store.FindUser(request.UserId));
                user.BlockedTimes = request.UserBlockedTimes ?? new List<Timeframe>();
                _context.Store.Upsert(nameof(UserProfile), (JObject)Json.FromTyped(user));

                return ServiceReply.Ok(new BlockedCalendarResponse { Business = business, User = user });
            });
        }

        private List<Reservation> Reservations(BusinessEntity business, string branchId, DateTime fromUtc, DateTime toUtc, bool activeOnly)
        {
            return ReservationVisits(business.Id, branchId)
                .Where(v => v.ReservationDT >= fromUtc && v.ReservationDT < toUtc && v.ReservationCanceledDT == DateTime.MinValue && (!activeOnly || IsActive(v)))
                .OrderBy(v => v.ReservationDT)
                .Select(v => new Reservation(business, Pass(business.Id, v.CustomerId) ?? new CustomerPass { BusinessId = business.Id, CustomerId = v.CustomerId, UserName = v.CustomerName, MobileNumber = v.CustomerMobileNumber }, v))
                .ToList();
        }

        private IEnumerable<CustomerVisit> ReservationVisits(string businessId, string branchId)
        {
            return _context.Store.Typed<CustomerVisit>(businessId).Where(v => v.BranchId == branchId && v.ReservationDT != DateTime.MinValue);
        }

        private static bool IsActive(CustomerVisit visit)
        {
            var status = visit.GetReservationStatus();
            return status != ReservationStatuses.Canceled && status != ReservationStatuses.CheckedIn && status != ReservationStatuses.Closed;
        }

        private CustomerPass Pass(string businessId, string customerId)
        {
            return _context.Store.Typed<CustomerPass>(businessId).FirstOrDefault(p => p.CustomerId == customerId);
        }
    }
}
