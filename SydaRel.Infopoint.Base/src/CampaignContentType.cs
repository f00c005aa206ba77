/*
 * Content kinds a campaign can carry, serialized to JSON by member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SydaRel.Infopoint.Base
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum CampaignContentType
    {
        Coupon,
        BannerImage,
        HtmlContent
    }
}
