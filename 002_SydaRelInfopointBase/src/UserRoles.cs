using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    /// <summary>
    /// JSON carries role names, so renaming a role breaks stored or exchanged values.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserRoles
    {
        GlobalAdmin,
        BranchAdmin,
        Operator,
        Technician
    }
}
