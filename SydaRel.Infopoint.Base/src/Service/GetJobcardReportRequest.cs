/*
 * Requests a job card report for a business and branch between StartDT and EndDT, with a Summary
 * flag and a token.
 */
#region"USING DIRECTIVES".

using System;

#endregion "USING DIRECTIVES"

namespace SydaRel.Infopoint.Base.Service
{
    public class GetJobcardReportRequest
    {
        public string BusinessId { get; set; }

        public string BranchId { get; set; }

        public DateTime StartDT { get; set; }

        public DateTime EndDT { get; set; }

        public bool Summary { get; set; }

        public string Token { get; set; }
    }
}
