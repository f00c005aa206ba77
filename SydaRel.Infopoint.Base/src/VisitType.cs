/*
 * Kinds of visit serialized by name; Checkout is listed first, so an unset value reads as
 * Checkout.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum VisitType
    {
        Checkout,
        Jobcard,
        VehicleVisit,
        Service,
        ExistingVisit,
        Automobile,
        CustomerVehicle
    }
}
