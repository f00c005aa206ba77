/*
 * Fee calculation kinds, serialized to JSON by member name, not by number.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FeeTypes
    {
        Fixed,
        Free,
        Percent,
        Mixed
    }
}
