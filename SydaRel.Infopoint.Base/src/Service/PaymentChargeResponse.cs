/*
 * Charge result with the customer pass, the visits and an Error string, which is null when no
 * error is set.
 */
#region "USING DIRECTIVES"

using System.Collections.Generic;
using SydaRel.Infopoint.Base.Struct;
using Newtonsoft.Json;

#endregion "USING DIRECTIVES"

namespace SydaRel.Infopoint.Base.Service
{
    public class PaymentChargeResponse
    {
        public CustomerPass Pass { get; set; }

        public List<CustomerVisit> Visits { get; set; }

        public string Error { get; set; }
    }
}
