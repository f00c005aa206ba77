/*
 * Records one login session for a user at a branch: whether access came by OTP, PIN or automatic
 * login, the login and logout times, and the device and app versions used.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class LoginActivity : StorageBase
    {
        public string BusinessName { get; set; }
        public string BranchId { get; set; }
        public string BranchName { get; set; }
        public string UserId { get; set; }
        public string CountryCode { get; set; }
        public bool AcessedByOtp { get; set; }
        public bool AcessedByPin { get; set; }
        public bool AutoLogin { get; set; }
        public DateTime LoggedInOn { get; set; }
        /// <summary>
        /// Stays DateTime.MinValue until a logout time is assigned.
        /// </summary>
        public DateTime LoggedOutOn { get; set; }

        // Device info
        public string DevicePlatform { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceName { get; set; }
        public string DeviceVersion { get; set; }
        public string AppVersion { get; set; }
    }
}
