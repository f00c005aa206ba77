using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// Adds the vehicle taken at check-out to the customer's pass and to the visit.
    /// </summary>
    public class AddVehicleRequest
    {
        public bool IsAutomobile { get; set; }
        public string VisitId { get; set; }
        public string PassId { get; set; }
        public VehicleDetails VehicleDetail { get; set; }
    }
}
