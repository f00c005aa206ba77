/*
 * Returns a single customer visit after confirmation, null when not set.
 */
#region"USING DIRECTIVES".

using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class ConfirmVisitResponse
    {
        public CustomerVisit Visit { get; set; }
    }
}
