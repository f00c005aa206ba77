/*
 * Customer enquiry record holding a name, contact details, a description and an image URL.
 * IsCleared starts false on every new enquiry.
 */
using Microsoft.WindowsAzure.Storage.Table;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using SQLiteNetExtensions.Attributes;
using TStorageAttribute = Microsoft.WindowsAzure.Storage.Table.IgnorePropertyAttribute;

namespace SydaRel.Infopoint.Base.Struct
{
    public class CustomerEnquiry : StorageBase
    {
        public string Name { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public bool IsCleared { get; set; }
    }
}
