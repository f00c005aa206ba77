/*
 * Distance bands from nearest to farthest; Unknown is zero, the default.
 */
namespace SydaRel.Infopoint.Base.Struct
{
    public enum Proximity
    {
        Unknown = 0,
        Immediate = 1,
        Near = 2,
        Far = 3
    }
}
