/*
 * Returns check-ins as customer passes in PassList, which starts null until assigned.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CheckInsResponse
    {
        public List<CustomerPass> PassList { get; set; }
    }
}
