/*
 * Result of a payment booking: the business entity, branch stats, the customer's pass and visit,
 * and lists of check-ins and reservations. Every member starts null until assigned.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class BookPaymentResponse
    {
        public BusinessEntity BusinessEntity { get; set; }
        public BranchStats Stats { get; set; }
        public CustomerPass Pass { get; set; }
        public CustomerVisit Visit { get; set; }
        public List<CustomerPass> CheckIns { get; set; }
        public List<Reservation> Reservations { get; set; }
    }
}
