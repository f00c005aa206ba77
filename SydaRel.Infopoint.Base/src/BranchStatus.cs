/*
 * Lifecycle states of a branch, serialized to JSON as member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BranchStatus
    {
        Active,
        InActive,
        Locked
    }
}
