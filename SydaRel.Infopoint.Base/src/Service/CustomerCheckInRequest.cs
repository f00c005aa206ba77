/*
 * Identifies a customer check-in by business, branch, customer, pass, messaging and visit ids,
 * with a Cancel flag that defaults to false.
 */
#region"USING DIRECTIVES".

using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerCheckInRequest
    {
        public string BusinessId { get; set; }
        public string BranchId { get; set; }
        public string CustomerId { get; set; }
        public string PassId { get; set; }
        public string MessagingId { get; set; }
        public string VisitId { get; set; }
        public bool Cancel { get; set; }
    }
}
