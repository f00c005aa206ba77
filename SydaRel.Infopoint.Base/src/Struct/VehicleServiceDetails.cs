/*
 * Records the service side of a vehicle jobcard: promised time, who raised and inspected it,
 * customer request, job types, inventory check results, images, next service, reservation
 * comments, extra data, signature and assigned technicians. Each list is mapped by TextBlob to a
 * matching *Local string for SQLite storage. Those strings are left out of MongoDB and Azure Table
 * storage.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using MongoDB.Bson.Serialization.Attributes;
    using SydaRel.Infopoint.Base.Struct.Integration;
    using SQLiteNetExtensions.Attributes;
    using System;
    using System.Collections.Generic;

    [BsonIgnoreExtraElements]
    public class VehicleServiceDetails
    {
        public DateTime PromisedDateTime { get; set; }

        public string JobCardDoneBy { get; set; }

        public string TechnicianName { get; set; }

        public string TechnicianId { get; set; }

        public string JobInspectionBy { get; set; }

        public string CustomerRequest { get; set; }

        /// <summary>
        /// JobTypes holds plain strings, so values from AutomobileHelper.GetJobTypes or anywhere
        /// else are accepted without a check.
        /// </summary>
        [TextBlob("JobTypesLocal")]
        public List<string> JobTypes { get; set; } = new List<string>();

        [BsonIgnore]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string JobTypesLocal { get; set; }

        public DateTime NextServiceOn { get; set; }

        public int NextServiceInDays { get; set; }

        /// <summary>
        /// InventoryData keeps only a name and free text per item, unlike the name-to-flag
        /// dictionary a branch holds.
        /// </summary>
        [TextBlob("InventoryDataLocal")]
        public List<InventoryItemData> InventoryData { get; set; } = new List<InventoryItemData>();

        [BsonIgnore]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string InventoryDataLocal { get; set; }

        [TextBlob("ImageUrlsLocal")]
        public List<string> ImageUrls { get; set; } = new List<string>();

        [BsonIgnore]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string ImageUrlsLocal { get; set; }

        /// <summary>
        /// VehicleType here is a free string, while BranchLocation stores a VehicleTypes enum.
        /// </summary>
        public string VehicleType { get; set; }

        // Reservation
        public string ReservationRequestComments { get; set; }

        [TextBlob("AdditionalDataLocal")]
        public List<AdditionalServiceData> AdditionalData { get; set; } = new List<AdditionalServiceData>();

        [BsonIgnore]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string AdditionalDataLocal { get; set; }

        public string CustomerSignatureUrl { get; set; }

        [TextBlob("TechniciansLocal")]
        public List<Technicians> Technicians { get; set; } = new List<Technicians>();

        [BsonIgnore]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string TechniciansLocal { get; set; }
    }

    /// <summary>
    /// Holds one entry per assigned technician despite the plural class name. Status is a free
    /// string.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class Technicians
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class InventoryItemData
    {
        public string Name { get; set; }

        public string AdditionalData { get; set; }
    }
}
