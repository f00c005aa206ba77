/*
 * Query for branch statistics between Start and End, scoped by business, branch and messaging id,
 * with a limit on reservation days.
 */
#region"USING DIRECTIVES".

using System;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class BranchStatsRequest
    {
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string MessagingId { get; set; }
        /// <summary>
        /// An int that reads 0 when omitted.
        /// </summary>
        public int ReservationMaxDays { get; set; }
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
}
