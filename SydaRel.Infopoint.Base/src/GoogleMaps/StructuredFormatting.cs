using Newtonsoft.Json;

namespace SydaRel.Infopoint.Base.GoogleMaps
{
    /// <summary>
    /// A suggested place's text split into its name and the rest of its address.
    /// </summary>
    public class StructuredFormatting
    {
        [JsonProperty("secondary_text")]
        public string SecondaryText { get; set; }
    }
}
