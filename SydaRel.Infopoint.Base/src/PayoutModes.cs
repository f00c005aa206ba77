/*
 * Bank transfer modes for payouts, serialized as their upper-case member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PayoutModes
    {
        NEFT,
        RTGS,
        IMPS,
        UPI
    }
}
