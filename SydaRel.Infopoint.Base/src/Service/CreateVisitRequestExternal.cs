/*
 * Visit creation request from an outside caller, plus a response that wraps the resulting customer
 * visit. Defaults fill in the fields a caller leaves out.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CreateVisitRequestExternal
    {
        public bool ValidatePrice { get; set; }
        public string BusinessId { get; set; }
        public string CustomerId { get; set; }
        public string BranchId { get; set; }
        public string BookingRef { get; set; }
        public bool SaveVisit { get; set; }
        /// <summary>
        /// IncludeFees defaults to true and PaymentMethod to Card, so omitting them gives those
        /// values rather than false or the enum's zero value.
        /// </summary>
        public bool IncludeFees { get; set; } = true;
        /// <summary>
        /// ServiceItems and ShippingAddress start as empty instances, so code reading a new request
        /// needs no null check on them.
        /// </summary>
        public List<ServiceItem> ServiceItems { get; set; } = new List<ServiceItem>();
        public ShippingAddress ShippingAddress { get; set; } = new ShippingAddress();
        public PaymentMethodTypes PaymentMethod { get; set; } = PaymentMethodTypes.Card;
        
    }

    public class CreateVisitResponseExternal
    {
        public CustomerVisit CustomerVisit { get; set; }
    }
}
