/*
 * Units for an AMC duration, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AMCDurationType
    {
        Years,
        Months,
        Days
    }
}
