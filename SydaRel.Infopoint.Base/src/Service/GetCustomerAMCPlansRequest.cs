/*
 * Looks up a customer's AMC plans by business id, pass id and vehicle number.
 */
#region "USING DIRECTIVES"


#endregion

namespace SydaRel.Infopoint.Base.Service
{
    public class GetCustomerAMCPlansRequest
    {
        public string BusinessId { get; set; }

        public string PassId { get; set; }

        public string VehicleNumber { get; set; }
    }

}
