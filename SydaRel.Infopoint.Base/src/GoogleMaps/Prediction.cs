using Newtonsoft.Json;

namespace SydaRel.Infopoint.Base.GoogleMaps
{
    /// <summary>
    /// One suggested place of a place autocomplete response.
    /// </summary>
    public class Prediction
    {
        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("structured_formatting")]
        public StructuredFormatting StructuredFormatting { get; set; }
    }
}
