using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;

namespace SydaRel.Infopoint.Base.GoogleMaps
{
    /// <summary>
    /// Calls the geocoding service at the address the server hands out in
    /// ServiceUrlConfig.GoogleMapsApiGeocodeURL (its key already in the address): an address is
    /// sent as "address", a position as "latlng", and the answer is read as a GeocodeResult.
    /// </summary>
    public static class GoogleMapsHelper
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// The matches for an address; null when no geocoding address is configured, the address
        /// is blank or the service does not answer.
        /// </summary>
        public static Task<GeocodeResult> GeocodeAddress(string geocodeUrl, string address)
        {
            if (string.IsNullOrWhiteSpace(address))
            {
                return Task.FromResult<GeocodeResult>(null);
            }

            return GetAsync(geocodeUrl, "address", address.Trim());
        }

        /// <summary>
        /// The addresses at a position; null when no geocoding address is configured or the
        /// service does not answer.
        /// </summary>
        public static Task<GeocodeResult> ReverseGeocode(string geocodeUrl, double latitude, double longitude)
        {
            var position = string.Format(CultureInfo.InvariantCulture, "{0},{1}", latitude, longitude);

            return GetAsync(geocodeUrl, "latlng", position);
        }

        private static async Task<GeocodeResult> GetAsync(string geocodeUrl, string name, string value)
        {
            if (string.IsNullOrWhiteSpace(geocodeUrl))
            {
                return null;
            }

            var separator = geocodeUrl.Contains("?") ? "&" : "?";
            var url = $"{geocodeUrl}{separator}{name}={Uri.EscapeDataString(value)}";
            try
            {
                using (var response = await Client.GetAsync(url).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }

                    var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    return JsonConvert.DeserializeObject<GeocodeResult>(json);
                }
            }
            catch (HttpRequestException)
            {
                return null;
            }
            catch (TaskCanceledException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }
}
