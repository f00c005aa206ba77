/*
 * Sends an edited customer visit together with its customer pass.
 */
#region"USING DIRECTIVES".

using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class EditVisitRequest
    {
        public CustomerVisit Visit { get; set; }
        public CustomerPass CustomerPass { get; set; }
    }
}
