/*
 * Vehicle categories serialized by name, with None listed first as the default zero value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VehicleTypes
    {
        None,
        TwoWheeler,
        FourWheeler,
        Both,
        Commercial,
        Cycles
    }
}
