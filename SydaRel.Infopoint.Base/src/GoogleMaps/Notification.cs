/*
 * Maps a geocoding JSON reply onto typed objects through Json.NET: a top-level status with a list
 * of results, address components with long and short names and type tags, and a geometry holding a
 * point, its location type and a bounding viewport.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.GoogleMaps
{
    public class GeocodeResult
    {
        [JsonProperty("results")]
        public List<Result> Results { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public class AddressComponent
    {
        [JsonProperty("long_name")]
        public string LongName { get; set; }

        [JsonProperty("short_name")]
        public string ShortName { get; set; }

        /// <summary>
        /// A single component can carry several type tags, so Types is a list rather than one
        /// string.
        /// </summary>
        [JsonProperty("types")]
        public List<string> Types { get; set; }
    }

    public class Location
    {
        /// <summary>
        /// Latitude and longitude are decimal degrees, read as double.
        /// </summary>
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }
    }

    public class Southwest
    {
        [JsonProperty("lat")]
        public double Lat { get; set; }

        [JsonProperty("lng")]
        public double Lng { get; set; }
    }

    /// <summary>
    /// The viewport is a box given by its northeast and southwest corners, each its own type with
    /// the same lat/lng shape as Location.
    /// </summary>
    public class Viewport
    {
        [JsonProperty("northeast")]
        public Northeast Northeast { get; set; }

        [JsonProperty("southwest")]
        public Southwest Southwest { get; set; }
    }

    public class Geometry
    {
        [JsonProperty("location")]
        public Location Location { get; set; }

        [JsonProperty("location_type")]
        public string LocationType { get; set; }

        [JsonProperty("viewport")]
        public Viewport Viewport { get; set; }
    }

    public class PlusCode
    {
        [JsonProperty("compound_code")]
        public string CompoundCode { get; set; }

        [JsonProperty("global_code")]
        public string GlobalCode { get; set; }
    }
}
