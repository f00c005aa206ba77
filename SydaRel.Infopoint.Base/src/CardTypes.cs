/*
 * Payment card networks, serialized to JSON by member name, not by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CardTypes
    {
        AmericanExpress,
        Discover,
        Mastercard,
        Visa
    }
}
