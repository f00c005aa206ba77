/*
 * User account state, active or locked, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserStatus
    {
        Active,
        Locked
    }
}
