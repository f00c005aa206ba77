namespace SydaRel.Infopoint.Base.Struct.Integration
{
    /// <summary>
    /// A named extra that an integrated booking brings with its service.
    /// </summary>
    public class AdditionalServiceData
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
