// Stand-in for Xamarin.Essentials: Geolocation, the position set on the stand-in phone (PhoneSettings.Latitude, Longitude).
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLocationAsync()
        {
            return Task.FromResult(new Location(PhoneSettings.Latitude, PhoneSettings.Longitude));
        }
    }
}
