/*
 * Product classification levels, including All, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ClassificationType
    {
        Class,
        Department,
        Item,
        All
    }
}
