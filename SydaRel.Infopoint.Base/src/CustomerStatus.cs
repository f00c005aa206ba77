/*
 * Customer account states, serialized to JSON by name; the member names match BranchStatus.
 */
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CustomerStatus
    {
        Active,
        InActive,
        Locked
    }
}
