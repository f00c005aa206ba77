/*
 * Message channels (email, push and SMS), serialized to JSON by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ChannelTypes
    {
        Email,
        Push,
        SMS
    }
}
