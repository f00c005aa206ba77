/*
 * Customer is a customer record that can be read from CSV through CsvHelper attributes and written
 * through the same storage attributes as the other records. VehicleDetails describes one vehicle
 * with an embedded insurance object. Name sets the CSV header each property is matched to.
 * Optional lets a row lack that column, which leaves the property at its initializer or type
 * default. Properties without Name match a header spelled like the property itself. The vehicle
 * columns are BsonIgnore, so they can arrive from CSV without being kept in MongoDB.
 */
using CsvHelper.Configuration.Attributes;
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using TEntityProperty = Microsoft.WindowsAzure.Storage.Table.EntityProperty;
using TStorageAttribute = Microsoft.WindowsAzure.Storage.Table.IgnorePropertyAttribute;
using MongoDB.Bson;
using SQLiteNetExtensions.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements]
    public class Customer : StorageBase
    {
        #region Identity

        [Optional]
        [Name("enterprise_id")]
        public string EnterpriseId { get; set; }
        [Optional]
        [Name("customer_key")]
        public string CustomerKey { get; set; }
        /// <summary>
        /// Not Optional, so CsvHelper rejects a CSV that has no "name" header. That header's value
        /// goes into FirstName.
        /// </summary>
        [Name("name")]
        public string FirstName { get; set; }
        [Optional]
        [Name("middle_name")]
        public string MiddleName { get; set; }
        [Optional]
        [Name("last_name")]
        public string LastName { get; set; }
        [Optional]
        [Name("name_prefix")]
        public string NamePrefix { get; set; }
        [Optional]
        [Name("name_suffix")]
        public string NameSuffix { get; set; }
        [Optional]
        [Name("username")]
        public string UserName { get; set; }
        [Optional]
        [Name("used_customaddress")]
        public bool UsedCustomAddress { get; set; }
        [Optional]
        [Name("home_location")]
        public string HomeLocation { get; set; }
        [Optional]
        [Name("address")]
        public string Address { get; set; }
        [Optional]
        [Name("address_line_2")]
        public string AddressLine2 { get; set; }
        [Optional]
        [Name("address_line_3")]
        public string AddressLine3 { get; set; }
        /// <summary>
        /// Dob is not nullable, so a missing dob column leaves DateTime.MinValue. PaymentAccountDT,
        /// by contrast, can stay null.
        /// </summary>
        [Optional]
        [Name("dob")]
        public DateTime Dob { get; set; }
        [Optional]
        [Name("gender")]
        public string Gender { get; set; }
        [Optional]
        [Name("license_number")]
        public string LicenseNumber { get; set; }
        [Optional]
        [Name("city")]
        public string City { get; set; }
        [Optional]
        [Name("locality")]
        public string Locality { get; set; }
        [Optional]
        [Name("county")]
        public string County { get; set; }
        [Optional]
        [Name("state")]
        public string State { get; set; }
        [Optional]
        [Name("statecode")]
        public string StateCode { get; set; }
        [Optional]
        [Name("zipcode")]
        public string ZipCode { get; set; }
        [Optional]
        [Name("country")]
        public string Country { get; set; }
        /// <summary>
        /// Latitude and Longitude fall back to 0 when their columns are absent, so a stored 0,0
        /// cannot be told apart from a missing location.
        /// </summary>
        [Optional]
        [Name("latitude")]
        public double Latitude { get; set; }
        [Optional]
        [Name("longitude")]
        public double Longitude { get; set; }
        [Optional]
        [Name("email_id")]
        public string EmailId { get; set; }
        [Optional]
        [Name("country_code")]
        public string CountryCode { get; set; }
        /// <summary>
        /// Required like "name": reading fails when the CSV has no mobile_number header.
        /// </summary>
        [Name("mobile_number")]
        public string MobileNumber { get; set; }
        [Optional]
        [Name("mobile_number")]
        public string AdditionalPhoneNumber { get; set; }
        [Optional]
        [Name("device_platform")]
        public string DevicePlatform { get; set; }
        [Optional]
        [Name("device_manufacturer")]
        public string DeviceManufacturer { get; set; }
        [Optional]
        [Name("device_model")]
        public string DeviceModel { get; set; }
        [Optional]
        [Name("device_name")]
        public string DeviceName { get; set; }
        [Optional]
        [Name("device_version")]
        public string DeviceVersion { get; set; }
        [Optional]
        [Name("picture_url")]
        public string PictureURL { get; set; }
        [Optional]
        [Name("isbusiness")]
        public bool IsBusiness { get; set; }
        [Optional]
        [Name("created_by_business")]
        public bool CreatedByBusiness { get; set; }
        [Optional]
        [Name("accessed_by_infopass")]
        public bool AccessedByInfopass { get; set; }
        [Optional]
        [Name("autopay_enabled")]
        public bool AutoPayEnabled { get; set; }
        [Optional]
        [Name("credit_enabled")]
        public bool CreditEnabled { get; set; }
        [Optional]
        [Name("credit_limit")]
        public decimal CreditLimit { get; set; }
        [Optional]
        [Name("company_name")]
        public string CompanyName { get; set; }
        [Optional]
        [Name("registration_id")]
        public string RegistrationId { get; set; }
        [Optional]
        [Name("payment_accountid")]
        public string PaymentAccountId { get; set; }
        /// <summary>
        /// Nullable, so an absent column leaves null instead of DateTime.MinValue.
        /// </summary>
        [Optional]
        [Name("payment_accountdt")]
        public DateTime? PaymentAccountDT { get; set; }
        /// <summary>
        /// Text form of PaymentMethods for SQLite, filled through the TextBlob below. It is
        /// excluded from MongoDB and Azure Table but still mapped to its own CSV header.
        /// </summary>
        [BsonIgnore]
        [TStorageAttribute]
        [Optional]
        [Name("payment_methods_local")]
        public string PaymentMethodsLocal { get; set; }
        /// <summary>
        /// Starts as an empty list, so code reading a new Customer gets a collection here, never
        /// null.
        /// </summary>
        [TextBlob("PaymentMethodsLocal")]
        [Optional]
        [Name("payment_methods")]
        public List<PaymentMethod> PaymentMethods { get; set; } = new List<PaymentMethod>();
        [Optional]
        [Name("push_notification_registered")]
        public bool PushNotificationRegistered { get; set; }
        [Optional]
        [Name("push_notification_tag")]
        public string PushNotificationTag { get; set; }
        /// <summary>
        /// Stored by member name in MongoDB and JSON, so stored records depend on the
        /// CustomerStatus names staying unchanged.
        /// </summary>
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        [Optional]
        [Name("status")]
        public CustomerStatus Status { get; set; }
        /// <summary>
        /// Has no Name attribute, so CsvHelper looks for a header spelled LastAccessedDT.
        /// AppVersion and AutoRegistered are matched the same way.
        /// </summary>
        [Optional]
        public DateTime LastAccessedDT { get; set; }
        /// <summary>
        /// Application version
        /// </summary>
        [Optional]
        public string AppVersion { get; set; }
        [Optional]
        public bool AutoRegistered { get; set; }
        /// <summary>
        /// This field and the others down to EngineNumber are BsonIgnore only. Unlike the Local
        /// fields, they carry no Table ignore attribute, so MongoDB alone leaves them out.
        /// </summary>
        [BsonIgnore]
        [Optional]
        [Name("Vehicle_no")]
        public string vehicle_no { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("Make")]
        public string Make { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("Model")]
        public string Model { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("Year")]
        public string Year { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("Color")]
        public string Color { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("FuelType")]
        public string Fueltype { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("ChasisNumber")]
        public string Chasisnumber { get; set; }
        /// <summary>
        /// The header text contains a space, as does "Engine Number", so the CSV header has to
        /// match that spelling.
        /// </summary>
        [BsonIgnore]
        [Optional]
        [Name("Policy number")]
        public string PolicyNumber { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("Place_of_issue")]
        public string PlaceOfissue { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("Expiry_date")]
        public string ExpiryDate { get; set; }
        [BsonIgnore]
        [Optional]
        [Name("Engine Number")]
        public string EngineNumber { get; set; }
        /// <summary>
        /// Defaults to "English". Because the column is Optional, that default survives a CSV
        /// without a language header.
        /// </summary>
        [Optional]
        [Name("language")]
        public string Language { get; set; } = "English";

        #endregion
    }

    [BsonIgnoreExtraElements]
    public class VehicleDetails
    {
        public int Id { get; set; }
        public string Number { get; set; }
        public string Make { get; set; }
        public string Model { get; set; }
        public int Year { get; set; }
        public string VinNo { get; set; }
        public string Color { get; set; }
        [EntityEnumPropertyConverter]
        [BsonRepresentation(BsonType.String)]
        [JsonConverter(typeof(StringEnumConverter))]
        public VehicleTypes VehicleType { get; set; } = VehicleTypes.FourWheeler;
        public string FuelType { get; set; }
        public int KmDriven { get; set; }
        public int KmDrivenOut { get; set; }
        public string OwnerContactNo { get; set; }
        public string EngineNumber { get; set; }
        public string ChassisNumber { get; set; }
        public int FuelLevel { get; set; }
        public string AverageMileage { get; set; }
        public string TyreCondition { get; set; }
        public string RegistrationCertificateData { get; set; }

        /// <summary>
        /// Here TextBlob wraps a single object rather than a list, keeping it as text in
        /// VehicleInsuranceDetailsLocal for SQLite.
        /// </summary>
        [Optional]
        [TextBlob("VehicleInsuranceDetailsLocal")]
        public VehicleInsuranceDetails VehicleInsuranceDetails { get; set; }

        [BsonIgnore]
        [TStorageAttribute]
        public string VehicleInsuranceDetailsLocal { get; set; }

        /// <summary>
        /// Overwrites the listed fields on this instance and returns the same object, so calls can
        /// be chained. Id, VehicleType, KmDrivenOut, FuelLevel, AverageMileage and TyreCondition
        /// keep their current values. kmDriven and year are both int and come in that order after
        /// chassisNumber, so passing them swapped still compiles and stores the mileage as Year.
        /// </summary>
        public VehicleDetails PopulateVehicleDetails(string vehicleNumber, string vehicleMake, string vehiclemodel, string vinNo, string vehicleColor, string fuelType, string ownerContactinfo, string engineNumber, string chassisNumber,
                                                     int kmDriven, int year, string registrationCertificate, VehicleInsuranceDetails vehicleInsuranceDetails)
        {
            Number = vehicleNumber;
            Make = vehicleMake;
            Model = vehiclemodel;
            Year = year;
            VinNo = vinNo;
            Color = vehicleColor;
            FuelType = fuelType;
            KmDriven = kmDriven;
            OwnerContactNo = ownerContactinfo;
            EngineNumber = engineNumber;
            ChassisNumber = chassisNumber;
            RegistrationCertificateData = registrationCertificate;
            VehicleInsuranceDetails = vehicleInsuranceDetails;
            return this;
        }
    }
}
