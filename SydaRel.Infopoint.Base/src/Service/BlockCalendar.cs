/*
 * Carries blocked timeframes for a branch and for a user in one calendar request, and the response
 * returns a business entity and a user profile.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class BlockCalendarRequest
    {
        public string BranchId { get; set; }
        public string BusinessId { get; set; }
        public string UserId { get; set; }
        public List<Timeframe> BranchBlockedTimes { get; set; }
        public List<Timeframe> UserBlockedTimes { get; set; }
    }

    public class BlockedCalendarResponse
    {
       /// <summary>
       /// These two members are public fields, not properties; Newtonsoft.Json serializes public
       /// fields by default, so they still appear in the JSON.
       /// </summary>
       public BusinessEntity Business;
       public UserProfile User;
    }
}
