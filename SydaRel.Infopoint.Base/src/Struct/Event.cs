/*
 * Records one dated event on a customer's loyalty pass, held in CustomerPass.Events and written to
 * SQLite as text in EventsLocal.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class Event
    {
        public DateTime Date { get; set; }
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public EventTypes Type { get; set; }    // Event.EventType
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public OfferTypes OfferType { get; set; }
        public decimal OfferValue { get; set; }
        /// <summary>
        /// Starts as an empty list, so a new event never has a null product list; Type and
        /// OfferType above are stored by enum name.
        /// </summary>
        public List<CampaignProduct> ProductsY { get; set; } = new List<CampaignProduct>();
    }
}
