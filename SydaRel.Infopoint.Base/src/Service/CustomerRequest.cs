/*
 * Customer payload carrying a Delete flag, points ratios, tier settings, business and customer
 * ids, the customer record, vehicle details, image data and search text. The response returns a
 * customer id, an existence flag, passes and the business entity.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerRequest
    {
        public bool Delete { get; set; }
        /// <summary>
        /// Both ratios are decimals and read 0 when omitted.
        /// </summary>
        public decimal PointsEarnRatio { get; set; }
        public decimal PointsRedemptionRatio { get; set; }
        public string TierLevel { get; set; }
        public string TierName { get; set; }
        public string TierCardColor { get; set; }
        public string BusinessId { get; set; }
        public string CustomerId { get; set; }
        /// <summary>
        /// Customer and CustomerId arrive side by side, and nothing in this type keeps them in
        /// step.
        /// </summary>
        public Customer  Customer { get; set; }
        public List<VehicleDetails> VehicleDetails { get; set; }
        public string ImageData { get; set; }
        public string SearchText { get; set; }
    }
    public class CustomerResponse
    {
        public string CustomerId { get; set; }
        public bool IfCustomerExists { get; set; }
        public List<CustomerPass> Passes { get; set; }
        public BusinessEntity BusinessEntity { get; set; }
    }
}
