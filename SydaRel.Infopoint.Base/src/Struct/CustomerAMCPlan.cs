/*
 * Links a customer, pass, plan, branch and vehicle to a start and end time and a status, with a
 * list of benefits. Each benefit extends AMCPlanBenefit with redemption counters and the
 * Redemption entries recorded against visits. Benefits has no TextBlob pairing, unlike the lists
 * in the other records.
 */
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using TEntityProperty = Microsoft.WindowsAzure.Storage.Table.EntityProperty;
using TStorageAttribute = Microsoft.WindowsAzure.Storage.Table.IgnorePropertyAttribute;
using MongoDB.Bson;
using Microsoft.WindowsAzure.Storage.Table;

namespace SydaRel.Infopoint.Base.Struct
{
    public class CustomerAMCPlan : StorageBase
    {
        public string CustomerId { get; set; }
        public string CustomerPassId { get; set; }
        public string PlanId { get; set; }
        public string BranchId { get; set; }
        public DateTime StartDT { get; set; }
        public DateTime EndDT { get; set; }
        public string PlanName { get; set; }
        public string VehicleNumber { get; set; }
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public CustomerAMCPlanStatus Status { get; set; }
        public List<CustomerBenefit> Benefits { get; set; } = new List<CustomerBenefit>();
    }
    public class CustomerBenefit : AMCPlanBenefit
    {
        public int RemainingRedemptions { get; set; }
        /// <summary>
        /// Starts empty. Each Redemption keeps its visit id, both prices and the time it was
        /// recorded.
        /// </summary>
        public List<Redemption> Redemptions { get; set; } = new List<Redemption>();
        public bool IsActive { get; set; }
        /// <summary>
        /// Nullable, so a benefit can carry no visit limit at all, which is distinct from a limit
        /// of 0.
        /// </summary>
        public int? VisitLimit { get; set; }
        public int CurrentVisitForBenefit { get; set; }
    }
    public class Redemption
    {
        public string VisitId { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal DiscountPrice { get; set; }
        public DateTime RedemptionDT { get; set; }
    }
}
