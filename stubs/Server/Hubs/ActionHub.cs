// Stand-in for the app's backend server: the action hub, which pushes check-ins, reservations,
// payments and refreshed lists to the app. The routes push through it (VisitRoutes and
// JobcardRoutes: jobcards; ReservationRoutes: check-ins).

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
        private readonly ServerContext _context;

        public ActionHub(ServerContext context)
        {
            _context = context;
        }

        public override Task OnConnectedAsync()
        {
            _context.Log($"/hubs/action connected user={Context.UserIdentifier}");
            return base.OnConnectedAsync();
        }

        /// <summary>
        /// Sends the event to the business's users other than the caller, on each device they
        /// have connected to the hub.
        /// </summary>
        public static void Push(IHubContext<ActionHub> hub, ServerContext context, ServiceCall call, string businessId, string method, object argument = null)
        {
            var userIds = context.Store.InBusiness(nameof(UserProfile), businessId)
                .Select(d => d.Value<string>("Id"))
                .Where(id => !string.IsNullOrEmpty(id) && id != call.SessionUserId)
                .ToList();
            if (userIds.Count == 0)
            {
                return;
            }

            var clients = hub.Clients.Users(userIds);
            _ = argument == null ? clients.SendAsync(method) : clients.SendAsync(method, argument);
        }
    }
}
