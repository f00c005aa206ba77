/*
 * Time unit for the length of a subscription's validity, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SubcriptionValidityUnit
    {
        Days,
        Months,
        Years,
    }
}
