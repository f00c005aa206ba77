/*
 * Describes one discount applied to a visit, as held in the visit's Offers and Comps lists. It
 * records the campaign and benefit it came from, how it is classified, its quantity and value, and
 * flags for complimentary, order-level and points-redemption use.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class Discount
    {
        public string CampaignId { get; set; }
        public string BenefitId { get; set; }
        /// <summary>
        /// All four enum properties here are stored by name in JSON and MongoDB, so renaming a
        /// member stops older records from reading back.
        /// </summary>
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public CampaignTypes CampaignType { get; set; }
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public OffersClassificationType OffersClassificationType { get; set; }
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public AMCBenefitType BenefitType { get; set; }
        public string Code { get; set; }
        public string Description { get; set; }
        public string DescriptionDetail { get; set; }
        public decimal Quantity { get; set; }
        public bool Complimentary { get; set; }
        public bool OrderLevel { get; set; }
        public bool PointsRedemption { get; set; }
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public OfferTypes DiscountType { get; set; }
        /// <summary>
        /// DiscountValue and DiscountTotal are kept separately, and nothing here derives one from
        /// the other or from Quantity.
        /// </summary>
        public decimal DiscountValue { get; set; }
        public decimal DiscountTotal { get; set; }
    }
}
