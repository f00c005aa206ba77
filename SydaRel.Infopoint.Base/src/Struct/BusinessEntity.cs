/*
 * Models a registered business as the root record: vertical and category, company and accountant
 * details, subscription dates, enabled modules, social links, fee methods, counters, branches,
 * loyalty tiers, localities, events and expense categories. Every list property is marked with the
 * SQLite-Net Extensions TextBlob attribute, which stores the list serialized as text in the
 * property the attribute names. The separate *Local strings are excluded from MongoDB and Azure
 * Table storage by BsonIgnore and IgnoreProperty. Both GetBranch overloads fall back to the first
 * branch.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using SQLiteNetExtensions.Attributes;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    [BsonIgnoreExtraElements]
    public class BusinessEntity : StorageBase
    {
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public BusinessVerticals Vertical { get; set; }

        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public BusinessCategories Category { get; set; }

        public string CompanyName { get; set; }

        public string RegistrationId { get; set; }

        public string EnterpriseId { get; set; }

        public string EnterpriseCode { get; set; }

        public string Currency { get; set; }

        public string LogoUrl { get; set; }

        public string Website { get; set; }

        public string SidecarImageUrl { get; set; }

        public string AccountantName { get; set; }

        public string AccountantEmailId { get; set; }

        public string AccountantMobileNumber { get; set; }

        public string StateCode { get; set; }

        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public AuthModes AuthMode { get; set; }

        public bool Loyalty { get; set; }

        public DateTime SignUpDate { get; set; }

        public DateTime TrialEndDate { get; set; }

        public DateTime SubscriptionDate { get; set; }

        public DateTime SubscriptionEndDate { get; set; }

        [TextBlob("EnabledModules")]
        public List<AppModule> EnabledModules { get; set; } = new List<AppModule>();

        public bool Live { get; set; }

        public bool Locked { get; set; }

        public bool IsDeleteRequested { get; set; }

        public DateTime DeleteRequestedOn { get; set; }

        public string FacebookUrl { get; set; }

        public string InstaUrl { get; set; }

        public string TwitterUrl { get; set; }

        public string YoutubeUrl { get; set; }

        public string JustDialUrl { get; set; }

        public string GoogleReviewUrl { get; set; }

        #region Sharing and Commissions

        [TextBlob("FeeMethodsLocal")]
        public List<FeeMethod> FeeMethods { get; set; } = new List<FeeMethod>();

        [BsonIgnore]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string FeeMethodsLocal { get; set; }

        public string DistributorCode { get; set; }

        /// <summary>
        /// InvoiceNumber and JobcardNumber are plain long fields that nothing here increments, so
        /// the code that issues numbers must update and save them itself.
        /// </summary>
        public long InvoiceNumber { get; set; }

        public long JobcardNumber { get; set; }
        #endregion

        /// <summary>
        /// Gets the branch.
        /// </summary>
        /// <param name="branchId">The branch identifier.</param>
        /// <returns></returns>
        public BranchLocation GetBranch(string branchId)
        {
            // Falls back to the first branch when the id is blank or matches no branch, so callers
            // get a branch back as long as one exists. For example, with branches A and B, "B"
            // returns B, while "Z" or " " returns A.
            if (string.IsNullOrWhiteSpace(branchId) || !this.BranchLocations.Exists(c => c.BranchId == branchId))
            {
                // First throws InvalidOperationException when BranchLocations is empty, so a
                // business with no branches fails here instead of returning null.
                return this.BranchLocations.First();
            }
            else
            {
                // Exists and Find each scan the list. If two branches share an id, Find returns
                // the earlier one.
                return this.BranchLocations.Find(c => c.BranchId == branchId);
            }
        }

        /// <summary>
        /// Gets the exact branch.
        /// </summary>
        /// <param name="minLat">The minimum latitude.</param>
        /// <param name="maxLat">The maximum latitude.</param>
        /// <param name="minLng">The minimum LNG.</param>
        /// <param name="maxLng">The maximum LNG.</param>
        /// <returns></returns>
        public BranchLocation GetBranch(double minLat, double maxLat, double minLng, double maxLng)
        {
            // Comparisons are strict, so a branch lying exactly on a bound is not matched: with
            // minLat 10 and maxLat 20, a branch at latitude 10 falls through. The first match in
            // list order wins. With no match, the first branch is returned, which again throws on
            // an empty list.
            return this.BranchLocations.FirstOrDefault(d => d.Latitude > minLat && d.Latitude < maxLat && d.Longitude > minLng && d.Longitude < maxLng) ?? this.BranchLocations.First();
        }

        [BsonIgnoreAttribute]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string BranchLocationsLocal { get; set; }

        [TextBlob("BranchLocationsLocal")]
        public List<BranchLocation> BranchLocations { get; set; } = new List<BranchLocation>();

        [BsonIgnoreAttribute]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string TiersLocal { get; set; }

        [TextBlob("TiersLocal")]
        public List<Tier> Tiers { get; set; } = new List<Tier>();

        [BsonIgnoreAttribute]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string LocalitiesLocal { get; set; }

        [TextBlob("LocalitiesLocal")]
        public List<Locality> Localities { get; set; } = new List<Locality>();

        [BsonIgnore]
        [Microsoft.WindowsAzure.Storage.Table.IgnoreProperty]
        public string EventsLocal { get; set; }

        [TextBlob("EventsLocal")]
        public List<Event> Events { get; set; } = new List<Event>();

        [TextBlob("ExpenseCategories")]
        public List<string> ExpenseCategories { get; set; } = new List<string>();

        /// <summary>
        /// These three CSV mappings are Optional, so a CSV import whose header lacks
        /// reference_code_for_business, referred_by or referred_code still reads and leaves the
        /// property unset.
        /// </summary>
        [CsvHelper.Configuration.Attributes.Optional]
        [CsvHelper.Configuration.Attributes.Name("reference_code_for_business")]
        public string ReferralCode { get; set; }

        [CsvHelper.Configuration.Attributes.Optional]
        [CsvHelper.Configuration.Attributes.Name("referred_by")]
        public string ReferredBy { get; set; }

        [CsvHelper.Configuration.Attributes.Optional]
        [CsvHelper.Configuration.Attributes.Name("referred_code")]
        public string ReferredCode { get; set; }

        public int MaximumAllowedBranches { get; set; }
    }
}
