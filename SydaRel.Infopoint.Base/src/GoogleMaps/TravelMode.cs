/*
 * Travel modes for map requests; only driving is defined here.
 */
namespace SydaRel.Infopoint.Base.GoogleMaps
{
    public enum TravelMode
    {
        Driving
    }
}
