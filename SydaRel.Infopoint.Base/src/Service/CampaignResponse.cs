/*
 * Returns a list of campaigns, which stays null unless set.
 */
using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    public class CampaignResponse
    {
        public List<Campaign> Campaigns { get; set; }
    }
}
