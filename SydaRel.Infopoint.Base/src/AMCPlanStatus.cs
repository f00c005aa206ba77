/*
 * Approval states of an AMC plan, serialized to JSON as member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AMCPlanStatus
    {
        Pending,
        Approved,
        NotApproved
    }
}
