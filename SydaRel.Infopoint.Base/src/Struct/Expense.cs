/*
 * Records one expense entered at a branch, optionally tied to a job card, with an image and a
 * status.
 */
using System;
using MongoDB.Bson.Serialization.Attributes;

namespace SydaRel.Infopoint.Base.Struct
{
    [BsonIgnoreExtraElements(ignoreExtraElements: true)]
    public class Expense : StorageBase
    {
        public DateTime ExpenseDateUtc { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Amount is an int, so only whole units are stored, unlike the decimal amounts elsewhere.
        /// </summary>
        public int Amount { get; set; }
        public string UserName { get; set; }
        public string BranchId { get; set; }
        public string Category { get; set; }
        public string JobCardId { get; set; }
        public string ExpenseImageData { get; set; }
        /// <summary>
        /// Stored by name in MongoDB, but with no Newtonsoft converter it is written to JSON as its
        /// number.
        /// </summary>
        [EntityEnumPropertyConverter]
        [BsonRepresentation(MongoDB.Bson.BsonType.String)]
        public ExpenseStatus Status { get; set; }
        public string CreatedByUserId { get; set; }
    }
}
