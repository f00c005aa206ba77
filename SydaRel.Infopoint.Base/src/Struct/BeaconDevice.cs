namespace SydaRel.Infopoint.Base.Struct
{
    /// <summary>
    /// One beacon as listed in BranchLocation.Beacons.
    /// </summary>
    public class BeaconDevice
    {
        public int Major { get; set; }

        public int Minor { get; set; }

        public string Uid { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="BeaconDevice"/> is Active.
        /// </summary>
        public bool Active { get; set; }
    }
}
