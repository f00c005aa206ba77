/*
 * Media kinds, from audio to video, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MediaTypes
    {
        Audio,
        Document,
        Image,
        Video
    }
}
