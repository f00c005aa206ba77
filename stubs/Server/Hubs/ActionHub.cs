// Stand-in for the app's backend server: the action hub, which pushes check-ins, reservations,
// payments and refreshed lists to the app. The routes push through it (VisitRoutes and
// JobcardRoutes: jobcards; ReservationRoutes: check-ins).

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Base.Struct;
using SydaRel.Infopoint.Server.Protocol;

namespace SydaRel.Infopoint.Server.Hubs
{
    /// <summary>
    /// The app listens here for "CustomerCheckIn", "CustomerReservation", "CustomerPayment" and
    /// the other pushes Utils.EstablishActionHubConnection names.
    /// </summary>
    public sealed class ActionHub : Hub
    {
        /// <summary>
        /// The claim that holds the session token a connection logged in with.
        /// </summary>
        public const string SessionClaim = "session";

        /// <summary>
        /// Each open connection's user and session token (one session per logged-in device).
        /// </summary>
        private static readonly ConcurrentDictionary<string, (string UserId, string Token)> Connections = new ConcurrentDictionary<string, (string UserId, string Token)>();

        private readonly ServerContext _context;

        public ActionHub(ServerContext context)
        {
            _context = context;
        }

        public override Task OnConnectedAsync()
        {
            _context.Log($"/hubs/action connected user={Context.UserIdentifier}");
            Connections[Context.ConnectionId] = (Context.UserIdentifier, Context.User?.FindFirst(SessionClaim)?.Value);
            return base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            Connections.TryRemove(Context.ConnectionId, out _);
            return base.OnDisconnectedAsync(exception);
        }

        /// <summary>
        /// Sends the event to the business's devices connected to the hub, other than the
        /// caller's.
        /// </summary>
        public static void Push(IHubContext<ActionHub> hub, ServerContext context, ServiceCall call, string businessId, string method, object argument = null)
        {
            var userIds = context.Store.InBusiness(nameof(UserProfile), businessId)
                .Select(d => d.Value<string>("Id"))
                .Where(id => !string.IsNullOrEmpty(id))
                .ToHashSet();
            var connectionIds = Connections
                .Where(c => userIds.Contains(c.Value.UserId) && c.Value.Token != call.SessionToken)
                .Select(c => c.Key)
                .ToList();
            if (connectionIds.Count == 0)
            {
                return;
            }

            var clients = hub.Clients.Clients(connectionIds);
            _ = argument == null ? clients.SendAsync(method) : clients.SendAsync(method, argument);
        }
    }
}
