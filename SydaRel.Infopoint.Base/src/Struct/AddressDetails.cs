/*
 * Holds one address as separate text fields, with its coordinates as doubles. The properties are
 * plain and unchecked, so unset text stays null and unset coordinates stay zero.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    /// <summary>
    /// A geocoded address in its parts.
    /// </summary>
    public class AddressDetails
    {
        public string HomeLocation { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string County { get; set; }
        public double Latitude { get; set; }
        public string Locality { get; set; }
        public double Longitude { get; set; }
        public string State { get; set; }
        public string ZipCode { get; set; }
    }
}
