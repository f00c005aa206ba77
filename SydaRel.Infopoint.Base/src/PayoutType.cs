/*
 * Whether a payout is for a product or a service.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PayoutType
    {
        Product,
        Service
    }
}
