// Stand-in for the app's backend server: a plain stand-in for the maps geocoding service the app
// calls through GoogleMapsHelper (GET …/maps/api/geocode/json?address=… or ?latlng=…). Nothing
// leaves the machine: a result is computed from the address text itself.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using SydaRel.Infopoint.Base.GoogleMaps;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Geocoding by address and by position. An address is read as comma-separated parts
    /// ("12 MG Road, Bengaluru, Karnataka 560001, India"): a leading house number and street, the
    /// locality, the state, a postal code and a country the service knows. Its position is derived
    /// from the text (the same text always gives the same position, inside the country's bounds
    /// when the country is named). Positions of geocoded addresses are remembered, so a reverse
    /// lookup near one gives that address back.
    /// </summary>
    public sealed class MapsRoutes
    {
        /// <summary>
        /// The route's path; the server hands out its full address in the app's configuration.
        /// </summary>
        public const string GeocodePath = "/maps/api/geocode/json";

        /// <summary>
        /// How close (in degrees) a reverse lookup must be to a geocoded address to find it.
        /// </summary>
        private const double ReverseTolerance = 0.001;

        private static readonly Regex HouseNumberAndStreet = new Regex(@"^(\d+[A-Za-z]?(?:[/-]\d+)?)\s+(.+)$");
        private static readonly Regex TrailingPostalCode = new Regex(@"^(.*?)\s*(\d{5,6}(?:-\d{4})?)$");

        /// <summary>
        /// Countries the service knows: names it accepts, short name, long name, and the bounds
        /// positions are placed in (south, north, west, east).
        /// </summary>
        private static readonly (string[] Names, string ShortName, string LongName, double South, double North, double West, double East)[] Countries =
        {
            (new[] { "india", "in" }, "IN", "India", 8.0, 32.0, 70.0, 88.0),
            (new[] { "usa", "us", "united states", "united states of america" }, "US", "United States", 30.0, 47.0, -120.0, -75.0),
            (new[] { "uae", "ae", "united arab emirates" }, "AE", "United Arab Emirates", 23.0, 25.5, 52.0, 56.0)
        };

        private readonly ServerContext _context;
        private readonly object _gate = new object();
        private readonly List<Result> _geocoded = new List<Result>();

        public MapsRoutes(ServerContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The geocoding address for a server at this URL.
        /// </summary>
        public static string GeocodeAddress(string serverUrl)
        {
            return string.IsNullOrEmpty(serverUrl) ? null : serverUrl.TrimEnd('/') + GeocodePath + "?key=local";
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapGet(GeocodePath, Geocode);
        }

        private async Task Geocode(HttpContext httpContext)
        {
            var address = httpContext.Request.Query["address"].ToString();
            var position = httpContext.Request.Query["latlng"].ToString();
            var result = !string.IsNullOrWhiteSpace(address) ? ByAddress(address)
                : !string.IsNullOrWhiteSpace(position) ? ByPosition(position)
                : new GeocodeResult { Status = "INVALID_REQUEST", Results = new List<Result>() };

            _context.Log($"{GeocodePath} {(string.IsNullOrWhiteSpace(address) ? "latlng=" + position : "address=" + address)} -> {result.Status}");
            httpContext.Response.ContentType = "application/json; charset=utf-8";
            await httpContext.Response.WriteAsync(Json.Write(result));
        }

        /// <summary>
        /// ZERO_RESULTS for text with no letters in it (nothing to find), else one result.
        /// </summary>
        private GeocodeResult ByAddress(string address)
        {
            var parts = address.Split(',').Select(p => Regex.Replace(p.Trim(), @"\s+", " ")).Where(p => p.Length > 0).ToList();
            if (!parts.Any(p => p.Any(char.IsLetter)))
            {
                return new GeocodeResult { Status = "ZERO_RESULTS", Results = new List<Result>() };
            }

            var components = new List<AddressComponent>();
            var country = Countries.FirstOrDefault(c => c.Names.Contains(parts[^1].ToLowerInvariant()));
            if (country.ShortName != null)
            {
                parts.RemoveAt(parts.Count - 1);
            }

            string postalCode = null;
            for (var index = parts.Count - 1; index >= 0 && postalCode == null; index--)
            {
                var match = TrailingPostalCode.Match(parts[index]);
                if (match.Success)
                {
                    postalCode = match.Groups[2].Value;
                    parts[index] = match.Groups[1].Value.Trim();
                }
            }

            parts = parts.Where(p => p.Length > 0).ToList();
            if (parts.Count > 0)
            {
                var street = HouseNumberAndStreet.Match(parts[0]);
                if (street.Success && parts.Count > 1)
                {
                    components.Add(Component(street.Groups[1].Value, "street_number"));
                    components.Add(Component(street.Groups[2].Value, "route"));
                    parts.RemoveAt(0);
                }
                else if (parts.Count > 2)
                {
                    components.Add(Component(parts[0], "route"));
                    parts.RemoveAt(0);
                }
            }

            if (parts.Count >= 2)
            {
                components.Add(Component(parts[^2], "locality", "political"));
                components.Add(Component(parts[^1], "administrative_area_level_1", "political"));
            }
            else if (parts.Count == 1)
            {
                components.Add(Component(parts[0], "locality", "political"));
            }

            if (postalCode != null)
            {
                components.Add(Component(postalCode, "postal_code"));
            }

            if (country.ShortName != null)
            {
                components.Add(new AddressComponent { LongName = country.LongName, ShortName = country.ShortName, Types = new List<string> { "country", "political" } });
            }

            var formatted = string.Join(", ", components.Where(c => c.Types[0] != "street_number").Select(c => c.Types[0] == "route" && components.Any(s => s.Types[0] == "street_number")
                ? components.First(s => s.Types[0] == "street_number").LongName + " " + c.LongName
                : c.LongName));
            var (latitude, longitude) = PositionOf(address, country.ShortName == null ? (-50.0, 60.0, -170.0, 170.0) : (country.South, country.North, country.West, country.East));
            var result = new Result
            {
                AddressComponents = components,
                FormattedAddress = formatted,
                Geometry = new Geometry
                {
                    Location = new Location { Lat = latitude, Lng = longitude },
                    LocationType = components.Any(c => c.Types[0] == "street_number") ? "ROOFTOP" : "APPROXIMATE",
                    Viewport = new Viewport
                    {
                        Northeast = new Northeast { Lat = latitude + 0.01, Lng = longitude + 0.01 },
                        Southwest = new Southwest { Lat = latitude - 0.01, Lng = longitude - 0.01 }
                    }
                }
            };

            lock (_gate)
            {
                _geocoded.RemoveAll(r => r.FormattedAddress == result.FormattedAddress);
                _geocoded.Add(result);
            }

            return new GeocodeResult { Status = "OK", Results = new List<Result> { result } };
        }

        /// <summary>
        /// The geocoded addresses near "lat,lng", nearest first; ZERO_RESULTS when none is near,
        /// INVALID_REQUEST when the text is not a position.
        /// </summary>
        private GeocodeResult ByPosition(string position)
        {
            var numbers = position.Split(',');
            if (numbers.Length != 2
                || !double.TryParse(numbers[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                || !double.TryParse(numbers[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return new GeocodeResult { Status = "INVALID_REQUEST", Results = new List<Result>() };
            }

            List<Result> near;
            lock (_gate)
            {
                near = _geocoded
                    .Select(r => (Result: r, Distance: Math.Max(Math.Abs(r.Geometry.Location.Lat - latitude), Math.Abs(r.Geometry.Location.Lng - longitude))))
                    .Where(r => r.Distance <= ReverseTolerance)
                    .OrderBy(r => r.Distance)
                    .Select(r => r.Result)
                    .ToList();
            }

            return new GeocodeResult { Status = near.Count == 0 ? "ZERO_RESULTS" : "OK", Results = near };
        }

        private static AddressComponent Component(string name, params string[] types)
        {
            return new AddressComponent { LongName = name, ShortName = name, Types = types.ToList() };
        }

        /// <summary>
        /// A position inside the bounds, fixed by the address text (case and spacing ignored).
        /// </summary>
        private static (double Latitude, double Longitude) PositionOf(string address, (double South, double North, double West, double East) bounds)
        {
            var normalized = Regex.Replace(address.Trim().ToLowerInvariant(), @"\s+", " ");
            var hash = SHA256.HashData(Encoding.UTF8.GetBytes(normalized));
            var first = BitConverter.ToUInt32(hash, 0) / (double)uint.MaxValue;
            var second = BitConverter.ToUInt32(hash, 4) / (double)uint.MaxValue;

            return (Math.Round(bounds.South + first * (bounds.North - bounds.South), 6), Math.Round(bounds.West + second * (bounds.East - bounds.West), 6));
        }
    }
}
