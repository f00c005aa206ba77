#region"USING DIRECTIVES".

using System;

#endregion "USING DIRECTIVES"

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// The all-business jobcard report of an enterprise: its businesses' jobcards of a period, of
    /// one status (every status when empty).
    /// </summary>
    public class AllJobcardsReportRequest
    {
        public string EnterpriseId { get; set; }

        public string EnterpriseCode { get; set; }

        public string Status { get; set; }

        public DateTime StartDT { get; set; }

        public DateTime EndDT { get; set; }

        public string Token { get; set; }
    }
}
