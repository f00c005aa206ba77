// Stand-in for the app's backend server: the Campaign routes of the campaign pages
// (/Campaign/Save, /Campaign/EndCampaign); an approved campaign is sent to its segment (printed
// [sms], [email] and [push] lines).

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
    /// Saving, approving, deleting and ending a business's campaigns. Every change but an approval
    /// leaves the campaign a draft awaiting approval; an approval makes it live (or approved, while
    /// its start is still ahead) and sends it at once to the customers of its segments.
    /// </summary>
    public sealed class CampaignRoutes
    {
        private readonly ServerContext _context;

        public CampaignRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Campaign/Save", RouteAccess.Session, Save);
            routes.MapService(_context, "/Campaign/EndCampaign", RouteAccess.Session, End);
        }

        /// <summary>
        /// CampaignRequest{Campaign, Delete, Status}: deletes, approves or stores the campaign and
        /// answers CampaignResponse{Campaigns} with the business's campaigns.
        /// </summary>
        private ServiceReply Save(ServiceCall call)
        {
            var request = call.DataAs<CampaignRequest>() ?? new CampaignRequest();
            var campaign = request.Campaign;
            if (campaign == null || string.IsNullOrEmpty(campaign.Id))
            {
                return ServiceReply.Refuse("The campaign is missing.");
            }

            var businessId = string.IsNullOrEmpty(campaign.BusinessId) ? call.BusinessId : campaign.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            campaign.BusinessId = businessId;
            if (request.Delete)
            {
                _context.Store.Remove(nameof(Campaign), businessId, campaign.Id);
                return Campaigns(businessId);
            }

            if (string.IsNullOrWhiteSpace(campaign.Name) || campaign.End <= campaign.Start)
            {
                return ServiceReply.Refuse("A campaign needs a name and an end after its start.");
            }

            var approving = campaign.Status == CampaignStatus.Approved;
            campaign.LastModifiedDT = DateTime.UtcNow;
            campaign.LastModifiedUser = call.SessionUserId;
            if (approving)
            {
                // An approved campaign goes live when the list below finds its start has come.
                campaign.Invited = Send(campaign);
            }
            else
            {
                campaign.Status = CampaignStatus.Draft;
            }

            _context.Store.Upsert(nameof(Campaign), JObject.FromObject(campaign));
            return Campaigns(businessId);
        }

        /// <summary>
        /// CampaignRequest{BusinessId, BranchId, CampaignId}: a live or paused campaign ends now.
        /// </summary>
        private ServiceReply End(ServiceCall call)
        {
            var request = call.DataAs<CampaignRequest>() ?? new CampaignRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var stored = _context.Store.Find(nameof(Campaign), businessId, request.CampaignId);
            if (stored == null)
            {
                return ServiceReply.Refuse("The campaign was not found.");
            }

            var campaign = Json.ToTyped<Campaign>(stored);
            if (campaign.Status != CampaignStatus.Active && campaign.Status != CampaignStatus.Paused)
            {
                return ServiceReply.Refuse("Only a live or paused campaign can be ended.");
            }

            stored[nameof(Campaign.Status)] = JToken.FromObject(CampaignStatus.Ended);
            stored[nameof(Campaign.End)] = DateTime.UtcNow;
            _context.Store.Upsert(nameof(Campaign), stored);
            return Campaigns(businessId);
        }

        /// <summary>
        /// Sends the campaign's lines on each of its channels to the business's customers in its
        /// segments: of its tiers (any tier when it names none) and of its localities (any when it
        /// names none). Answers how many customers it reached.
        /// </summary>
        private long Send(Campaign campaign)
        {
            var segments = campaign.Segments ?? new List<CampaignSegment>();
            var tiers = segments.Where(s => s.Type == CampaignSegmentTypes.Tier).Select(s => s.Value).ToList();
            var localities = segments.Where(s => s.Type == CampaignSegmentTypes.Location).Select(s => s.Value).ToList();
            var channels = (campaign.Channels ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            var text = string.Join(" ", new[] { campaign.Name, campaign.CreativeLine1, campaign.CreativeLine2, campaign.CreativeLine3, campaign.CreativeLine4 }
                .Where(line => !string.IsNullOrWhiteSpace(line)));

            var reached = 0L;
            foreach (var pass in _context.Store.Typed<CustomerPass>(campaign.BusinessId)
                .Where(p => !p.Deleted && (tiers.Count == 0 || tiers.Contains(p.TierLevel)) && (localities.Count == 0 || localities.Contains(p.Locality))))
            {
                reached++;
                foreach (var channel in channels)
                {
                    if (channel == nameof(ChannelTypes.SMS) && !string.IsNullOrEmpty(pass.MobileNumber))
                    {
                        _context.Outside.SendSms($"{pass.CountryCode}{pass.MobileNumber}", text);
                    }
                    else if (channel == nameof(ChannelTypes.Email) && !string.IsNullOrEmpty(pass.EmailId))
                    {
                        _context.Outside.SendEmail(pass.EmailId, text);
                    }
                    else if (channel == nameof(ChannelTypes.Push))
                    {
                        _context.Outside.SendPush(pass.CustomerId, text);
                    }
                }
            }

            return reached;
        }

        private ServiceReply Campaigns(string businessId)
        {
            return ServiceReply.Ok(new JObject { [nameof(CampaignResponse.Campaigns)] = new JArray(_context.Figures.StartCampaigns(businessId).Select(d => d.Raw)) });
        }
    }
}
