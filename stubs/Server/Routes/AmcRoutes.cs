// Stand-in for the app's backend server: the AMC routes (/AMC/GetList, /AMC/Save, /AMC/Approve, a
// customer's plans, the visits that redeemed a benefit), the plan a paid visit sells and the benefits it redeems.

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// AMC (maintenance contract) plans: a business's plans, saved awaiting approval and approved
    /// by a platform admin or an FTAdmin user; the plans its customers bought, one for a vehicle,
    /// with each benefit's redemptions.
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
            routes.MapService(_context, "/AMC/Save", RouteAccess.Session, Save);
            routes.MapService(_context, "/AMC/Approve", RouteAccess.Session, Approve);
            routes.MapService(_context, "/AMC/GetAllCustomerAMCPlans", RouteAccess.Session, GetAllCustomerPlans);
            routes.MapService(_context, "/AMC/GetActiveCustomerAMCPlans", RouteAccess.Session, GetActiveCustomerPlans);
            routes.MapService(_context, "/AMC/GetCustomerVisitsByRedemptions", RouteAccess.Session, GetVisitsByRedemptions);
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

        /// <summary>
        /// AMCPlanSaveRequest{IsNewAMCPlan, AMCPlan}: stores the plan (a new one gets its id)
        /// awaiting approval, once it has a name, a price, a duration, a benefit and a branch.
        /// Answers the business's plans.
        /// </summary>
        private ServiceReply Save(ServiceCall call)
        {
            var plan = call.DataAs<AMCPlanSaveRequest>()?.AMCPlan;
            if (plan == null)
            {
                return ServiceReply.Refuse("The plan is missing.");
            }

            var businessId = string.IsNullOrEmpty(plan.BusinessId) ? call.BusinessId : plan.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var problem = CheckPlan(plan);
            if (problem != null)
            {
                return ServiceReply.Refuse(problem);
            }

            if (string.IsNullOrEmpty(plan.Id))
            {
                plan.Id = Guid.NewGuid().ToString("N");
                plan.CreatedDT = DateTime.UtcNow;
            }
            else if (_context.Store.Find(nameof(AMCPlan), businessId, plan.Id) == null)
            {
                return ServiceReply.Refuse("The plan was not found.");
            }

            plan.BusinessId = businessId;
            plan.Status = AMCPlanStatus.NotApproved;
            plan.LastModifiedDT = DateTime.UtcNow;
            plan.LastModifiedUser = call.SessionUserId;
            _context.Store.Upsert(nameof(AMCPlan), (JObject)Json.FromTyped(plan));
            return GetList(call);
        }

        /// <summary>
        /// What keeps a plan from being saved, as the setup page checks it, or null.
        /// </summary>
        public static string CheckPlan(AMCPlan plan)
        {
            if (string.IsNullOrWhiteSpace(plan.Name) || plan.Price <= 0 || plan.PlanDuration < 1)
            {
                return "A plan needs a name, a price and a duration.";
            }

            if (plan.Benefits == null || plan.Benefits.Count == 0 || plan.ApplicableBranches == null || plan.ApplicableBranches.Count == 0)
            {
                return "A plan needs a benefit and a branch.";
            }

            return null;
        }

        /// <summary>
        /// AMCPlanApproveRequest{PlanId, BusinessId}: a platform admin or an FTAdmin user approves
        /// the plan. Answers the business's plans.
        /// </summary>
        private ServiceReply Approve(ServiceCall call)
        {
            var request = call.DataAs<AMCPlanApproveRequest>() ?? new AMCPlanApproveRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var user = _context.SessionUser(call);
            if (!_context.Store.IsAdmin(call.SessionUserId) && user?[nameof(UserProfile.Role)]?.ToString() != nameof(UserRoles.FTAdmin))
            {
                return ServiceReply.Refuse("Only an approver can approve a plan.");
            }

            var stored = _context.Store.Find(nameof(AMCPlan), businessId, request.PlanId);
            if (stored == null)
            {
                return ServiceReply.Refuse("The plan was not found.");
            }

            stored[nameof(AMCPlan.Status)] = nameof(AMCPlanStatus.Approved);
            stored[nameof(AMCPlan.LastModifiedDT)] = DateTime.UtcNow;
            stored[nameof(AMCPlan.LastModifiedUser)] = call.SessionUserId;
            _context.Store.Upsert(nameof(AMCPlan), stored);
            return GetList(call);
        }

        /// <summary>
        /// GetCustomerAMCPlansRequest{PassId}: every plan the customer bought, newest first.
        /// </summary>
        private ServiceReply GetAllCustomerPlans(ServiceCall call)
        {
            var request = call.DataAs<GetCustomerAMCPlansRequest>() ?? new GetCustomerAMCPlansRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var plans = _context.Store.Typed<CustomerAMCPlan>(businessId)
                .Where(p => p.CustomerPassId == request.PassId)
                .OrderByDescending(p => p.StartDT)
                .Select(p => WithStatus(p, DateTime.UtcNow.Date));
            return ServiceReply.Ok(new JArray(plans.Select(Json.FromTyped)));
        }

        /// <summary>
        /// GetCustomerAMCPlansRequest{PassId, VehicleNumber}: the customer's plans for the vehicle
        /// that have not ended yet.
        /// </summary>
        private ServiceReply GetActiveCustomerPlans(ServiceCall call)
        {
            var request = call.DataAs<GetCustomerAMCPlansRequest>() ?? new GetCustomerAMCPlansRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var today = DateTime.UtcNow.Date;
            var plans = _context.Store.Typed<CustomerAMCPlan>(businessId)
                .Where(p => p.CustomerPassId == request.PassId && p.VehicleNumber == request.VehicleNumber && p.EndDT >= today)
                .OrderBy(p => p.StartDT)
                .Select(p => WithStatus(p, today));
            return ServiceReply.Ok(new JArray(plans.Select(Json.FromTyped)));
        }

        /// <summary>
        /// Data is the ids of the visits that redeemed a benefit: those visits of the business.
        /// </summary>
        private ServiceReply GetVisitsByRedemptions(ServiceCall call)
        {
            var visitIds = call.Data is JArray ids ? ids.Select(id => id.ToString()).ToList() : new List<string>();
            var visits = visitIds.Select(id => _context.Store.Find(nameof(CustomerVisit), call.BusinessId, id)).Where(v => v != null);
            return ServiceReply.Ok(new JArray(visits));
        }

        /// <summary>
        /// A plan is queued before its start, expired after its end, and else active.
        /// </summary>
        public static CustomerAMCPlan WithStatus(CustomerAMCPlan plan, DateTime today)
        {
            plan.Status = today < plan.StartDT.Date ? CustomerAMCPlanStatus.InQueue
                : today > plan.EndDT.Date ? CustomerAMCPlanStatus.Expired
                : CustomerAMCPlanStatus.Active;
            return plan;
        }

        /// <summary>
        /// The plans a paid visit sells (its items whose product is one of the business's plans):
        /// each becomes the customer's plan for the visit's vehicle, from the start the payment
        /// page chose (today when it activates the plan now) for the plan's duration, with every
        /// benefit's redemptions still to use; the customer's pass points at the newest.
        /// </summary>
        public static void SellPlans(ServerContext context, CustomerVisit visit, BookPaymentRequest request, CustomerPass pass)
        {
            if (!visit.Paid || pass == null)
            {
                return;
            }

            foreach (var item in visit.ServiceItems)
            {
                var stored = context.Store.Find(nameof(AMCPlan), visit.BusinessId, item.ProductId);
                if (stored == null)
                {
                    continue;
                }

                var plan = Json.ToTyped<AMCPlan>(stored);
                var start = request.ActivatePlanNow || request.PlanStartDT == default ? visit.CheckOut.Date : request.PlanStartDT.Date;
                var customerPlan = new CustomerAMCPlan
                {
                    Id = Guid.NewGuid().ToString("N"),
                    BusinessId = visit.BusinessId,
                    CustomerId = pass.CustomerId,
                    CustomerPassId = pass.Id,
                    PlanId = plan.Id,
                    PlanName = plan.Name,
                    BranchId = visit.BranchId,
                    VehicleNumber = request.VehicleDetails?.Number,
                    StartDT = start,
                    EndDT = PlanEnd(start, plan),
                    CreatedDT = visit.CheckOut,
                    Benefits = plan.Benefits.Select(benefit =>
                    {
                        var customerBenefit = Json.ToTyped<CustomerBenefit>(Json.FromTyped(benefit));
                        customerBenefit.RemainingRedemptions = benefit.MaximumNoOfRedemptions;
                        customerBenefit.IsActive = true;
                        return customerBenefit;
                    }).ToList()
                };
                context.Store.Upsert(nameof(CustomerAMCPlan), (JObject)Json.FromTyped(WithStatus(customerPlan, visit.CheckOut.Date)));
                pass.RecentCustomerAMCPlanId = customerPlan.Id;
                context.Store.Upsert(nameof(CustomerPass), (JObject)Json.FromTyped(pass));
                context.Log($"AMC plan {plan.Name} sold to {pass.Id} for {customerPlan.VehicleNumber}: {customerPlan.StartDT:yyyy-MM-dd} to {customerPlan.EndDT:yyyy-MM-dd}");
            }
        }

        /// <summary>
        /// The benefits a paid visit redeems (the Book request's Redemptions on the plan SelectedPlanId
        /// names): each benefit has one redemption less to use and keeps the visit with its prices.
        /// Refused, with nothing stored, when the plan is not the customer's active plan or a benefit
        /// has none left; null when stored.
        /// </summary>
        public static string RedeemBenefits(ServerContext context, CustomerVisit visit, BookPaymentRequest request, CustomerPass pass)
        {
            if (request.Redemptions == null || request.Redemptions.Count == 0)
            {
                return null;
            }

            var stored = context.Store.Find(nameof(CustomerAMCPlan), visit.BusinessId, request.SelectedPlanId);
            var plan = stored == null ? null : WithStatus(Json.ToTyped<CustomerAMCPlan>(stored), DateTime.UtcNow.Date);
            if (plan == null || plan.CustomerPassId != pass?.Id || plan.Status != CustomerAMCPlanStatus.Active)
            {
                return "The customer has no active plan with these benefits.";
            }

            foreach (var redeemed in request.Redemptions)
            {
                var benefit = plan.Benefits.FirstOrDefault(b => b.BenefitId == redeemed.BenefitId);
                if (benefit == null || benefit.RemainingRedemptions < 1)
                {
                    return "The plan's benefit has no redemptions left.";
                }

                benefit.RemainingRedemptions -= 1;
                redeemed.Redemption.VisitId = visit.Id;
                benefit.Redemptions.Add(redeemed.Redemption);
            }

            context.Store.Upsert(nameof(CustomerAMCPlan), (JObject)Json.FromTyped(plan));
            context.Log($"AMC plan {plan.PlanName} of {pass.Id}: {request.Redemptions.Count} benefit(s) redeemed on visit {visit.Id}");
            return null;
        }

        /// <summary>
        /// The last day of a plan starting on the given day: its duration in years, months or
        /// days, less a day.
        /// </summary>
        public static DateTime PlanEnd(DateTime start, AMCPlan plan)
        {
            var end = plan.DurationType switch
            {
                AMCDurationType.Years => start.AddYears(plan.PlanDuration),
                AMCDurationType.Months => start.AddMonths(plan.PlanDuration),
                _ => start.AddDays(plan.PlanDuration)
            };
            return end.AddDays(-1);
        }
    }
}
