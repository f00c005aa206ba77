/*
 * Product grouping levels used by campaigns, serialized to JSON as member names, not numbers.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CampaignProductCategories
    {
        Class,
        Department,
        Fineline,
        Item,
        Product
    }
}
