// Stand-in for the app's backend server: signing up a new business (/Business/ValidateRegistration,
// /Business/RegisterBusiness), as BusinessSetupPageViewModel, BranchSetupPageViewModel and
// UserSetupPageViewModel call them.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Registration of a business with its first branch and its owner. The new business gets no
    /// trial, no subscription and no modules: a platform admin grants those.
    /// </summary>
    public sealed class RegistrationRoutes
    {
        private const string GstinCharacters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private static readonly Regex GstinPattern = new Regex(@"^\d{2}[A-Z]{5}\d{4}[A-Z][1-9A-Z]Z[0-9A-Z]$");

        private readonly ServerContext _context;

        public RegistrationRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            // Both are called before the new owner has a session, with the app's own token.
            routes.MapService(_context, "/Business/ValidateRegistration", RouteAccess.SessionOrApp, ValidateRegistration);
            routes.MapService(_context, "/Business/RegisterBusiness", RouteAccess.SessionOrApp, RegisterBusiness);
        }

        /// <summary>
        /// Checks a registration id: an Indian GSTIN (GSTIN true) by its pattern and check
        /// character, any other id by its length (a US tax id has 9 digits, a UAE one 15); and
        /// that no business is registered with it yet. The stand-in knows no tax registry, so the
        /// company's name, website and logo are not filled in.
        /// </summary>
        private ServiceReply ValidateRegistration(ServiceCall call)
        {
            var request = call.DataAs<ValidateRegistrationRequest>() ?? new ValidateRegistrationRequest();
            var registrationId = (request.RegistrationId ?? string.Empty).Trim().ToUpperInvariant();
            var response = new ValidateRegistrationResponse();
            if (registrationId.Length == 0)
            {
                response.Message = "Enter the registration id.";
            }
            else if (request.GSTIN && !IsGstinValid(registrationId))
            {
                response.MessageId = "UnableToValidateGST";
            }
            else if (!request.GSTIN && !(Regex.IsMatch(registrationId, @"^\d{9}$") || Regex.IsMatch(registrationId, @"^\d{15}$")))
            {
                response.Message = $"{registrationId} is not a tax id (9 digits in the USA, 15 in the UAE).";
            }
            else if (RegisteredBusinessWith(registrationId) != null)
            {
                response.MessageId = "BusinessRegistered";
            }
            else
            {
                response.Valid = true;
            }

            return ServiceReply.Ok(response);
        }

        /// <summary>
        /// Creates the business (with the branches it brings), and its owner as the business's
        /// first user, then answers as a login of that owner would (a session token, the business,
        /// its branch's starting data). Refused when the owner has no login id (the mobile number
        /// or e-mail the owner signs in with), when that login id or the registration id is taken,
        /// or when the business has no name or no branch.
        /// </summary>
        private ServiceReply RegisterBusiness(ServiceCall call)
        {
            var request = call.DataAs<RegisterBusinessRequest>();
            if (request == null || !string.Equals(request.Secret, _context.Secret, StringComparison.Ordinal))
            {
                return ServiceReply.Refuse("This app is not allowed to register businesses on this server.");
            }

            var business = request.Business;
            var user = request.User;
            if (business == null || string.IsNullOrWhiteSpace(business.CompanyName))
            {
                return ServiceReply.Refuse("Enter the name of the business.");
            }

            if (business.BranchLocations == null || business.BranchLocations.Count == 0)
            {
                return ServiceReply.Refuse("The business needs its first branch.");
            }

            if (user == null)
            {
                return ServiceReply.Refuse("The business needs its owner.");
            }

            var byEmail = user.LogInWith == LoginTypes.Email || user.LogInWith == LoginTypes.Email;
            var loginId = byEmail ? user.EmailId?.Trim() : user.MobileNumber?.Trim();
            if (string.IsNullOrWhiteSpace(loginId) || string.IsNullOrWhiteSpace(user.Id))
            {
                return ServiceReply.Refuse(byEmail
                    ? "Enter the owner's e-mail address: the owner logs in with it."
                    : "Enter the owner's mobile number (contact phone): the owner logs in with it.");
            }

            var branches = business.BranchLocations;
            var ownerBranch = branches.FirstOrDefault(b => b.BranchId == user.BranchId) ?? branches[0];
            var countryCode = string.IsNullOrEmpty(user.CountryCode) ? ownerBranch.CountryCode : user.CountryCode;
            var registrationId = (business.RegistrationId ?? string.Empty).Trim().ToUpperInvariant();
            var now = DateTime.UtcNow;
            var businessId = "business-" + Guid.NewGuid().ToString("N");
            business.Id = businessId;
            business.BusinessId = businessId;
            business.Collection = nameof(BusinessEntity);
            business.RegistrationId = registrationId;
            business.CreatedDT = now;
            business.SignUpDate = now;
            business.LastModifiedDT = now;
            business.LastModifiedUser = user.Id;
            // The owner logs in again later by mobile number or e-mail and a one-time code (the
            // login page asks for the code only when the business uses OTP); the access token the
            // app asked for is the session answered below.
            business.AuthMode = AuthModes.OTP;
            // The licence is the platform admin's to grant (Business/UpdateBusinessConfigByAdmin).
            business.TrialEndDate = default;
            business.SubscriptionDate = default;
            business.SubscriptionEndDate = default;
            business.EnabledModules = new List<AppModule>();
            business.Live = false;
            business.Locked = false;
            business.IsDeleteRequested = false;
            business.Loyalty = false;
            business.MaximumAllowedBranches = branches.Count;
            business.FeeMethods = new[] { PaymentMethodTypes.Cash, PaymentMethodTypes.Card, PaymentMethodTypes.Online }
                .Select(method => new FeeMethod { PaymentMethod = method, Type = FeeTypes.Free, Country = ownerBranch.Country })
                .ToList();
            // An enterprise takes in its businesses and names its admins on the server, not at sign-up.
            business.EnterpriseId = null;
            business.ReferredCode = request.ReferenceCode;
            business.ReferralCode = NewReferralCode();

            foreach (var branch in branches)
            {
                branch.Status = BranchStatus.Active;
                if (string.IsNullOrEmpty(branch.CountryCode))
                {
                    branch.CountryCode = countryCode;
                }
            }

            user.BusinessId = businessId;
            user.CompanyName = business.CompanyName;
            user.BranchId = ownerBranch.BranchId;
            user.CountryCode = countryCode;
            user.Collection = nameof(UserProfile);
            user.Active = true;
            user.CreatedDT = now;
            user.LastModifiedDT = now;
            user.LastModifiedUser = user.Id;
            // Whoever signs up owns the business; a platform or enterprise role is never given this way.
            // The owner holds the product rights, as the app's own sign-up page gives its first user
            // (UserSetupPageViewModel: a business admin, whose role carries them).
            if (user.Role == UserRoles.GlobalAdmin)
            {
                user.Role = UserRoles.Owner;
                user.CanAddProduct = user.CanEditProduct = user.CanDeleteProduct = true;
            }

            user.IsEnterpriseAdmin = false;
            user.EnterpriseId = null;

            var businessDocument = (JObject)Json.FromTyped(business);
            _context.GiveBranchesQRCodes(businessDocument);
            var userDocument = (JObject)Json.FromTyped(user);
            // The checks and the inserts in one step, so two sign-ups at once cannot both take
            // the same login id or registration id.
            var refusal = _context.Store.Atomically(() =>
            {
                if (LoginIdTaken(user, loginId, byEmail, countryCode))
                {
                    return $"An account is already registered for {loginId}.";
                }

                if (registrationId.Length > 0 && RegisteredBusinessWith(registrationId) != null)
                {
                    return $"A business is already registered with {registrationId}.";
                }

                _context.Store.Upsert(nameof(BusinessEntity), businessDocument);
                _context.Store.Upsert(nameof(UserProfile), userDocument);
                return null;
            });
            if (refusal != null)
            {
                return ServiceReply.Refuse(refusal);
            }

            _context.Log($"registered business {businessId} ({business.CompanyName}) with owner {user.Id} ({loginId})");

            return _context.LoginReply(call, userDocument, null, null);
        }

        /// <summary>
        /// True when another user already signs in with this mobile number (with or without the
        /// country code) or e-mail, or has this user id.
        /// </summary>
        private bool LoginIdTaken(UserProfile user, string loginId, bool byEmail, string countryCode)
        {
            if (_context.Store.FindUser(user.Id) != null)
            {
                return true;
            }

            return (byEmail ? _context.Store.FindUserByEmail(loginId) : _context.Store.FindUserByMobile(loginId, countryCode)) != null;
        }

        private JObject RegisteredBusinessWith(string registrationId)
        {
            return _context.Store.FindAny(nameof(BusinessEntity), b => string.Equals((b.Value<string>("RegistrationId") ?? string.Empty).Trim(), registrationId, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// A GSTIN: state code, PAN, entity number, "Z", and a check character computed from the
        /// first fourteen (each character's value weighted 1 and 2 in turn, the product's base-36
        /// digits summed; the check is what brings the sum to a multiple of 36).
        /// </summary>
        public static bool IsGstinValid(string gstin)
        {
            if (gstin == null || !GstinPattern.IsMatch(gstin))
            {
                return false;
            }

            return gstin[14] == GstinCheckCharacter(gstin.Substring(0, 14));
        }

        public static char GstinCheckCharacter(string firstFourteen)
        {
            var sum = 0;
            for (var index = 0; index < firstFourteen.Length; index++)
            {
                var product = GstinCharacters.IndexOf(firstFourteen[index]) * (index % 2 == 0 ? 1 : 2);
                sum += product / 36 + product % 36;
            }

            return GstinCharacters[(36 - sum % 36) % 36];
        }

        private static string NewReferralCode()
        {
            const string characters = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            return new string(Enumerable.Range(0, 8).Select(_ => characters[RandomNumberGenerator.GetInt32(characters.Length)]).ToArray());
        }
    }
}
