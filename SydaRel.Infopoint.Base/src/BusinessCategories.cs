/*
 * Business categories serialized to JSON by name; because names are written, renaming a member
 * changes the JSON sent or stored.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BusinessCategories
    {
        Food,
        Grocery,
        Salon,
        Automobile,
        Other,
        Services,
        Retail,
        Venue,
        Store,
        BeautySpa,
        Garage,
        Restaurant,
        Parking,
        Barber,
        All
    }
}
