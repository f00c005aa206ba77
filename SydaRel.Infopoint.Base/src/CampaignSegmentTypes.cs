/*
 * Campaign segment kinds, by tier or location, serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CampaignSegmentTypes
    {
        Tier,
        Location,
    }
}
