/*
 * Login methods, serialized to JSON by member name rather than by number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LoginTypes
    {
        AutoLogin,
        Email,
        Mobile,
        Pos
    }
}
