// Stand-in for the app's backend server: the Customer routes of the Customers area's saves, deletes
// and follow-ups (/Customer/Save, /Customer/Delete, and the customers due for a birthday, a service
// or an insurance renewal in a date range).

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Customer saves and deletes, and the follow-up lists of the dashboard.
    /// </summary>
    public sealed class CustomersAreaRoutes
    {
        private readonly ServerContext _context;

        public CustomersAreaRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Customer/Save", RouteAccess.Session, Save);
            routes.MapService(_context, "/Customer/Delete", RouteAccess.Session, Delete);
            routes.MapService(_context, "/Customer/GetCustomerPassByCustomerBirthDate", RouteAccess.Session, BirthdaysInRange);
            routes.MapService(_context, "/Customer/GetServiceReminderByNextServiceDate", RouteAccess.Session, ServicesDueInRange);
            routes.MapService(_context, "/Customer/GetCustomerPassByVehicleInsuranceExpDate", RouteAccess.Session, InsuranceExpiringInRange);
        }

        /// <summary>
        /// Stores the customer and its pass (name, contact, tier, vehicles). A new customer whose
        /// mobile number another customer of the business has already is not stored: the reply
        /// says IfCustomerExists. The reply carries the passes the request's search text finds,
        /// the saved one among them, and the business.
        /// </summary>
        private ServiceReply Save(ServiceCall call)
        {
            var request = call.DataAs<CustomerRequest>() ?? new CustomerRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var customer = request.Customer;
            if (customer == null || string.IsNullOrWhiteSpace(customer.FirstName) || string.IsNullOrWhiteSpace(customer.MobileNumber))
            {
                return ServiceReply.Refuse("A customer needs a first name and a mobile number.");
            }

            return _context.Store.Atomically(() =>
            {
                var passes = _context.Store.Typed<CustomerPass>(businessId).Where(p => !p.Deleted).ToList();
                var isNew = string.IsNullOrWhiteSpace(customer.Id);
                var mobile = DataStore.Digits(customer.MobileNumber);
                if (isNew && passes.Any(p => DataStore.Digits(p.MobileNumber) == mobile))
                {
                    return ServiceReply.Ok(new CustomerResponse { IfCustomerExists = true });
                }

                var now = DateTime.UtcNow;
                if (isNew)
                {
                    customer.Id = Guid.NewGuid().ToString("N");
                    customer.CreatedDT = now;
                }

                customer.BusinessId = businessId;
                customer.UserName = (customer.FirstName.Trim() + " " + (customer.LastName ?? string.Empty).Trim()).Trim();
                customer.LastModifiedDT = now;
                customer.LastModifiedUser = call.SessionUserId;

                var pass = passes.FirstOrDefault(p => p.CustomerId == customer.Id)
                    ?? new CustomerPass { Id = Guid.NewGuid().ToString("N"), BusinessId = businessId, CustomerId = customer.Id, CreatedDT = now, CreatedByBusiness = true };
                pass.CustomerKey = customer.CustomerKey;
                pass.UserName = customer.UserName;
                pass.EmailId = customer.EmailId;
                pass.CountryCode = customer.CountryCode;
                pass.MobileNumber = customer.MobileNumber;
                pass.Gender = customer.Gender;
                pass.Locality = customer.Locality;
                pass.TierLevel = request.TierLevel;
                pass.TierName = request.TierName;
                pass.TierCardColor = request.TierCardColor;
                pass.PointsEarnRatio = request.PointsEarnRatio;
                pass.PointsRedemptionRatio = request.PointsRedemptionRatio;
                pass.VehicleDetails = Json.ToTyped<List<VehicleDetails>>(Json.FromTyped(request.VehicleDetails ?? new List<VehicleDetails>()));
                pass.LastModifiedDT = now;

                _context.Store.Upsert(nameof(Customer), (JObject)Json.FromTyped(customer));
                _context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));

                var found = passes.Where(p => p.CustomerId != customer.Id && CustomerRoutes.Matches(p, (request.SearchText ?? string.Empty).Trim(), true)).ToList();
                found.Add(pass);
                return ServiceReply.Ok(new CustomerResponse
                {
                    CustomerId = customer.Id,
                    Passes = found,
                    BusinessEntity = Json.ToTyped<BusinessEntity>(_context.Business(businessId))
                });
            });
        }

        /// <summary>
        /// Removes the customer and its pass with its vehicles, and answers the business's
        /// remaining passes.
        /// </summary>
        private ServiceReply Delete(ServiceCall call)
        {
            var request = call.DataAs<CustomerRequest>() ?? new CustomerRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            if (!request.Delete || string.IsNullOrWhiteSpace(request.CustomerId))
            {
                return ServiceReply.Refuse("No customer to delete.");
            }

            return _context.Store.Atomically(() =>
            {
                var pass = _context.Store.Typed<CustomerPass>(businessId).FirstOrDefault(p => p.CustomerId == request.CustomerId);
                if (pass == null)
                {
                    return ServiceReply.Refuse("No such customer.");
                }

                _context.Store.Remove(nameof(CustomerPass), businessId, pass.Id);
                _context.Store.Remove(nameof(Customer), businessId, request.CustomerId);
                var passes = _context.Store.Typed<CustomerPass>(businessId).Where(p => !p.Deleted).ToList();
                return ServiceReply.Ok(new CustomerResponse { CustomerId = request.CustomerId, Passes = passes });
            });
        }

        /// <summary>
        /// The passes of the business's customers born between the two dates (days, ends
        /// included).
        /// </summary>
        private ServiceReply BirthdaysInRange(ServiceCall call)
        {
            var request = call.DataAs<BirthdaySearchRequest>() ?? new BirthdaySearchRequest();
            if (!_context.MayUseBusiness(call, call.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var born = _context.Store.Typed<Customer>(call.BusinessId)
                .Where(c => !c.Deleted && c.Dob.Date >= request.BirthdayStartDate.Date && c.Dob.Date <= request.BirthdayEndDate.Date)
                .Select(c => c.Id)
                .ToHashSet();
            return ServiceReply.Ok(new BirthDaySearchResponse { CustomerPassList = Passes(call.BusinessId).Where(p => born.Contains(p.CustomerId)).ToList() });
        }

        /// <summary>
        /// The business's visits whose vehicle's next service falls between the two dates.
        /// </summary>
        private ServiceReply ServicesDueInRange(ServiceCall call)
        {
            var request = call.DataAs<ServiceReminderRequest>() ?? new ServiceReminderRequest();
            if (!_context.MayUseBusiness(call, call.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var visits = _context.Store.Typed<CustomerVisit>(call.BusinessId)
                .Where(v => !v.Deleted && v.VoidedDT == default && v.VehicleServiceDetails != null
                    && v.VehicleServiceDetails.NextServiceOn.Date >= request.FromDate.Date && v.VehicleServiceDetails.NextServiceOn <= request.ToDate)
                .OrderBy(v => v.VehicleServiceDetails.NextServiceOn)
                .ToList();
            return ServiceReply.Ok(new ServiceReminderResponse { CustomerVisitsList = visits });
        }

        /// <summary>
        /// The passes with a vehicle whose insurance expires between the two dates (days, ends
        /// included).
        /// </summary>
        private ServiceReply InsuranceExpiringInRange(ServiceCall call)
        {
            var request = call.DataAs<VehicleInsuranceSearchRequest>() ?? new VehicleInsuranceSearchRequest();
            if (!_context.MayUseBusiness(call, call.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var passes = Passes(call.BusinessId)
                .Where(p => (p.VehicleDetails ?? new List<VehicleDetails>()).Any(v => v.VehicleInsuranceDetails != null
                    && v.VehicleInsuranceDetails.ExpiryDate.Date >= request.InsuranceExpStartDate.Date
                    && v.VehicleInsuranceDetails.ExpiryDate.Date <= request.InsuranceExpEndDate.Date))
                .ToList();
            return ServiceReply.Ok(new VehicleInsuranceSearchResponse { CustomerPassList = passes });
        }

        private IEnumerable<CustomerPass> Passes(string businessId)
        {
            return _context.Store.Typed<CustomerPass>(businessId).Where(p => !p.Deleted);
        }
    }
}
