/*
 * Authentication modes a login can use, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AuthModes
    {
        AzureAD,
        OTP,
        AccessToken
    }
}
