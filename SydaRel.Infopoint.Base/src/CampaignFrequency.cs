/*
 * Frequency options for a campaign, including None, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CampaignFrequency
    {
        None,
        Hourly,
        Daily,
        Monthly
    }
}
