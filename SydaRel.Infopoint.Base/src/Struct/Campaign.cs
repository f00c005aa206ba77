/*
 * Holds campaign data with its nested segment and product entries, annotated so that one object
 * can be written through MongoDB BSON, Azure Table storage, SQLite via SQLiteNetExtensions and
 * Newtonsoft JSON. Each list is paired with a string "Local" property. TextBlob makes SQLite keep
 * the list as text in that string, while BsonIgnore and the Table IgnoreProperty alias keep the
 * string out of MongoDB and Azure Table. Enum fields are written by member name rather than by
 * number in BSON and JSON. CampaignHelperBase and its two subclasses carry campaign values as
 * strings and flags, with no storage attributes at all.
 */
using CsvHelper.Configuration.Attributes;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using TEntityProperty = Microsoft.WindowsAzure.Storage.Table.EntityProperty;
using TStorageAttribute = Microsoft.WindowsAzure.Storage.Table.IgnorePropertyAttribute;

namespace SydaRel.Infopoint.Base.Struct
{
    /// <summary>
    /// BsonIgnoreExtraElements lets a MongoDB document that has fields not declared here still
    /// deserialize; the unknown fields are dropped instead of raising an error.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Campaign : StorageBase
    {
        public string BranchId { get; set; }
        public string Name { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string Creative { get; set; }
        public bool CreativeIsHtml { get; set; }
        public bool CreativeIsImage { get; set; }
        public string CreativeBGColor { get; set; }
        public string Channels { get; set; }
        /// <summary>
        /// Holds the SQLite text form of ProductsX, written through the TextBlob on ProductsX.
        /// MongoDB and Azure Table both ignore it, so those stores keep only their own form of the
        /// products.
        /// </summary>
        [BsonIgnore]
        [TStorageAttribute]
        public string ProductXLocal { get; set; }
        public bool ProductXAny { get; set; }
        [BsonIgnore]
        [TStorageAttribute]
        public string ProductYLocal { get; set; }
        public bool ProductYAny { get; set; }
        /// <summary>
        /// Stored as the enum member name in MongoDB and JSON, so renaming a CampaignFrequency
        /// member stops existing records from reading back. The same holds for Type, OfferType,
        /// Status and ContentType.
        /// </summary>
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CampaignFrequency Frequency { get; set; }
        public int FrequencyInterval { get; set; }
        public int MaxIterations { get; set; }
        /// <summary>
        /// Segments has no initializer, so it is null on a new Campaign until assigned, whereas
        /// ProductsX and ProductsY start as empty lists.
        /// </summary>
        [TextBlob("SegmentsLocal")]
        public List<CampaignSegment> Segments { get; set; }
        /// <summary>
        /// SQLite text form of Segments, filled through the TextBlob above and excluded from
        /// MongoDB and Azure Table.
        /// </summary>
        [BsonIgnore]
        [TStorageAttribute]
        public string SegmentsLocal { get; set; }
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CampaignTypes Type { get; set; }
        public decimal XValue { get; set; }
        public decimal YQuantity { get; set; }
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public OfferTypes OfferType { get; set; }
        public decimal OfferValue { get; set; }
        public string OfferImage { get; set; }
        public long Invited { get; set; }
        public long Participants { get; set; }
        public decimal Revenue { get; set; }
        public decimal Profit { get; set; }
        public bool Anonymous { get; set; }
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CampaignStatus Status { get; set; }

        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CampaignContentType ContentType { get; set; }
        public string CreativeLine1 { get; set; }
        public string CreativeLine2 { get; set; }
        public string CreativeLine3 { get; set; }
        public string CreativeLine4 { get; set; }
        public bool CustomMessage { get; set; }
        /// <summary>
        /// TextBlob serializes this list into ProductXLocal for SQLite, and ProductsY goes into
        /// ProductYLocal in the same way. Because both lists start empty, callers can add items
        /// without a null check.
        /// </summary>
        [TextBlob("ProductXLocal")]
        public List<CampaignProduct> ProductsX { get; set; } = new List<CampaignProduct>();
        [TextBlob("ProductYLocal")]
        public List<CampaignProduct> ProductsY { get; set; } = new List<CampaignProduct>();

    }

    [BsonIgnoreExtraElements]
    public class CampaignSegment
    {
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CampaignSegmentTypes Type { get; set; }
        public string Value { get; set; }
        public int MaxParticipants { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class CampaignProduct
    {
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CampaignProductCategories Category { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
    }

    

    /// <summary>
    /// YQuantity is a string here, while Campaign.YQuantity is a decimal, so any conversion between
    /// the two happens outside these types.
    /// </summary>
    public class CampaignHelperBase
    {
        public bool ShowYQty { get; set; }
        public string YQuantity { get; set; }


        public bool ShowProductY { get; set; }
        public string CreativeLine4Link { get; set; }
        public string StringProductY { get; set; }
        public string OfferTypeString { get; set; }
        public bool IsMultiProductY { get; set; }
        /// <summary>
        /// These lists are separate from Campaign.ProductsX and ProductsY. Both start empty on
        /// every new helper instance.
        /// </summary>
        public List<CampaignProduct> ProductsX { get; set; } = new List<CampaignProduct>();
        public List<CampaignProduct> ProductsY { get; set; } = new List<CampaignProduct>();

    }

    
    /// <summary>
    /// Adds CreativeLine1, CreativeLine2, XValue and the product X flags and text on top of the
    /// fields it shares with CampaignGetY.
    /// </summary>
    public class CampaignDoX : CampaignHelperBase
    {
        public string InBetweenDays { get; set; }
        public bool ShowProductX { get; set; }
        public bool AdCampaign { get; set; }
        public bool IsMultiProductX { get; set; }
        public string CampaignTypeString { get; set; }
        public string CreativeLine1 { get; set; }
        public string CreativeLine2 { get; set; }
        public string XValue { get; set; }
        public string CreativeLine1Link { get; set; }
        public string StringProductX { get; set; }
        public bool ShowProductXAny { get; set; }
    }

    /// <summary>
    /// Adds YValue, CreativeLine3 and CreativeLine4 to the shared base. YValue, like XValue in
    /// CampaignDoX, is held as a string.
    /// </summary>
    public class CampaignGetY : CampaignHelperBase
    {
        public string YValue { get; set; }
        public string CreativeLine3 { get; set; }
        public string CreativeLine4 { get; set; }
    }
}
