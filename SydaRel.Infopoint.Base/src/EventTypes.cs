/*
 * Event kinds such as birthday or visit, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum EventTypes
    {
        Birthday,
        Holiday,
        Signup,
        Visit
    }
}
