// Stand-in for the app's backend server: the platform admin's routes (admin users, system
// options, the server's log of calls).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Routes
{
    /// <summary>
    /// Platform administration; every route refuses a caller who is not a platform admin.
    /// </summary>
    public sealed class AdminRoutes
    {
        private readonly ServerContext _context;

        public AdminRoutes(ServerContext context)
        {
            _context = context;
        }

        public void Map(IEndpointRouteBuilder routes)
        {
            routes.MapService(_context, "/Account/SaveAdminUser", RouteAccess.Session, call => AsAdmin(call, SaveAdminUser));
            routes.MapService(_context, "/Account/DeleteAdminUser", RouteAccess.Session, call => AsAdmin(call, DeleteAdminUser));
            routes.MapService(_context, "/Account/SaveAppConfig", RouteAccess.Session, call => AsAdmin(call, SaveAppConfig));
            routes.MapService(_context, "/Account/GetAppLogList", RouteAccess.Session, call => AsAdmin(call, GetAppLogList));
            routes.MapService(_context, "/Account/GetAppLogData", RouteAccess.Session, call => AsAdmin(call, GetAppLogData));
        }

        private ServiceReply AsAdmin(ServiceCall call, Func<ServiceCall, ServiceReply> route)
        {
            return _context.Store.IsAdmin(call.SessionUserId) ? route(call) : ServiceReply.Refuse("Only a platform admin may do this.");
        }

        /// <summary>
        /// Data is an e-mail address: added to the admin users, when its domain is one of the
        /// admin domains. The reply carries the new configuration.
        /// </summary>
        private ServiceReply SaveAdminUser(ServiceCall call)
        {
            var email = (call.Data?.ToString() ?? string.Empty).Trim().ToLowerInvariant();
            var options = _context.Store.AppOptions;
            var domains = List(options.AdminDomains);
            var at = email.IndexOf('@');
            if (at <= 0 || !domains.Contains(email.Substring(at + 1)))
            {
                return ServiceReply.Refuse("The e-mail address is not in an admin domain.");
            }

            var users = List(options.AdminUsers);
            if (!users.Contains(email))
            {
                users.Add(email);
            }

            options.AdminUsers = string.Join(",", users);
            return Saved(options);
        }

        /// <summary>
        /// Data is an e-mail address: removed from the admin users.
        /// </summary>
        private ServiceReply DeleteAdminUser(ServiceCall call)
        {
            var email = (call.Data?.ToString() ?? string.Empty).Trim().ToLowerInvariant();
            var options = _context.Store.AppOptions;
            var users = List(options.AdminUsers);
            if (!users.Remove(email))
            {
                return ServiceReply.Refuse("There is no such admin user.");
            }

            options.AdminUsers = string.Join(",", users);
            return Saved(options);
        }

        /// <summary>
        /// Data is the app options as the admin edited them; the admin users and domains, which
        /// the options page does not show, are kept as stored.
        /// </summary>
        private ServiceReply SaveAppConfig(ServiceCall call)
        {
            var options = call.DataAs<AppOptions>();
            if (options == null)
            {
                return ServiceReply.Refuse("No options were sent.");
            }

            var stored = _context.Store.AppOptions;
            options.AdminUsers = stored.AdminUsers;
            options.AdminDomains = stored.AdminDomains;
            return Saved(options);
        }

        /// <summary>
        /// The names of the server's log files, newest first.
        /// </summary>
        private ServiceReply GetAppLogList(ServiceCall call)
        {
            var names = Directory.Exists(_context.LogFolder)
                ? Directory.GetFiles(_context.LogFolder, "log-*.txt").Select(Path.GetFileName).OrderByDescending(n => n, StringComparer.Ordinal).ToList()
                : new List<string>();
            return ServiceReply.Ok(names);
        }

        /// <summary>
        /// Data is a log file's name: its text.
        /// </summary>
        private ServiceReply GetAppLogData(ServiceCall call)
        {
            var name = Path.GetFileName(call.Data?.ToString() ?? string.Empty);
            var path = Path.Combine(_context.LogFolder, name);
            if (!name.StartsWith("log-", StringComparison.Ordinal) || !File.Exists(path))
            {
                return ServiceReply.Refuse("There is no such log.");
            }

            using var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            using var reader = new StreamReader(stream);
            return ServiceReply.Ok(new JValue(reader.ReadToEnd()));
        }

        private ServiceReply Saved(AppOptions options)
        {
            _context.Store.SaveAppOptions(options);
            var reply = ServiceReply.Ok(true);
            reply.AppConfiguration = _context.AppConfiguration();
            return reply;
        }

        private static List<string> List(string commaList)
        {
            return (commaList ?? string.Empty).Split(',').Select(e => e.Trim().ToLowerInvariant()).Where(e => e.Length > 0).ToList();
        }
    }
}
