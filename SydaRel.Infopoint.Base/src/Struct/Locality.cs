/*
 * Groups customer counts by tier level under a locality name; Tiers has no initializer and is null
 * until assigned.
 */
using System.Collections.Generic;

namespace SydaRel.Infopoint.Base.Struct
{
    public class Locality
    {
        public string Name { get; set; }
        public List<LocalityTier> Tiers { get; set; }
    }

    public class LocalityTier
    {
        public string Level { get; set; }
        public long CustomerCount { get; set; }

    }
}
