/*
 * Ways an offer is classified, written to JSON as names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OffersClassificationType
    {
        Campaign,
        AMC,
        OfferSource
    }
}
