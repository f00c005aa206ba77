/*
 * Describes one attachment in a message's MediaList: its URL, info text, width and height, and a
 * media type stored by enum name in JSON and MongoDB.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class MessageMedia
    {
        public int MediaId { get; set; }
        public string MediaUrl { get; set; }
        public string MediaInfo { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public MediaTypes MediaType { get; set; }
    }
}
