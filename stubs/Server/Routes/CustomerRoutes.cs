// Stand-in for the app's backend server: the Customer route the Customers tab calls
// (/Customer/Search).

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Customer reads of the Customers tab.
    /// </summary>
    public sealed class CustomerRoutes
    {
        private readonly ServerContext _context;

        public CustomerRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Customer/Search", RouteAccess.Session, Search);
        }

        /// <summary>
        /// The business's customer passes whose name, e-mail or mobile number holds the search
        /// text (case ignored; a number matches on its digits, with or without the country code),
        /// and for an automobile business also those with a vehicle whose number holds it
        /// (spaces and dashes ignored). Deleted passes are left out; an empty text finds nothing.
        /// </summary>
        private ServiceReply Search(ServiceCall call)
        {
            var request = call.DataAs<CustomerSearchRequest>() ?? new CustomerSearchRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var text = (request.SearchText ?? string.Empty).Trim();
            var passes = new JArray();
            if (text.Length > 0)
            {
                foreach (var document in _context.Store.InBusiness(nameof(CustomerPass), businessId))
                {
                    var pass = Json.ToTyped<CustomerPass>(document);
                    if (!pass.Deleted && Matches(pass, text, request.IsAutomobileBusiness))
                    {
                        passes.Add(document);
                    }
                }
            }

            return ServiceReply.Ok(new JObject { [nameof(CustomerSearchResponse.PassList)] = passes });
        }

        internal static bool Matches(CustomerPass pass, string text, bool automobile)
        {
            if (Contains(pass.UserName, text) || Contains(pass.EmailId, text))
            {
                return true;
            }

            var digits = DataStore.Digits(text);
            if (digits.Length > 0 && digits.Length == text.Replace(" ", string.Empty).TrimStart('+').Length)
            {
                var mobile = DataStore.Digits(pass.MobileNumber);
                var withCountry = DataStore.Digits(pass.CountryCode) + mobile;
                if (mobile.Contains(digits, StringComparison.Ordinal) || withCountry.Contains(digits, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return automobile && (pass.VehicleDetails ?? new List<VehicleDetails>()).Any(v => Contains(Plate(v.Number), Plate(text)));
        }

        private static string Plate(string number)
        {
            return (number ?? string.Empty).Replace(" ", string.Empty).Replace("-", string.Empty);
        }

        private static bool Contains(string value, string text)
        {
            return !string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(text) && value.Contains(text, StringComparison.OrdinalIgnoreCase);
        }
    }
}
