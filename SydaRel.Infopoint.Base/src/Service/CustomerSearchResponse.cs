/*
 * Results come back as customer passes in PassList, which starts null.
 */
#region"USING DIRECTIVES".

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class CustomerSearchResponse
    {
        public List<CustomerPass> PassList { get; set; }
    }
}
