#region "USING DIRECTIVES"


#endregion

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// Approval of a business's AMC plan by a user.
    /// </summary>
    public class AMCPlanApproveRequest
    {
        public string PlanId { get; set; }

        public string BusinessId { get; set; }

        public string LastModifiedUserId { get; set; }
    }

}
