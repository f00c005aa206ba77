namespace SydaRel.Infopoint.Base.Struct.RazorPay
{
    /// <summary>
    /// A bank branch as the IFSC lookup describes it.
    /// </summary>
    public class IFSCData
    {
        public bool Rtgs { get; set; }
        public string Bank { get; set; }
        public string Branch { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string District { get; set; }
        public string State { get; set; }
    }
}
