// Stand-in for the app's backend server: the action hub, which pushes check-ins, reservations,
// payments and refreshed lists to the app. The routes push through it (VisitRoutes: jobcards).

using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;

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
    }
}
