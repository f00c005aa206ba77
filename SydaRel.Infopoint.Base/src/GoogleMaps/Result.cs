/*
 * Maps one geocoding match from JSON onto its address parts, formatted address and geometry, using
 * the Newtonsoft.Json attribute names. Northeast holds a latitude and a longitude read from the
 * lat and lng keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.GoogleMaps
{
    /// <summary>
    /// One match of a geocoding response.
    /// </summary>
    public class Result
    {
        [JsonProperty("address_components")]
        public List<AddressComponent> AddressComponents { get; set; }

        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }

        [JsonProperty("geometry")]
        public Geometry Geometry { get; set; }
    }

    public class Northeast
    {
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }
    }
}
