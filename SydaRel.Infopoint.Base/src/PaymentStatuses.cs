/*
 * Payment states, serialized as names so JSON holds text like Captured, not numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PaymentStatuses
    {
        Pending,
        Captured,
        Refunded,
        Settled,
        Failed
    }
}
