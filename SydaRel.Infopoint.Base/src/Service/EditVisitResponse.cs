/*
 * Returns the visit and pass after an edit, with IsSuccess false unless set.
 */
#region"USING DIRECTIVES".

using Newtonsoft.Json;
using SydaRel.Infopoint.Base.Struct;

#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class EditVisitResponse
    {
        public CustomerVisit Visit { get; set; }
        public CustomerPass CustomerPass { get; set; }
        public bool IsSuccess { get; set; }
    }

}
