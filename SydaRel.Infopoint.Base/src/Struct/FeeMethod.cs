/*
 * Describes a fee rule for one payment method and country, with a Value, a Constant, and flags for
 * whether the customer pays it and whether it is disabled. A visit holds one in
 * CustomerVisit.FeeMethod.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class FeeMethod
    {
        /// <summary>
        /// Both enums are stored by name in JSON and MongoDB.
        /// </summary>
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public PaymentMethodTypes PaymentMethod { get; set; }
        [EntityEnumPropertyConverter]
        [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentationAttribute(MongoDB.Bson.BsonType.String)]
        public FeeTypes Type { get; set; }
        public string Country { get; set; } //lto
        public decimal Value { get; set; }  //fok
        public decimal Constant { get; set; }//fpg
        public bool PaidByCustomer { get; set; } //div
        public bool Disabled { get; set; }
    }
}
