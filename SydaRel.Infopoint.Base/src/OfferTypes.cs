/*
 * Offer kinds, which Json.NET writes as member names rather than numbers through
 * StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OfferTypes
    {
        Cash,
        Free,
        Multiplier,
        PercentDiscount,
        Points,
        Item,
        Individual,
        NONE
    }
}
