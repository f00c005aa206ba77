/*
 * Carries the result of a customer payment: one business entity, branch stats and pass, lists of
 * check-ins, reservations and visits, and a booking reference with the paid amount.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// Payment response with refreshed business, stats, pass, check-ins, reservations and visits.
    /// </summary>
    public class CustomerPaymentResponse
    {
        public BusinessEntity BusinessEntity { get; set; }
        public BranchStats Stats { get; set; }
        public CustomerPass Pass { get; set; }
        /// <summary>
        /// Check-ins are held as CustomerPass records, the same type as Pass.
        /// </summary>
        public List<CustomerPass> CheckIns { get; set; }
        public List<Reservation> Reservations { get; set; }
        public List<CustomerVisit> Visits { get; set; }
        public string BookingRef { get; set; }
        public decimal PaidAmount { get; set; }
    }
}
