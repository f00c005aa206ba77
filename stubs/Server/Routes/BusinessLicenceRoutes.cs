// Stand-in for the app's backend server: the platform admin's licence update of a business
// (/Business/UpdateBusinessConfigByAdmin, from BusinessConfigPageViewModel) and the catalogue of
// modules a business can be given.

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// The licence of a business (trial and subscription dates, modules, fees, the live, locked
    /// and loyalty marks, the branch limit) changes only here, and only by a platform admin.
    /// </summary>
    public sealed class BusinessLicenceRoutes
    {
        private readonly ServerContext _context;

        public BusinessLicenceRoutes(ServerContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The business's fields this route sets: its licence.
        /// </summary>
        public static IReadOnlyList<string> LicenceFields { get; } = new[]
        {
            nameof(BusinessEntity.TrialEndDate), nameof(BusinessEntity.SubscriptionDate), nameof(BusinessEntity.SubscriptionEndDate),
            nameof(BusinessEntity.EnabledModules), nameof(BusinessEntity.FeeMethods), nameof(BusinessEntity.Live),
            nameof(BusinessEntity.Locked), nameof(BusinessEntity.Loyalty), nameof(BusinessEntity.MaximumAllowedBranches)
        };

        /// <summary>
        /// The modules a business can be given: the keys the app checks
        /// (SubscriptionHelper.IsModuleAvailable and the visits list).
        /// </summary>
        public static List<AppModule> Modules()
        {
            return new List<AppModule>
            {
                new AppModule { Key = "Jobcard", DisplayName = "Jobcards", Description = "Jobcards for vehicles in service", IsAvailableOnTrial = true },
                new AppModule { Key = "JobcardStatusIndication", DisplayName = "Jobcard status", Description = "Jobcard status shown on the visits list", IsAvailableOnTrial = true },
                new AppModule { Key = "JobcardReport", DisplayName = "Jobcard report", Description = "The jobcard report", IsAvailableOnTrial = false },
                new AppModule { Key = "Desktop", DisplayName = "Desktop", Description = "Use of the desktop app", IsAvailableOnTrial = false }
            };
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Business/UpdateBusinessConfigByAdmin", RouteAccess.Session, UpdateBusinessConfigByAdmin);
        }

        /// <summary>
        /// Changes the part of the licence the update type names and answers the business as
        /// stored. The request always carries every field; the others are left as they are.
        /// </summary>
        private ServiceReply UpdateBusinessConfigByAdmin(ServiceCall call)
        {
            if (!_context.Store.IsAdmin(call.SessionUserId))
            {
                return ServiceReply.Refuse("Only a platform admin can change a business's licence.");
            }

            var request = call.DataAs<UpdateBusinessConfigRequest>();
            // In one step: no other change comes between reading the business and writing it back.
            return _context.Store.Atomically(() => ChangeLicence(call, request));
        }

        /// <summary>
        /// The update itself, with the store locked.
        /// </summary>
        private ServiceReply ChangeLicence(ServiceCall call, UpdateBusinessConfigRequest request)
        {
            var document = _context.Business(request?.BusinessId);
            if (document == null)
            {
                return ServiceReply.Refuse("The business was not found.");
            }

            var business = Json.ToTyped<BusinessEntity>(document);
            switch (request.AppAdminUpdateType)
            {
                case AppAdminUpdateTypes.ExtendTrial:
                    if (request.TrialEndDate == default || Json.ToUtc(request.TrialEndDate) < business.CreatedDT)
                    {
                        return ServiceReply.Refuse("The trial cannot end before the business signed up.");
                    }

                    document["TrialEndDate"] = Json.FromTyped(Json.ToUtc(request.TrialEndDate));
                    break;

                case AppAdminUpdateTypes.UpdateSubscription:
                    if (Json.ToUtc(request.SubscriptionEndDate) <= Json.ToUtc(request.SubscriptionStartDate))
                    {
                        return ServiceReply.Refuse("The subscription must end after it starts.");
                    }

                    document["SubscriptionDate"] = Json.FromTyped(Json.ToUtc(request.SubscriptionStartDate));
                    document["SubscriptionEndDate"] = Json.FromTyped(Json.ToUtc(request.SubscriptionEndDate));
                    break;

                case AppAdminUpdateTypes.UpdateModules:
                    var catalogue = Modules();
                    var keys = (request.AppModules ?? new List<AppModule>()).Select(m => m.Key).Distinct().ToList();
                    var unknown = keys.Where(k => catalogue.All(m => m.Key != k)).ToList();
                    if (unknown.Any())
                    {
                        return ServiceReply.Refuse($"No such module: {string.Join(", ", unknown)}.");
                    }

                    document["EnabledModules"] = Json.FromTyped(catalogue.Where(m => keys.Contains(m.Key)).ToList());
                    break;

                case AppAdminUpdateTypes.UpdatePaymentMethod:
                    var fees = request.Fees ?? new List<FeeMethod>();
                    if (fees.Any(f => f.Value < 0 || f.Constant < 0 || (f.Type == FeeTypes.Percent || f.Type == FeeTypes.Mixed) && f.Value > 100))
                    {
                        return ServiceReply.Refuse("A fee cannot be negative, nor a percentage above 100.");
                    }

                    document["FeeMethods"] = Json.FromTyped(fees);
                    document["Live"] = request.Live;
                    document["Locked"] = request.Locked;
                    document["Loyalty"] = request.Loyalty;
                    break;

                case AppAdminUpdateTypes.UpdateBranchSetupLimit:
                    var branchCount = business.BranchLocations?.Count ?? 0;
                    if (request.MaximumBranchesAllowed < Math.Max(1, branchCount))
                    {
                        return ServiceReply.Refuse($"The business has {branchCount} branch(es); the limit cannot be lower.");
                    }

                    document["MaximumAllowedBranches"] = request.MaximumBranchesAllowed;
                    break;

                default:
                    return ServiceReply.Refuse($"Unknown update {request.AppAdminUpdateType}.");
            }

            document["LastModifiedDT"] = Json.FromTyped(DateTime.UtcNow);
            document["LastModifiedUser"] = call.SessionUserId;
            _context.Store.Upsert(nameof(BusinessEntity), document);
            _context.Log($"licence of {business.Id} ({business.CompanyName}): {request.AppAdminUpdateType} by {call.SessionUserId}");

            return ServiceReply.Ok(document);
        }
    }
}
