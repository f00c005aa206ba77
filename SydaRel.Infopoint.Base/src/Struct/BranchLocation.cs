/*
 * Describes one business branch as stored in MongoDB and exchanged as JSON: identity, time zone,
 * payment and payout switches, tax rates, reservation rules, job types, inventory items, contact
 * and address fields, reminders and attached devices. BranchLocation and UPI are marked
 * BsonIgnoreExtraElements, so stored documents holding fields these classes lack still load.
 * Enum-typed properties are written as member names in both BSON and JSON, so renaming an enum
 * member breaks reading of data already stored. The classes hold data only.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    using MongoDB.Bson;
    using MongoDB.Bson.Serialization.Attributes;
    using Newtonsoft.Json;
    using SQLiteNetExtensions.Attributes;
    using System;
    using System.Collections.Generic;

    [BsonIgnoreExtraElements]
    public class BranchLocation
    {
        public string BranchId { get; set; }

        public string RegistrationId { get; set; }

        public string BranchName { get; set; }

        public string TimeZoneId { get; set; }

        public string TimeZoneName { get; set; }

        public long TimeZoneOffset { get; set; }

        public long TimeZoneDstOffset { get; set; }

        public bool Corporate { get; set; }

        public string QRCodeUrl { get; set; }

        public bool AutoPayEnabled { get; set; }

        public bool AutoPayImmediate { get; set; }

        public bool PaymentsEnabled { get; set; }

        public bool PayoutsEnabled { get; set; }

        /// <summary>
        /// TaxPercent is held beside CGSTPercent and SGSTPercent, and nothing here keeps the three
        /// consistent.
        /// </summary>
        public decimal TaxPercent { get; set; }

        public decimal CGSTPercent { get; set; }

        public decimal SGSTPercent { get; set; }

        public string WorkDays { get; set; }

        /// <summary>
        /// Service hours are full DateTime values, while ServiceReminderTriggerTime further down is
        /// a TimeSpan, so the two kinds of time need different handling when compared.
        /// </summary>
        public DateTime ServiceStartTime { get; set; }

        public DateTime ServiceEndTime { get; set; }

        public bool ReservationsDisabled { get; set; }

        public bool ReserveProducts { get; set; }

        public bool ReservationPaymentRequired { get; set; }

        public bool ReservationPaymentRefundable { get; set; }

        public bool ReservationAtUserLevel { get; set; }

        public bool ReservationConfirmedByCustomer { get; set; }

        public decimal ReservationPaymentPercent { get; set; }

        public int ReservationMaxDays { get; set; }

        public int ReservationTimeInterval { get; set; }

        public int ReservationCountPerSlot { get; set; }

        /// <summary>
        /// Collection properties start as empty instances, so a newly constructed branch can be
        /// added to without a null check.
        /// </summary>
        public List<string> ReservationDocs { get; set; } = new List<string>();

        public DateTime ProductsDT { get; set; }

        public string ReceiptCaption { get; set; }

        public string MessagingId { get; set; }

        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public VehicleTypes VehicleType { get; set; }

        /// <summary>
        /// JobTypes and InventoryItem have the same types as the results of
        /// AutomobileHelper.GetJobTypes and GetInventoryItems, so those defaults can be assigned
        /// here directly.
        /// </summary>
        public List<string> JobTypes { get; set; } = new List<string>();

        public Dictionary<string, bool> InventoryItem { get; set; } = new Dictionary<string, bool>();

        public List<InvoiceLabel> InvoiceLabels { get; set; } = new List<InvoiceLabel>();

        #region Contact Information

        public string CountryCode { get; set; }

        public string ContactName { get; set; }

        public string ContactPhoneNumber { get; set; }

        public string AdditionalPhoneNumber { get; set; }

        public string ContactEmailId { get; set; }

        #endregion

        #region Address

        public string Address { get; set; }

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string StateCode { get; set; }

        public string ZipCode { get; set; }

        public string Country { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        #endregion

        public bool SendServiceReminder { get; set; }

        public int DaysToRemindBeforeService { get; set; }

        public TimeSpan ServiceReminderTriggerTime { get; set; }

        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public BranchStatus Status { get; set; }

        public List<Timeframe> ReservationBlockedTimes { get; set; } = new List<Timeframe>();

        public List<BeaconDevice> Beacons { get; set; } = new List<BeaconDevice>();

        public List<TerminalDevice> Terminals { get; set; } = new List<TerminalDevice>();

        public List<PayoutSettings> Payout { get; set; } = new List<PayoutSettings>();

        public UPI UPI { get; set; } = new UPI();

        public bool FetchServiceLocations { get; set; }

        public bool IsOdometerReadingsMandatory { get; set; }

        public bool SendAutomaticMessage { get; set; }

        /// <summary>
        /// UPI starts as an empty object but BankDetails has no initializer, so BankDetails is null
        /// on a new branch and must be checked before use.
        /// </summary>
        public BankDetails BankDetails { get; set; }

        public string InvoicePrefix { get; set; }

        public string InvoiceSuffix { get; set; }
    }

    [BsonIgnoreExtraElements]
    public class UPI
    {
        public string UPIPayeeName { get; set; }

        public string UPIId { get; set; }
    }

    /// <summary>
    /// Carries no BsonIgnoreExtraElements, so under the MongoDB driver's default settings a stored
    /// payout entry holding a field this class lacks makes deserialization throw.
    /// </summary>
    public class PayoutSettings
    {
        public string PayoutType { get; set; }

        public string PayoutAccountId { get; set; }

        #region AccountDetails

        public string PayoutAccountName { get; set; }

        public string PayoutAccountNumber { get; set; }

        public string PayoutAccountFICode { get; set; }

        public string PayoutAccountBankName { get; set; }

        public string PayoutAccountBankBranchName { get; set; }

        public string PayoutAccountBankBranchAddress { get; set; }

        public bool PayoutAccountBankRTGS { get; set; }
        #endregion

        #region Contact Information

        public string PayoutContactId { get; set; }

        public string EmailId { get; set; }
        
        /// <summary>
        /// IsSameasAbove is a plain flag, and nothing in this class copies contact details when it
        /// is set.
        /// </summary>
        public bool IsSameasAbove { get; set; }
        
        #endregion
    }
}
