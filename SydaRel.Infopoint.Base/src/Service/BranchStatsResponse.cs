/*
 * Bundle returned for branch statistics: a token, the business, stats, products, AMC plans, make
 * and model data, campaigns, check-ins and reservations.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class BranchStatsResponse
    {
        public string Token { get; set; }
        public BusinessEntity Business { get; set; }
        public BranchStats Stats { get; set; }
        public List<Product> Products { get; set; }
        /// <summary>
        /// AMCPlans and MakeAndModels are created with the object, so a new response holds empty
        /// values for them; the other lists start null.
        /// </summary>
        public List<AMCPlan> AMCPlans { get; set; } = new List<AMCPlan>();
        public MakeAndModels MakeAndModels { get; set; } = new MakeAndModels();
        public List<Campaign> Campaigns { get; set; }
        public List<CustomerPass> CheckIns { get; set; }
        public List<Reservation> Reservations { get; set; }
    }
}
