/*
 * Where a visit came from, in store or external, serialized by name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VisitSource
    {
        InStore,
        External
    }
}
