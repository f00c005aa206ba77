/*
 * Sends a customer visit for confirmation, alongside a DataChanged flag that defaults to false.
 */
#region"USING DIRECTIVES".

using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class ConfirmVisitRequest
    {
        public bool DataChanged { get; set; }

        public CustomerVisit Visit { get; set; }
    }
}
