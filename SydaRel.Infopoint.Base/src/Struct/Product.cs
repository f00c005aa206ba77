/*
 * Describes catalogue items and the actions logged against them. Product maps each property to a
 * CSV column through CsvHelper attributes and is stored in MongoDB with unknown fields ignored. It
 * keeps its two lists in SQLite text columns through Local companion strings. ProductDTO inherits
 * every member unchanged. ProductAction ties a user, branch and product to a typed, status-tracked
 * action with two timestamps.
 */
using CsvHelper.Configuration.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Struct
{
    #region Product
    /// <summary>
    /// Only the name and price columns lack Optional, so CSV reading through this mapping expects
    /// those two headers while every other column may be absent.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Product : StorageBase
    {
        [Optional]
        [Name("active")]
        public bool Active { get; set; }

        [Optional]
        [Name("default")]
        public bool Default { get; set; }

        [Optional]
        [Name("track_inventory")]
        public bool TrackInventory { get; set; }

        [Optional]
        [Name("description")]
        public string Description { get; set; }

        /// <summary>
        /// The CSV header is "name" although the property is ShortDesc, so header matching follows
        /// the attribute, not the property name.
        /// </summary>
        [Name("name")]
        public string ShortDesc { get; set; }

        [Optional]
        [Name("barcode")]
        public string BarcodeUrl { get; set; }

        [Optional]
        [Name("product_code")]
        public string Code { get; set; }

        [Optional]
        [Name("upc")]
        public string UPC { get; set; }

        [Optional]
        [Name("sku")]
        public string SKU { get; set; }

        [Optional]
        [Name("color")]
        public string Color { get; set; }

        [Optional]
        [Name("size")]
        public string Size { get; set; }

        [Optional]
        [Name("image_url")]
        public string ImageUrl { get; set; }

        /// <summary>
        /// Written as the enum member name in JSON and as a string in MongoDB, so renaming an enum
        /// member changes which stored values match.
        /// </summary>
        [Optional]
        [Name("measuring_unit")]
        [JsonConverter(typeof(StringEnumConverter))]
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        public MeasuringUnitTypes MeasuringUnit { get; set; }

        [Optional]
        [Name("class")]
        public string Class { get; set; }

        [Optional]
        [Name("class_description")]
        public string ClassDescription { get; set; }

        [Optional]
        [Name("department")]
        public string Department { get; set; }

        [Optional]
        [Name("department_description")]
        public string DepartmentDescription { get; set; }

        [Optional]
        [Name("fineline")]
        public string Fineline { get; set; }

        [Optional]
        [Name("fineline_description")]
        public string FinelineDescription { get; set; }

        [Optional]
        [Name("manufacturer")]
        public string Manufacturer { get; set; }

        [Optional]
        [Name("manufacturer_department")]
        public string ManufacturerDepartment { get; set; }

        [Optional]
        [Name("manufacturer_partnumber")]
        public string ManufacturerPartNumber { get; set; }

        [Optional]
        [Name("vendor")]
        public string Vendor { get; set; }

        [Optional]
        [Name("vendor_stocknumber")]
        public string VendorStockNumber { get; set; }

        [Optional]
        [Name("store_id")]
        public string StoreId { get; set; }

        [Optional]
        [Name("location_id")]
        public string LocationId { get; set; }

        [Optional]
        [Name("selling_unit")]
        public decimal SellingUnit { get; set; }

        [Optional]
        [Name("stocking_unit")]
        public decimal StockingUnit { get; set; }

        [Optional]
        [Name("purchasing_unit")]
        public decimal PurchasingUnit { get; set; }

        [Optional]
        [Name("cost")]
        public decimal Cost { get; set; }

        [Name("price")]
        public decimal Price { get; set; }

        [Optional]
        [Name("retail_price")]
        public decimal RetailPrice { get; set; }

        [Optional]
        [Name("onhand_quantity")]
        public int OnHandQuantity { get; set; }

        [Optional]
        [Name("onorder_quantity")]
        public int OnOrderQuantity { get; set; }

        [Optional]
        [Name("reserved_quantity")]
        public int ReservedQuantity { get; set; }

        [Optional]
        [Name("backorder_quantity")]
        public int BackorderQuantity { get; set; }

        [Optional]
        [Name("intransit_quantity")]
        public int InTransitQuantity { get; set; }

        [Optional]
        [Name("lost_quantity")]
        public int LostQuantity { get; set; }

        [Optional]
        [Name("minbuy_quantity")]
        public int MinBuyQuantity { get; set; }

        [Optional]
        [Name("maxstock_quantity")]
        public int MaxStockQuantity { get; set; }

        [Optional]
        [Name("reorder_min")]
        public int ReorderMin { get; set; }

        [Optional]
        [Name("reorder_point")]
        public int ReorderPoint { get; set; }

        /// <summary>
        /// Marked Optional but given no Name, so CsvHelper matches it by the property name
        /// ActionDays instead of a snake_case header.
        /// </summary>
        [Optional]
        public int ActionDays { get; set; }

        /// <summary>
        /// An optional date column missing from a CSV leaves the property at its default,
        /// DateTime.MinValue.
        /// </summary>
        [Optional]
        [Name("lastsale_dt")]
        public DateTime LastSaleDT { get; set; }

        [Optional]
        [Name("lastreceipt_dt")]
        public DateTime LastReceiptDT { get; set; }

        [Optional]
        [Name("lastphysicalcount_dt")]
        public DateTime LastPhysicalCountDT { get; set; }

        [Optional]
        [Name("tax_percent")]
        public decimal TaxPercent { get; set; }

        [Optional]
        [Name("hsn")]
        public string HSN { get; set; }

        [Optional]
        [Name("service")]
        public bool Service { get; set; }

        [Optional]
        [Name("service_time")]
        public decimal ServiceTime { get; set; }

        [Optional]
        [Name("post_service_time")]
        public decimal PostServiceTime { get; set; }

        /// <summary>
        /// Text companions for Staff and CustomerGroups used by the SQLite TextBlob mapping. They
        /// are excluded from MongoDB and Azure Table storage, but without a Name they still map to
        /// optional CSV columns named after the property.
        /// </summary>
        [Optional]
        [BsonIgnore]
        [IgnoreProperty]
        public string StaffLocal { get; set; }

        [Optional]
        [BsonIgnore]
        [IgnoreProperty]
        public string CustomerGroupsLocal { get; set; }

        /// <summary>
        /// Both lists start empty rather than null, so a product built in code has no staff and no
        /// customer groups until some are added.
        /// </summary>
        [Optional]
        [TextBlob("StaffLocal")]
        public List<ServiceStaff> Staff { get; set; } = new List<ServiceStaff>();

        [Optional]
        [TextBlob("CustomerGroupsLocal")]
        public List<string> CustomerGroups { get; set; } = new List<string>();

        /// <summary>
        /// These two flags start true, unlike the other booleans, and stay true unless a value is
        /// assigned or read in.
        /// </summary>
        [Optional]
        public bool BlockTimeOnCalendar { get; set; } = true;

        [Optional]
        public bool AvailableForReservation { get; set; } = true;
        
        [Optional]
        public bool IsMaterial { get; set; }

        [Optional]
        public bool Labour { get; set; }

        [Optional]
        public bool IsCustomMaterial { get; set; }

        [Optional]
        public bool IsAvailableForExternalSale { get; set; }

        /// <summary>
        /// Excluded from MongoDB and Azure Table storage, so after a save and reload through either
        /// store it reads false.
        /// </summary>
        [Optional]
        [BsonIgnore]
        [IgnoreProperty]
        public bool CodeChanged { get; set; }
    }

    /// <summary>
    /// Adds nothing to Product, so it carries the same properties, CSV and storage attributes, and
    /// default values.
    /// </summary>
    public class ProductDTO : Product
    {
        public ProductDTO()
        {

        }
    }

    #endregion

    #region ProductInfo
    /// <summary>
    /// Records one action on a product at a branch, naming the acting user by both id and display
    /// name; unknown stored fields are ignored when reading from MongoDB.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class ProductAction : StorageBase
    {
        public string BranchId { get; set; }

        public string ProductId { get; set; }

        public string UserId { get; set; }

        public string UserName { get; set; }

        public DateTime ActBy { get; set; }

        public DateTime ActedOn { get; set; }

        /// <summary>
        /// Type and Status are written as enum member names in JSON and as strings in MongoDB, so
        /// renaming an enum member changes which stored values match.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        public ProductActionTypes Type { get; set; }

        [JsonConverter(typeof(StringEnumConverter))]
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        public ProductActionStatus Status { get; set; }
    }
    #endregion
}
