#region "USING DIRECTIVES"

using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// An AMC plan to store, new or changed.
    /// </summary>
    public class AMCPlanSaveRequest
    {
        public bool IsNewAMCPlan { get; set; }

        public AMCPlan AMCPlan { get; set; }
    }

}
