/*
 * Marks a location as a service's start or end, serialized by name.
 */
namespace SydaRel.Infopoint.Base
{
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum ServiceLocationTypes
    {
        ServiceStartLocation,
        ServiceEndLocation
    }
}
