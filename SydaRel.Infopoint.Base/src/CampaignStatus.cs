/*
 * Campaign lifecycle states serialized to JSON by name; because names rather than numbers are
 * written, adding members anywhere keeps existing JSON readable.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CampaignStatus
    {
        Draft,
        Created,
        PendingApproval,
        Approved,
        Active,
        Paused,
        Ended,
        Deleted,
        Scheduled,
        Unknown,
        Hidden,
        Inactive,
        Expired
    }
}
