// Stand-in for the app's backend server: the Account routes the start, login and dashboard call
// (/Account/Login, /Account/CreateLoginActivity, /Account/UpdateLoginActivity, /Account/GetStats).

using System;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base;
using SydaRel.Infopoint.Base.Service;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Login and the calls around it, as LoginPageViewModel, LaunchPage, ViewModelBase and the
    /// business and branch pickers make them.
    /// </summary>
    public sealed class AccountRoutes
    {
        private readonly ServerContext _context;

        public AccountRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            // LoginPage posts with the token the app builds before login; LaunchPage's renewal
            // posts with the session token it saved.
            routes.MapService(_context, "/Account/Login", RouteAccess.SessionOrApp, Login);
            routes.MapService(_context, "/Account/CreateLoginActivity", RouteAccess.Session, CreateLoginActivity);
            routes.MapService(_context, "/Account/UpdateLoginActivity", RouteAccess.Session, UpdateLoginActivity);
            routes.MapService(_context, "/Account/GetStats", RouteAccess.Session, GetStats);
        }

        /// <summary>
        /// Three kinds of login arrive here:
        /// renewal (LaunchPage: Operation Create, LoginId = the user's id, Token = the saved
        /// session token); POS (POSLogin, POSId within the paired business; the app compares the
        /// PIN the user types with LoginResponse.OTP); and mobile number or e-mail (a random
        /// one-time password is sent and returned in LoginResponse.OTP, which the app compares
        /// with what the user types; social sign-in sends OTP false and gets none).
        /// </summary>
        private ServiceReply Login(ServiceCall call)
        {
            var request = call.DataAs<LoginRequest>();
            if (request == null)
            {
                return ServiceReply.Refuse("The login request is empty.");
            }

            if (!string.Equals(request.Secret, _context.Secret, StringComparison.Ordinal))
            {
                return ServiceReply.Refuse("This app is not allowed to log in to this server.");
            }

            // LoggedInWith travels as a LoginTypes name; it is echoed back as sent, because the
            // app sends the saved value again when it renews the session.
            var loggedInWith = call.Data?["LoggedInWith"]?.DeepClone();

            if (!string.IsNullOrEmpty(request.Token))
            {
                var tokenUserId = _context.Tokens.ValidateSessionToken(request.Token);
                if (tokenUserId == null || tokenUserId != request.LoginId || tokenUserId != call.SessionUserId)
                {
                    return ServiceReply.Refuse("Your session has expired. Please log in again.");
                }

                return _context.LoginReply(call, _context.Store.FindUser(tokenUserId), loggedInWith, null);
            }

            if (request.POSLogin)
            {
                var posUser = _context.Store.InBusiness(nameof(UserProfile), request.BusinessId)
                    .FirstOrDefault(u => !string.IsNullOrEmpty(request.POSId) && string.Equals(u.Value<string>("POSId"), request.POSId.Trim(), StringComparison.OrdinalIgnoreCase));
                if (posUser == null)
                {
                    return ServiceReply.Refuse($"No user has the POS id {request.POSId} in this business.");
                }

                var pin = posUser.Value<string>("POSPin");
                if (string.IsNullOrEmpty(pin))
                {
                    return ServiceReply.Refuse("No PIN is set for this POS id. Ask your administrator to set one.");
                }

                return _context.LoginReply(call, posUser, loggedInWith, pin);
            }

            var loginId = (request.LoginId ?? string.Empty).Trim();
            JObject user;
            if (loginId.Contains('@'))
            {
                user = _context.Store.FindUserByEmail(loginId);
            }
            else
            {
                user = _context.Store.FindUserByMobile(loginId, request.CountryCode);
            }

            if (user == null)
            {
                // NotRegistered with no User: the app offers to register a business.
                var notRegistered = (JObject)Json.FromTyped(new LoginResponse { NotRegistered = true, AppConfiguration = _context.AppConfiguration() });
                notRegistered["LoggedInWith"] = loggedInWith;
                return ServiceReply.Refuse($"No account is registered for {loginId}.", notRegistered);
            }

            string oneTimePassword = null;
            if (request.OTP && UsesOneTimePassword(user))
            {
                oneTimePassword = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                var text = $"{oneTimePassword} is your {request.OTPSender ?? "Infopoint"} login code. It is valid for 10 minutes.";
                if (loginId.Contains('@'))
                {
                    _context.Outside.SendEmail(user.Value<string>("EmailId"), text);
                }
                else
                {
                    _context.Outside.SendSms((user.Value<string>("CountryCode") ?? string.Empty) + user.Value<string>("MobileNumber"), text);
                }
            }

            return _context.LoginReply(call, user, loggedInWith, oneTimePassword);
        }

        /// <summary>
        /// A platform or enterprise admin always gets a code; a branch user when the business
        /// logs in by one-time password.
        /// </summary>
        private bool UsesOneTimePassword(JObject user)
        {
            var profile = Json.ToTyped<UserProfile>(user);
            if (_context.Store.IsAdmin(profile.Id) || profile.IsEnterpriseAdmin)
            {
                return true;
            }

            var business = Json.ToTyped<BusinessEntity>(_context.Business(profile.BusinessId));
            return business == null || business.AuthMode == AuthModes.OTP;
        }

        /// <summary>
        /// Records the start of a session (how it was opened, the device) and answers its id.
        /// </summary>
        private ServiceReply CreateLoginActivity(ServiceCall call)
        {
            var request = call.DataAs<LoginActivityRequest>() ?? new LoginActivityRequest();
            var user = Json.ToTyped<UserProfile>(_context.SessionUser(call));
            var businessId = string.IsNullOrEmpty(call.BusinessId) ? user.BusinessId ?? string.Empty : call.BusinessId;
            var business = Json.ToTyped<BusinessEntity>(_context.Business(businessId));
            var branchId = string.IsNullOrEmpty(call.BranchId) ? user.BranchId : call.BranchId;

            var activity = new LoginActivity
            {
                Id = "la-" + Guid.NewGuid().ToString("N"),
                BusinessId = businessId,
                Collection = nameof(LoginActivity),
                CreatedDT = DateTime.UtcNow,
                LastModifiedDT = DateTime.UtcNow,
                LastModifiedUser = user.Id,
                BusinessName = business?.CompanyName,
                BranchId = branchId,
                BranchName = business?.BranchLocations?.FirstOrDefault(b => b.BranchId == branchId)?.BranchName,
                UserId = user.Id,
                CountryCode = user.CountryCode,
                AcessedByOtp = request.Otp,
                AcessedByPin = request.Pin,
                AutoLogin = request.AutoLogin,
                LoggedInOn = request.LoginTime == default ? DateTime.UtcNow : request.LoginTime,
                DevicePlatform = request.DevicePlatform,
                DeviceManufacturer = request.Manufacturer,
                DeviceModel = request.Model,
                DeviceName = request.DeviceName,
                DeviceVersion = request.DeviceVersion,
                AppVersion = call.AppVersion
            };
            _context.Store.Upsert(nameof(LoginActivity), (JObject)Json.FromTyped(activity));

            return ServiceReply.Ok(new LoginActivityResponse { LoginSessionId = activity.Id });
        }

        /// <summary>
        /// Records the end of the caller's session (logout).
        /// </summary>
        private ServiceReply UpdateLoginActivity(ServiceCall call)
        {
            var request = call.DataAs<LoginActivityRequest>() ?? new LoginActivityRequest();
            return _context.Store.Atomically(() =>
            {
                var document = _context.Store.FindAny(nameof(LoginActivity), d => DataStore.SameId(d.Value<string>("Id"), request.LoginSessionId) && DataStore.SameId(d.Value<string>("UserId"), call.SessionUserId));
                if (document == null)
                {
                    return ServiceReply.Refuse("This login session is not known.");
                }

                document["LoggedOutOn"] = Json.FromTyped(request.LogoutTime == default ? DateTime.UtcNow : request.LogoutTime);
                document["LastModifiedDT"] = Json.FromTyped(DateTime.UtcNow);
                _context.Store.Upsert(nameof(LoginActivity), document);

                return ServiceReply.Ok(new LoginActivityResponse { LoginSessionId = request.LoginSessionId });
            });
        }

        /// <summary>
        /// The dashboard figures of a branch for a period, with the business and the branch's
        /// starting data (products, campaigns, check-ins, reservations, plans, makes and models).
        /// The session token stays valid for every business the caller may use, so no new token is
        /// issued.
        /// </summary>
        private ServiceReply GetStats(ServiceCall call)
        {
            var request = call.DataAs<BranchStatsRequest>() ?? new BranchStatsRequest();
            var businessId = string.IsNullOrEmpty(request.BusinessId) ? call.BusinessId : request.BusinessId;
            var businessDocument = _context.Business(businessId);
            if (businessDocument == null)
            {
                return ServiceReply.Refuse("The business was not found.");
            }

            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var business = Json.ToTyped<BusinessEntity>(businessDocument);
            var today = BranchFigures.Today();
            var start = request.Start == default ? today.Start : Json.ToUtc(request.Start);
            var end = request.End == default ? DateTime.UtcNow : Json.ToUtc(request.End);

            var response = (JObject)Json.FromTyped(new BranchStatsResponse());
            response["Business"] = businessDocument;
            _context.Figures.FillStartingData(response, business, request.BranchId, start, end);

            return ServiceReply.Ok(response);
        }
    }
}
