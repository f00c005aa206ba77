/*
 * Kinds of line item on a service, serialized as names, with None as the default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ServiceItemType
    {
        None,
        Spare,
        Service,
        Consumable,
        Labour,
        Plan,
        Item
    }
}
