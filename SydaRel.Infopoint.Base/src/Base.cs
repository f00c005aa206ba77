/*
 * Defines the typed request and response envelopes exchanged with the service, a key/value row
 * type for a local SQLite store, and a helper that moves enum properties of table entities to and
 * from strings. The helper only touches properties carrying EntityEnumPropertyConverterAttribute,
 * matched by property name in both directions.
 */
using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using WA = Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using SQLite;


namespace SydaRel.Infopoint.Base
{
    public class ServiceRequest<T>
    {
        public string AppVersion { get; set; }
        public string UserId { get; set; }
        public string Username { get; set; }
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public bool BusinessLive { get; set; }

        public string SidecarId { get; set; }
        public string TerminalId { get; set; }

        public bool Notifications { get; set; }
        public T Data { get; set; }

        /// <summary>
        /// The operation travels in JSON as the enum member name, so renaming a MethodOperations
        /// member changes what is sent and read.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public MethodOperations Operation { get; set; }

        public string OperationType { get; set; }
        /// <summary>
        /// Takes the sender's local clock when the object is constructed; a JSON value for the
        /// field overwrites it on deserialization.
        /// </summary>
        public DateTime CurrentLocalDT { get; set; } = DateTime.Now;

        public string DevicePlatform { get; set; }
        public string DeviceManufacturer { get; set; }
        public string DeviceModel { get; set; }
        public string DeviceName { get; set; }
        public string DeviceVersion { get; set; }

        public string PushNotificationTag { get; set; }
        public string QueryId { get; set; }
        public List<string> QueryParameters { get; set; }
        public PositionMinMax CurrentPositionMinMax { get; set; }
        public string VisitStatus { get; set; }
    }

    public class ServiceResponse<T>
    {
        public T Data { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public AppConfig AppConfiguration { get; set; }
        public Dictionary<string, List<MessageData>> Messages { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class EntityEnumPropertyConverterAttribute : Attribute
    {
    }

    public class EntityEnumPropertyConverter
    {
        /// <summary>
        /// Reflects over the runtime type, so properties of derived classes count, but objects held
        /// in properties are not visited. Each value is stored as its ToString(), the enum name, or
        /// null; Add throws if results already has a key with that property name.
        /// </summary>
        public static void Serialize<TEntity>(TEntity entity, IDictionary<string, EntityProperty> results) => entity.GetType().GetProperties().Where(x => x.GetCustomAttributes(typeof(EntityEnumPropertyConverterAttribute), false).Count() > 0).ToList().ForEach(x => results.Add(x.Name, new EntityProperty(x.GetValue(entity) != null ? x.GetValue(entity).ToString() : null)));
        /// <summary>
        /// Each marked property needs an entry under its own name holding an enum name or number
        /// string; a missing entry or a null StringValue throws instead of leaving the default.
        /// </summary>
        public static void Deserialize<TEntity>(TEntity entity, IDictionary<string, EntityProperty> properties) => entity.GetType().GetProperties().Where(x => x.GetCustomAttributes(typeof(EntityEnumPropertyConverterAttribute), false).Count() > 0).ToList().ForEach(x => x.SetValue(entity,Enum.Parse(x.PropertyType, properties[x.Name].StringValue)));
    }

    public class StorageBaseLocal
    {
        [PrimaryKey]// unique constraint
        public string Id { get; set; }
        public string Data { get; set; }
    }
}
