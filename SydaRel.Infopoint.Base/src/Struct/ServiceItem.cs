/*
 * Describes one sale or service line: the product, quantity and unit, and its pricing, discount,
 * refund and tax figures, plus the staff who did the work. The same class is mapped to several
 * stores. MongoDB keeps enums as strings and tolerates unknown fields, and Newtonsoft writes enums
 * by name. The SQLite extension's text-blob attributes turn the Discounts and ServiceItemStaffs
 * lists into text held in companion string properties, which the table-storage and MongoDB
 * mappings skip.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CsvHelper.Configuration.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using SQLiteNetExtensions.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    /// <summary>
    /// Stored documents with fields not declared here load without error.
    /// </summary>
    [BsonIgnoreExtraElements(true)]
    public class ServiceItem
    {
        public int Sequence { get; set; }

        public string ProductId { get; set; }

        public string ProductCode { get; set; }

        public string ProductClass { get; set; }

        public string ProductDepartment { get; set; }

        public string ProductFineline { get; set; }

        public string ProductHSN { get; set; }

        public string Description { get; set; }

        public decimal Quantity { get; set; }

        /// <summary>
        /// Saved by name rather than by number in JSON and BSON. Renaming a member therefore breaks
        /// reading older data, while reordering members does not.
        /// </summary>
        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(StringEnumConverter)), BsonRepresentation(BsonType.String)]
        public MeasuringUnitTypes MeasuringUnit { get; set; }

        public decimal Cost { get; set; }

        public decimal Price { get; set; }

        public decimal RetailPrice { get; set; }

        public decimal DiscountTotal { get; set; }

        public decimal RefundQuantity { get; set; }

        public decimal RefundCost { get; set; }

        public decimal RefundPrice { get; set; }

        public decimal RefundDiscountTotal { get; set; }

        public decimal RefundTotal { get; set; }

        public decimal TotalPrice { get; set; }

        /// <summary>
        /// Has no setter and is computed on each read: a TotalPrice of 100 with a TaxAmount of 18
        /// reads as 118.
        /// </summary>
        public decimal TotalPriceIncludingTax { get { return TotalPrice + TaxAmount; } }

        public decimal TaxPercent { get; set; }

        public decimal TaxAmount { get; set; }

        public decimal ServiceTime { get; set; }

        public bool Service { get; set; }

        public bool Labour { get; set; }

        public bool Material { get; set; }

        /// <summary>
        /// In SQLite this list is kept as serialized text in DiscountsLocal. The initializer means
        /// a new instance never holds null here.
        /// </summary>
        [TextBlob("DiscountsLocal")]
        public List<Discount> Discounts { get; set; } = new List<Discount>();

        /// <summary>
        /// Holds only the SQLite text form of Discounts; the table-storage and MongoDB mappings
        /// ignore it.
        /// </summary>
        [IgnoreProperty, BsonIgnore]
        public string DiscountsLocal { get; set; }

        public decimal Cess { get; set; }

        public bool IsAnonymous { get; set; }

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(StringEnumConverter)), BsonRepresentation(BsonType.String)]
        public ServiceItemType ServiceItemType { get; set; }

        /// <summary>
        /// Optional lets CSV reading accept rows without this column. Otherwise it follows the same
        /// text-blob pattern as Discounts, through ServiceItemStaffsLocal.
        /// </summary>
        [Optional]
        [TextBlob("ServiceItemStaffsLocal")]
        public List<ServiceItemStaff> ServiceItemStaffs { get; set; } = new List<ServiceItemStaff>();

        [IgnoreProperty, BsonIgnore]
        public string ServiceItemStaffsLocal { get; set; }
    }
}
