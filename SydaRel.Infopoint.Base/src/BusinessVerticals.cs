/*
 * Business verticals, serialized to JSON by name, with None meaning no vertical.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BusinessVerticals
    {
        Retail,
        None
    }
}
