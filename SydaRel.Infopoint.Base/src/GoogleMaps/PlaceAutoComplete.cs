using Newtonsoft.Json;
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.GoogleMaps
{
    /// <summary>
    /// A place autocomplete response: the places whose names start with the typed text.
    /// </summary>
    public class PlaceAutoComplete
    {
        [JsonProperty("predictions")]
        public List<Prediction> Predictions { get; set; }
    }
}
