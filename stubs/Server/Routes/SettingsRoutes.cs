// Stand-in for the app's backend server: the routes of the Settings screens (the business, its
// branches, its staff users, its customer enquiries), as their view models call them.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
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
    /// Changes a business's own settings. The licence (BusinessLicenceRoutes.LicenceFields) is
    /// never taken from these calls: it stays as stored.
    /// </summary>
    public sealed class SettingsRoutes
    {
        private readonly ServerContext _context;

        public SettingsRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Business/SaveBranch", RouteAccess.Session, SaveBranch);
            routes.MapService(_context, "/Business/DeleteBranch", RouteAccess.Session, DeleteBranch);
            routes.MapService(_context, "/Business/SaveBusiness", RouteAccess.Session, SaveBusiness);
            routes.MapService(_context, "/Business/RequestBusinessDeletion", RouteAccess.Session, RequestBusinessDeletion);
            routes.MapService(_context, "/Business/DeleteBusiness", RouteAccess.Session, DeleteBusiness);
            routes.MapService(_context, "/Account/SaveUser", RouteAccess.Session, SaveUser);
            routes.MapService(_context, "/Account/DeleteUser", RouteAccess.Session, DeleteUser);
            routes.MapGet("/images/{name}", ServePicture);
        }

        #region Branches

        /// <summary>
        /// Replaces the branch with the same id, or adds it as a new branch while the business
        /// has fewer branches than its licence allows. Answers the business as stored.
        /// </summary>
        private ServiceReply SaveBranch(ServiceCall call)
        {
            var request = call.DataAs<BranchRequest>();
            var branch = request?.Branch;
            if (branch == null || string.IsNullOrWhiteSpace(branch.BranchId) || string.IsNullOrWhiteSpace(branch.BranchName))
            {
                return ServiceReply.Refuse("The branch needs its id and its name.");
            }

            return ChangeBusiness(call, request.BusinessId, business =>
            {
                var index = business.BranchLocations.FindIndex(b => b.BranchId == branch.BranchId);
                if (index >= 0)
                {
                    business.BranchLocations[index] = branch;
                    return null;
                }

                if (business.BranchLocations.Count >= business.MaximumAllowedBranches)
                {
                    return $"The business may have {business.MaximumAllowedBranches} branch(es); contact support for more.";
                }

                branch.Status = BranchStatus.Active;
                business.BranchLocations.Add(branch);
                return null;
            }, business => new BranchResponse { Business = business });
        }

        /// <summary>
        /// A platform admin removes a branch; the business keeps at least one.
        /// </summary>
        private ServiceReply DeleteBranch(ServiceCall call)
        {
            if (!_context.Store.IsAdmin(call.SessionUserId))
            {
                return ServiceReply.Refuse("Only a platform admin can delete a branch.");
            }

            var request = call.DataAs<BranchRequest>();
            var branchId = request?.Branch?.BranchId;

            return ChangeBusiness(call, request?.BusinessId, business =>
            {
                if (business.BranchLocations.All(b => b.BranchId != branchId))
                {
                    return "The branch was not found.";
                }

                if (business.BranchLocations.Count == 1)
                {
                    return "The business must keep one branch.";
                }

                business.BranchLocations.RemoveAll(b => b.BranchId == branchId);
                return null;
            }, business => new BranchResponse { Business = business });
        }

        #endregion

        #region Business

        /// <summary>
        /// Saves the business as the app sends it (its profile, tiers, sign-up and birthday
        /// rewards); its branches change only through SaveBranch.
        /// </summary>
        private ServiceReply SaveBusiness(ServiceCall call)
        {
            var changed = call.DataAs<BusinessEntity>();
            if (changed == null || string.IsNullOrWhiteSpace(changed.CompanyName))
            {
                return ServiceReply.Refuse("Enter the name of the business.");
            }

            var businessId = string.IsNullOrEmpty(changed.Id) ? call.BusinessId : changed.Id;

            return ChangeBusiness(call, businessId, business =>
            {
                changed.BranchLocations = business.BranchLocations;
                CopyInto(changed, business);
                return null;
            }, business => business);
        }

        /// <summary>
        /// The owner (or a platform admin) asks for the business to be deleted; the request is
        /// recorded for the platform's staff.
        /// </summary>
        private ServiceReply RequestBusinessDeletion(ServiceCall call)
        {
            var businessId = call.DataAs<string>();
            var user = Json.ToTyped<UserProfile>(_context.SessionUser(call));
            if (!_context.Store.IsAdmin(call.SessionUserId) && user?.Role != UserRoles.Owner)
            {
                return ServiceReply.Refuse("Only the owner can ask for the business to be deleted.");
            }

            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return _context.Store.Atomically(() =>
            {
                var document = _context.Business(businessId);
                if (document == null)
                {
                    return ServiceReply.Refuse("The business was not found.");
                }

                document["IsDeleteRequested"] = true;
                document["DeleteRequestedOn"] = Json.FromTyped(DateTime.UtcNow);
                _context.Store.Upsert(nameof(BusinessEntity), document);
                _context.Log($"deletion of business {businessId} requested by {call.SessionUserId}");

                return ServiceReply.Ok(document);
            });
        }

        /// <summary>
        /// A platform admin deletes a business with everything stored for it.
        /// </summary>
        private ServiceReply DeleteBusiness(ServiceCall call)
        {
            if (!_context.Store.IsAdmin(call.SessionUserId))
            {
                return ServiceReply.Refuse("Only a platform admin can delete a business.");
            }

            var businessId = call.DataAs<string>();
            if (_context.Business(businessId) == null)
            {
                return ServiceReply.Refuse("The business was not found.");
            }

            var removed = ServerContext.StorageTypes.Sum(type => _context.Store.RemoveAll(type, businessId));
            _context.Log($"business {businessId} deleted with its {removed} document(s) by {call.SessionUserId}");

            return ServiceReply.Ok(true);
        }

        #endregion

        #region Users

        /// <summary>
        /// Saves a staff user of the business (a new one when NewUser), or, with no user, only the
        /// caller's new profile picture. A new user's login (the e-mail or mobile number the user
        /// signs in with) must be given and free: a taken one answers Success false. Answers the
        /// business's users.
        /// </summary>
        private ServiceReply SaveUser(ServiceCall call)
        {
            var request = call.DataAs<UserProfileRequest>() ?? new UserProfileRequest();
            if (!_context.MayUseBusiness(call, request.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var user = request.User;
            if (user == null)
            {
                var own = _context.Store.Find(nameof(UserProfile), request.BusinessId, request.UserId);
                if (own == null || string.IsNullOrEmpty(request.ProfileImage))
                {
                    return ServiceReply.Refuse("Choose a picture.");
                }

                own["PictureURL"] = SavePicture(own.Value<string>("Id"), request.ProfileImage);
                _context.Store.Upsert(nameof(UserProfile), own);
                return ServiceReply.Ok(new UserProfileResponse { Success = true, Users = _context.Store.Typed<UserProfile>(request.BusinessId) });
            }

            var byEmail = user.LogInWith == LoginTypes.Email;
            var loginId = byEmail ? user.EmailId?.Trim() : user.MobileNumber?.Trim();
            if (string.IsNullOrWhiteSpace(loginId))
            {
                return ServiceReply.Refuse(byEmail ? "Enter the user's e-mail address: the user logs in with it." : "Enter the user's mobile number: the user logs in with it.");
            }

            if (string.IsNullOrWhiteSpace(user.FirstName))
            {
                return ServiceReply.Refuse("Enter the user's first name.");
            }

            return _context.Store.Atomically(() =>
            {
                var stored = _context.Store.FindUser(user.Id);
                if (request.NewUser ? stored != null : stored == null || !DataStore.SameId(stored.Value<string>("BusinessId"), request.BusinessId))
                {
                    return ServiceReply.Ok(new UserProfileResponse { Success = false, Users = _context.Store.Typed<UserProfile>(request.BusinessId) });
                }

                var other = byEmail ? _context.Store.FindUserByEmail(loginId) : _context.Store.FindUserByMobile(loginId, user.CountryCode);
                if (other != null && !DataStore.SameId(other.Value<string>("Id"), user.Id))
                {
                    return ServiceReply.Ok(new UserProfileResponse { Success = false, Users = _context.Store.Typed<UserProfile>(request.BusinessId) });
                }

                var document = (JObject)Json.FromTyped(user);
                document["BusinessId"] = request.BusinessId;
                document["Collection"] = nameof(UserProfile);
                // An enterprise names its admins on the server, not in the app.
                document["IsEnterpriseAdmin"] = stored?["IsEnterpriseAdmin"]?.DeepClone() ?? false;
                document["EnterpriseId"] = stored?["EnterpriseId"]?.DeepClone();
                document["CreatedDT"] = stored?["CreatedDT"]?.DeepClone() ?? Json.FromTyped(DateTime.UtcNow);
                document["LastModifiedDT"] = Json.FromTyped(DateTime.UtcNow);
                document["LastModifiedUser"] = call.SessionUserId;
                if (!string.IsNullOrEmpty(request.ProfileImage))
                {
                    document["PictureURL"] = SavePicture(user.Id, request.ProfileImage);
                }

                _context.Store.Upsert(nameof(UserProfile), document);
                _context.Log($"user {user.Id} of {request.BusinessId} saved by {call.SessionUserId}");

                return ServiceReply.Ok(new UserProfileResponse { Success = true, Users = _context.Store.Typed<UserProfile>(request.BusinessId) });
            });
        }

        /// <summary>
        /// Removes a staff user; the owner, a global admin and the caller's own account stay
        /// (CanDelete false). Answers the business's users.
        /// </summary>
        private ServiceReply DeleteUser(ServiceCall call)
        {
            var user = call.DataAs<UserProfile>();
            if (user == null || !_context.MayUseBusiness(call, user.BusinessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            var stored = Json.ToTyped<UserProfile>(_context.Store.Find(nameof(UserProfile), user.BusinessId, user.Id));
            if (stored == null)
            {
                return ServiceReply.Refuse("The user was not found.");
            }

            var canDelete = stored.Role != UserRoles.Owner && stored.Role != UserRoles.GlobalAdmin && stored.Id != call.SessionUserId;
            if (canDelete)
            {
                _context.Store.Remove(nameof(UserProfile), stored.BusinessId, stored.Id);
                _context.Log($"user {stored.Id} of {stored.BusinessId} deleted by {call.SessionUserId}");
            }

            return ServiceReply.Ok(new DeleteUserResponse { CanDelete = canDelete, UserProfiles = _context.Store.Typed<UserProfile>(user.BusinessId) });
        }

        /// <summary>
        /// Keeps a profile picture (base64) beside the data file and answers its address.
        /// </summary>
        private string SavePicture(string userId, string base64)
        {
            var name = DataStore.Digits(Guid.NewGuid().ToString("N")) + "-" + new string(userId.Where(char.IsLetterOrDigit).ToArray()) + ".jpg";
            Directory.CreateDirectory(PictureFolder);
            File.WriteAllBytes(Path.Combine(PictureFolder, name), Convert.FromBase64String(base64));

            return _context.Url + "/images/" + name;
        }

        private IResult ServePicture(string name)
        {
            var path = Path.Combine(PictureFolder, Path.GetFileName(name));

            return File.Exists(path) ? Results.File(path, "image/jpeg") : Results.NotFound();
        }

        private string PictureFolder => Path.Combine(Path.GetDirectoryName(_context.Store.FilePath), "images");

        #endregion

        /// <summary>
        /// Reads the business, lets <paramref name="change"/> change it (a refusal message stops
        /// it), keeps the licence as stored, writes it back and answers <paramref name="answer"/>;
        /// all in one step of the store.
        /// </summary>
        private ServiceReply ChangeBusiness(ServiceCall call, string businessId, Func<BusinessEntity, string> change, Func<BusinessEntity, object> answer)
        {
            if (!_context.MayUseBusiness(call, businessId))
            {
                return ServiceReply.Refuse("You do not have access to this business.");
            }

            return _context.Store.Atomically(() =>
            {
                var stored = _context.Business(businessId);
                if (stored == null)
                {
                    return ServiceReply.Refuse("The business was not found.");
                }

                var business = Json.ToTyped<BusinessEntity>(stored);
                business.BranchLocations = business.BranchLocations ?? new List<BranchLocation>();
                var refusal = change(business);
                if (refusal != null)
                {
                    return ServiceReply.Refuse(refusal);
                }

                var document = KeepLicence((JObject)Json.FromTyped(business), stored);
                document["LastModifiedDT"] = Json.FromTyped(DateTime.UtcNow);
                document["LastModifiedUser"] = call.SessionUserId;
                _context.Store.Upsert(nameof(BusinessEntity), document);
                _context.Log($"business {businessId} changed by {call.SessionUserId} ({call.Path})");

                return ServiceReply.Ok(answer(Json.ToTyped<BusinessEntity>(document)));
            });
        }

        /// <summary>
        /// Copies every property of one business onto another.
        /// </summary>
        private static void CopyInto(BusinessEntity from, BusinessEntity to)
        {
            foreach (var property in typeof(BusinessEntity).GetProperties().Where(p => p.CanRead && p.CanWrite))
            {
                property.SetValue(to, property.GetValue(from));
            }
        }

        /// <summary>
        /// The changed business with the stored business's id, creation and licence fields.
        /// </summary>
        private static JObject KeepLicence(JObject changed, JObject stored)
        {
            foreach (var field in BusinessLicenceRoutes.LicenceFields.Concat(new[] { "Id", "BusinessId", "CreatedDT", "EnterpriseId", "IsDeleteRequested", "DeleteRequestedOn" }))
            {
                changed[field] = stored[field]?.DeepClone();
            }

            return changed;
        }
    }
}
