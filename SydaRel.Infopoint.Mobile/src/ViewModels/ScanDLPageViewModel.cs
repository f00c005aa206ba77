/*
 * Turns the text of a scanned driver's licence barcode into a Customer and returns it to the
 * previous page. ProcessDLScan splits the text into lines and maps each line to a customer field
 * by its three-letter prefix. It then normalises the names, builds one address string and, if that
 * string is not blank, geocodes it. A successful geocode replaces the address, state, country and
 * zip code with the geocoder's values and adds locality, county and coordinates. The finished
 * customer goes back through GoBackAsync under the "Customer" key. CommandClosePopup goes back
 * without a result.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels
{
    using SydaRel.Infopoint.Base;
    using SydaRel.Infopoint.Base.GoogleMaps;
    using SydaRel.Infopoint.Base.Struct;
    using SydaRel.Infopoint.Mobile.Core;
    using SydaRel.Infopoint.Mobile.ViewModels.Base;
    using Prism.Commands;
    using Prism.Navigation;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using ZXing;

    public class ScanDLPageViewModel : ViewModelBase
    {
        public DelegateCommand CommandClosePopup { get; set; }

        public ScanDLPageViewModel(INavigationService navigationService, IServiceClient serviceClient, IStorageClient storageClient)
            : base(navigationService, serviceClient, storageClient)
        {
            this.CommandClosePopup = new DelegateCommand(ClosePopup).ObservesCanExecute(() => this.CanNavigate);
        }

        private async void ClosePopup()
        {
            await this.NavigationService.GoBackAsync();
        }

        /// <summary>
        /// Blank or whitespace scan text does nothing, so no navigation happens and the scanner
        /// page stays open.
        /// </summary>
        public async Task ProcessDLScan(ZXing.Result result)
        {
            if (!string.IsNullOrWhiteSpace(result.Text))
            {
                string[] seperator = { "\n" };
                // Each field is on its own line. Every "\r" is removed before the text is split,
                // so no field keeps a trailing one.
                string[] segments = result.Text.Replace("\r", "").Split(seperator, StringSplitOptions.None);

                var customer = new Customer();
                foreach (string segment in segments)
                {
                    // Lines shorter than the three-letter tag are skipped so that Substring(0, 3)
                    // cannot throw.
                    if (segment.Replace("\r", "").Length < 3)
                        continue;

                    // The first three characters select the field. If a tag appears on more than
                    // one line, the last line wins.
                    string sIdentifier = segment.Replace("\r", "").Substring(0, 3);
                    if (sIdentifier == "DCS")
                    {
                        // Replace removes every copy of the tag inside the value, not just the
                        // leading one.
                        customer.LastName = segment.Replace("DCS", "");
                    }
                    if (sIdentifier == "DCT")
                    {
                        customer.FirstName = segment.Replace("DCT", "");
                    }
                    if (sIdentifier == "DCU")
                    {
                        customer.NameSuffix = segment.Replace("DCU", "");
                    }
                    if (sIdentifier == "DBB")
                    {
                        // A date that is not exactly MMddyyyy, for example 0704199, gives
                        // DateTime's default value instead of throwing.
                        customer.Dob = DateTime.TryParseExact(segment.Replace("DBB", ""), "MMddyyyy", CultureInfo.DefaultThreadCurrentCulture, DateTimeStyles.None, out var date) ? date : new DateTime();
                    }
                    if (sIdentifier == "DBC")
                    {
                        // Only the value "1" maps to Male. Any other value, such as "2", "9" or an
                        // empty value, maps to Female.
                        customer.Gender = segment.Replace("DBC", "") == "1" ? "Male" : "Female";
                    }
                    if (sIdentifier == "DAG")
                    {
                        customer.Address = segment.Replace("DAG", "");
                    }
                    if (sIdentifier == "DAH")
                    {
                        customer.AddressLine2 = segment.Replace("DAH", "");
                    }
                    if (sIdentifier == "DAI")
                    {
                        customer.City = segment.Replace("DAI", "");
                    }
                    if (sIdentifier == "DAJ")
                    {
                        customer.State = segment.Replace("DAJ", "");
                    }
                    if (sIdentifier == "DAK")
                    {
                        customer.ZipCode = segment.Replace("DAK", "");
                    }
                    if (sIdentifier == "DCG")
                    {
                        customer.Country = segment.Replace("DCG", "");
                    }
                    if (sIdentifier == "DAQ")
                    {
                        customer.LicenseNumber = segment.Replace("DAQ", "");
                    }
                }

                // Falls back to the current culture when no default thread culture is set, because
                // DefaultThreadCurrentCulture can be null.
                var culture = (CultureInfo.DefaultThreadCurrentCulture ?? CultureInfo.CurrentCulture).TextInfo;

                // The text is lowercased first because ToTitleCase leaves words that are all upper
                // case unchanged. For example, "JOHN" becomes "john" and then "John". A missing
                // name becomes an empty string.
                customer.FirstName = culture.ToTitleCase(customer.FirstName?.Trim().ToLower() ?? string.Empty);
                customer.LastName = culture.ToTitleCase(customer.LastName?.Trim().ToLower() ?? string.Empty);
                // With both names empty, UserName is a single space.
                customer.UserName = customer.FirstName + " " + customer.LastName;

                // Parts are joined with ", ", except the zip code, which follows the state after a
                // space. For example, address "12 OAK ST", city "AUSTIN", state "TX", zip "78701"
                // and country "USA" give "12 OAK ST, AUSTIN, TX 78701, USA". Blank parts are left
                // out.
                var homeLocation = new StringBuilder();
                homeLocation.Append(customer.Address?.Trim() ?? string.Empty);

                if (!string.IsNullOrWhiteSpace(customer.AddressLine2))
                {
                    homeLocation.Append(", " + customer.AddressLine2.Trim());
                }

                if (!string.IsNullOrWhiteSpace(customer.AddressLine3))
                {
                    homeLocation.Append(", " + customer.AddressLine3.Trim());
                }

                if (!string.IsNullOrWhiteSpace(customer.City))
                {
                    homeLocation.Append(", " + customer.City.Trim());
                }

                if (!string.IsNullOrWhiteSpace(customer.State))
                {
                    homeLocation.Append(", " + customer.State.Trim());
                }

                if (!string.IsNullOrWhiteSpace(customer.ZipCode))
                {
                    homeLocation.Append(" " + customer.ZipCode.Trim());
                }

                if (!string.IsNullOrWhiteSpace(customer.Country))
                {
                    homeLocation.Append(", " + customer.Country.Trim());
                }

                // These defaults are what the customer keeps when geocoding is skipped or fails:
                // the scanned state, country and zip code, an empty locality and county, and
                // coordinates of 0,0.
                var locality = string.Empty;
                var county = string.Empty;
                var state = customer.State;
                var country = customer.Country;
                var zipcode = customer.ZipCode;

                var homeLat = 0.0;
                var homeLng = 0.0;

                if (!string.IsNullOrWhiteSpace(homeLocation.ToString()))
                {
                    var geoCode = await GoogleMapsHelper.GeocodeAddress(App.AppConfiguration.ServiceConfig.GoogleMapsApiGeocodeURL, homeLocation.ToString());

                    // The status is compared case-insensitively. A null reply or any other status
                    // keeps the scanned values. Only the first result is used.
                    if (geoCode?.Status?.ToLower() == "ok")
                    {
                        homeLocation.Clear();
                        homeLocation.Append(geoCode.Results[0].FormattedAddress);

                        // For each address type, the first component carrying that type supplies
                        // the value. A type that is absent leaves the default from above in place.
                        if (geoCode.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("locality"))
                        {
                            var localityAdd = geoCode.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("locality"));
                            locality = localityAdd != null ? localityAdd.LongName ?? string.Empty : string.Empty;
                        }
                        if (geoCode.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_1"))
                        {
                            var stateAdd = geoCode.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_1"));
                            state = stateAdd != null ? stateAdd.LongName ?? string.Empty : string.Empty;
                        }
                        if (geoCode.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("administrative_area_level_2"))
                        {
                            var countyAdd = geoCode.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("administrative_area_level_2"));
                            county = countyAdd != null ? countyAdd.LongName ?? string.Empty : string.Empty;
                        }
                        if (geoCode.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("country"))
                        {
                            var countryAdd = geoCode.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("country"));
                            // The country takes the component's ShortName, while every other field
                            // takes LongName. After a successful geocode, Country therefore holds
                            // the short form in place of the scanned value.
                            country = countryAdd != null ? countryAdd.ShortName ?? string.Empty : string.Empty;
                        }
                        if (geoCode.Results[0].AddressComponents.SelectMany(c => c.Types).Contains("postal_code"))
                        {
                            var zipcodeAdd = geoCode.Results[0].AddressComponents.FirstOrDefault(c => c.Types.Contains("postal_code"));
                            zipcode = zipcodeAdd != null ? zipcodeAdd.LongName ?? string.Empty : string.Empty;
                        }

                        homeLat = geoCode.Results[0].Geometry.Location.Lat;
                        homeLng = geoCode.Results[0].Geometry.Location.Lng;
                    }
                }

                // HomeLocation is the geocoder's formatted address on success, and otherwise the
                // joined scanned string.
                customer.HomeLocation = homeLocation.ToString();
                customer.Locality = locality;
                customer.County = county;
                customer.State = state;
                customer.Country = country;
                customer.ZipCode = zipcode;
                customer.Latitude = homeLat;
                customer.Longitude = homeLng;

                await this.NavigationService.GoBackAsync(new NavigationParameters { { "Customer", customer } });
            }
        }
    }
}
