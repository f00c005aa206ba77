/*
 * Two enums serialized as names: the kind of action on a product and that action's status.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProductActionTypes
    {
        Reorder,
        Count
    }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProductActionStatus
    {
        Created,
        Closed,
        Deferred
    }
}
