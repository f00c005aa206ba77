/*
 * Carries one branch location for a business together with a Delete flag, and the response returns
 * the business entity.
 */
#region"USING DIRECTIVES".

using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class BranchRequest
    {
        public string BusinessId { get; set; }
        public BranchLocation Branch { get; set; }
        public bool Delete { get; set; }
    }

    public class BranchResponse
    {
        public BusinessEntity Business { get; set; }
    }
}
