/*
 * Requests an employee report from StartDT to EndDT for a business, branch and user, with a token.
 * Unset dates are DateTime.MinValue.
 */
#region"USING DIRECTIVES"
using System;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class EmployeeReportRequest
    {
        public DateTime StartDT { get; set; }

        public DateTime EndDT { get; set; }

        public string BusinessId { get; set; }

        public string BranchId { get; set; }

        public string UserId { get; set; }

        public string Token { get; set; }
    }
}
