/*
 * Campaign operation payload that names the business, branch and campaign, with a status, the
 * campaign body and a Delete flag.
 */
#region"USING DIRECTIVES".

using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CampaignRequest
    {
        public bool Delete { get; set; }
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string CampaignId { get; set; }
        /// <summary>
        /// Status is an enum, so it holds its zero value when not sent.
        /// </summary>
        public CampaignStatus Status { get; set; }
        public Campaign Campaign { get; set; }
    }
}
