/*
 * States of a customer's AMC plan, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CustomerAMCPlanStatus
    {
        Active,
        InQueue,
        Ended,
        Expired
    }
}
