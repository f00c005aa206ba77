using SydaRel.Infopoint.Base.Struct;

namespace SydaRel.Infopoint.Base.Service
{
    /// <summary>
    /// Makes a customer of the walk-in whose visit was just paid, from the details taken at the
    /// counter.
    /// </summary>
    public class AnonymousCustomerRequest
    {
        public CustomerVisit CustomerVisit { get; set; }
        public string EmailId { get; set; }
        public string CustomerName { get; set; }
        public string MobileNumber { get; set; }
        public AddressDetails AddressDetails { get; set; }
        public VehicleDetails VehicleDetail { get; set; }
        public string EnterpriseId { get; set; }
    }
}
