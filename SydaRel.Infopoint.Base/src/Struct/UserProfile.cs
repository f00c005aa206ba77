/*
 * Stores a user's account, device, point-of-sale and staff settings, including blocked time frames
 * and weekly shift patterns. ShiftData turns each slot's time-of-day start and end into concrete
 * DateTimes for a chosen date, either as is or converted from a time zone to UTC. Those DateTimes
 * are not persisted, so InitiateForDate must run on a loaded profile before StartDT or EndDT are
 * read.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLiteNetExtensions.Attributes;
using Microsoft.WindowsAzure.Storage.Table;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(true)]
    public class UserProfile : StorageBase
    {
        public bool Active { get; set; }

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(StringEnumConverter)), BsonRepresentation(BsonType.String)]
        public LoginTypes LogInWith { get; set; } = LoginTypes.Email;

        public string CompanyName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string UserName { get; set; }

        public string EmailId { get; set; }

        public string JobTitle { get; set; }

        public string EnterpriseId { get; set; }

        public string CountryCode { get; set; }

        public string AdditionalPhoneNumber { get; set; }

        public string MobileNumber { get; set; }

        public string DevicePlatform { get; set; }

        public string DeviceManufacturer { get; set; }

        public string DeviceModel { get; set; }

        public string DeviceName { get; set; }

        public string DeviceVersion { get; set; }

        public string PictureURL { get; set; }

        public bool PushNotificationRegistered { get; set; }

        public string PushNotificationTag { get; set; }

        public DateTime LastAccessed { get; set; }

        public string Language { get; set; } = "English";

        public string BranchId { get; set; }

        public string POSId { get; set; }

        public string POSPin { get; set; }

        public bool POSResetPin { get; set; }

        public bool ServiceStaff { get; set; }

        /// <summary>
        /// In SQLite the list is saved as serialized text in BlockedTimesLocal, which the
        /// table-storage and MongoDB mappings ignore.
        /// </summary>
        [TextBlob("BlockedTimesLocal")]
        public List<Timeframe> BlockedTimes { get; set; } = new List<Timeframe>();

        [IgnoreProperty, BsonIgnore]
        public string BlockedTimesLocal { get; set; }

        [TextBlob("ShiftConfiguration")]
        public ShiftConfiguration ShiftConfiguration { get; set; } = new ShiftConfiguration();

        [EntityEnumPropertyConverter]
        [JsonConverter(typeof(StringEnumConverter)), BsonRepresentation(BsonType.String)]
        public UserRoles Role { get; set; }

        public string AppVersion { get; set; }

        public bool MaskCustomerDetails { get; set; }

        public bool CanEditProduct { get; set; }

        public bool CanAddProduct { get; set; }

        public bool CanDeleteProduct { get; set; }

        public bool IsEnterpriseAdmin { get; set; }

        public string EnterpriseCode { get; set; }
    }

    public class ShiftConfiguration
    {
        public List<ShiftData> Shifts { get; set; } = new List<ShiftData>();
    }

    public class ShiftSlot
    {
        public int Index { get; set; }

        public TimeSpan Start { get; set; }

        public TimeSpan End { get; set; }

        /// <summary>
        /// Set only by InitiateForDate and skipped by the table-storage and MongoDB mappings, so a
        /// loaded slot holds default DateTimes here until that method runs.
        /// </summary>
        [IgnoreProperty, BsonIgnore]
        public DateTime StartDT { get; set; }

        [IgnoreProperty, BsonIgnore]
        public DateTime EndDT { get; set; }
    }

    public class ShiftData
    {
        public string Day { get; set; }

        public List<ShiftSlot> Timings { get; set; } = new List<ShiftSlot>();

        /// <summary>
        /// Builds both DateTimes from the date part of date, keeping its Kind and applying no
        /// time-zone conversion.
        /// </summary>
        public void InitiateForDate(DateTime date)
        {
            foreach (var timing in Timings)
            {
                timing.StartDT = date.Date + timing.Start;
                // A slot whose start is later than its end crosses midnight. Start 22:00 and End
                // 06:00 give a StartDT of 22:00 on the date and an EndDT of 06:00 the next day.
                // Equal start and end stay on the same day as a zero-length slot.
                timing.EndDT = (timing.Start > timing.End ? date.Date.AddDays(1) : date.Date) + timing.End;
            }
        }

        public void InitiateForDate(DateTime date,TimeZoneInfo timeZone)
        {
            // Clearing the Kind makes ConvertTimeToUtc read each value as wall-clock time in
            // timeZone. A Utc or Local kind would make it throw unless timeZone matched that kind.
            date = DateTime.SpecifyKind(date.Date, DateTimeKind.Unspecified);
            foreach (var timing in Timings)
            {
                // The midnight-crossing rule is the same as in the overload above and is applied
                // before conversion. A wall-clock time skipped by a daylight-saving jump makes
                // ConvertTimeToUtc throw.
                timing.StartDT = TimeZoneInfo.ConvertTimeToUtc((date.Date + timing.Start), timeZone);
                timing.EndDT = TimeZoneInfo.ConvertTimeToUtc((timing.Start > timing.End ? date.Date.AddDays(1) : date.Date) + timing.End, timeZone);
            }
        }
    }
}
