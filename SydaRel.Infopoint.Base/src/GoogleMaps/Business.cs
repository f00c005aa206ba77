/*
 * Maps a distance-matrix JSON reply onto typed objects through Json.NET, with each JsonProperty
 * giving the snake_case key that a property binds to.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.GoogleMaps
{
    public class DistanceMatrixResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("origin_addresses")]
        public List<string> OriginAddresses { get; set; }

        [JsonProperty("destination_addresses")]
        public List<string> DestinationAddresses { get; set; }

        /// <summary>
        /// Rows line up with OriginAddresses and each row's Elements line up with
        /// DestinationAddresses, so Rows[i].Elements[j] describes the trip from origin i to
        /// destination j.
        /// </summary>
        [JsonProperty("rows")]
        public List<Row> Rows { get; set; }
    }

    public class Duration
    {
        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class Distance
    {
        [JsonProperty("value")]
        public double Value { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class Element
    {
        /// <summary>
        /// Each origin-destination pair carries its own status, so one pair can fail while the
        /// top-level Status still reports success.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("duration")]
        public Duration Duration { get; set; }

        [JsonProperty("distance")]
        public Distance Distance { get; set; }
    }

    public class Row
    {
        [JsonProperty("elements")]
        public List<Element> Elements { get; set; }
    }
}
