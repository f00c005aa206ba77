/*
 * Reports whether the check-in happened, alongside the business entity and the customer pass and
 * visit involved.
 */
#region"USING DIRECTIVES".

using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerCheckInResponse
    {
        public bool CheckedIn { get; set; }
        public BusinessEntity Business { get; set; }
        public CustomerPass Pass { get; set; }
        public CustomerVisit Visit { get; set; }
    }
}
