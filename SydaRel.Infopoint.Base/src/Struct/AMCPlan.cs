/*
 * Describes a plan with its duration, price, cost, tax and terms, the branches it applies to, and
 * its benefits. Each benefit limits redemptions and lists the service items it covers. Every enum
 * property is marked three ways so it is stored by member name in Azure table entities, JSON and
 * BSON alike. Renaming a member therefore breaks reading values already stored under the old name.
 */
using SydaRel.Infopoint.Base.Struct;
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using System.Collections.Generic;
using Microsoft.WindowsAzure.Storage.Table;
using SydaRel.Infopoint.Base;
using Microsoft.WindowsAzure.Storage.Blob;

namespace SydaRel.Infopoint.Base.Struct
{
    /// <summary>
    /// Fields in a stored document that AMCPlan lacks are skipped on read instead of failing
    /// deserialization.
    /// </summary>
    [BsonIgnoreExtraElements]
    public class AMCPlan : StorageBase
    {
        public string Name { get; set; }

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentation(BsonType.String)]
        public AMCDurationType DurationType { get; set; }

        public int PlanDuration { get; set; }

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentation(BsonType.String)]
        public AMCPlanStatus Status { get; set; }

        public bool Active { get; set; }
        public decimal Price { get; set; }
        public decimal Cost { get; set; }
        public decimal TaxPercent { get; set; }
        public string TandC { get; set; }
        public bool IsCustomerSignatureRequired { get; set; }
        /// <summary>
        /// Both lists start empty rather than null when an instance is constructed.
        /// </summary>
        public List<string> ApplicableBranches { get; set; } = new List<string>();
        public List<AMCPlanBenefit> Benefits { get; set; } = new List<AMCPlanBenefit>();
    }

    public class AMCPlanBenefit
    {
        public string BenefitId { get; set; }
        public string Description { get; set; }
        public int MaximumNoOfRedemptions { get; set; }
        public int DaysInBetweenRedemption { get; set; }

        /// <summary>
        /// EntityEnumPropertyConverter only reaches these marks when a benefit itself is passed to
        /// it, not through the parent plan's Benefits list.
        /// </summary>
        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentation(BsonType.String)]
        public AMCBenefitType BenefitType { get; set; }

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentation(BsonType.String)]
        public ServiceItemType BenefitApplicableFor { get; set; }

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [BsonRepresentation(BsonType.String)]
        public ClassificationType ApplicableBenefitClassificationType { get; set; }

        public decimal BenefitValue { get; set; }
        public List<AMCServiceItem> Items { get; set; } = new List<AMCServiceItem>();

    }

    public class AMCServiceItem
    {
        public string ItemId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Code { get; set; }
    }
}
