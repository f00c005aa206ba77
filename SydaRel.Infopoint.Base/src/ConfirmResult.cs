/*
 * Answers to a confirmation prompt, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ConfirmResult
    {
        Yes,
        No,
        Cancel
    }
}
