// Stand-in for the app's backend server: starting and stopping it, from the command line
// (Program.cs) or inside a test process.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using SydaRel.Infopoint.Server.Data;
using SydaRel.Infopoint.Server.Outside;
using SydaRel.Infopoint.Server.Routes;

namespace SydaRel.Infopoint.Server
{
    /// <summary>
    /// One running server on a loopback address, with its data in one JSON file.
    /// </summary>
    public sealed class ServerHost : IAsyncDisposable
    {
        private readonly WebApplication _application;

        private ServerHost(WebApplication application, ServerContext context, string url)
        {
            _application = application;
            Context = context;
            Url = url.TrimEnd('/');
        }

        /// <summary>
        /// The address the server listens on, e.g. "http://127.0.0.1:5080".
        /// </summary>
        public string Url { get; }

        public ServerContext Context { get; }

        /// <summary>
        /// The stored data (what the server keeps in its file).
        /// </summary>
        public DataStore Store => Context.Store;

        /// <summary>
        /// Every SMS and e-mail "sent", with its channel, recipient and text.
        /// </summary>
        public IReadOnlyList<SentMessage> Outbox => Context.Outside.Messages;

        /// <summary>
        /// Starts a server on a loopback URL with the given data file, marking the given mobile
        /// numbers as platform admins first.
        /// </summary>
        public static Task<ServerHost> StartAsync(string url, string dataFile, params string[] adminMobiles)
        {
            return StartAsync(url, dataFile, ServerContext.DefaultSecret, adminMobiles);
        }

        public static async Task<ServerHost> StartAsync(string url, string dataFile, string secret, IEnumerable<string> adminMobiles)
        {
            EnsureLoopback(url);

            var store = DataStore.Open(dataFile);
            foreach (var mobile in adminMobiles ?? Enumerable.Empty<string>())
            {
                var userId = store.MarkAdmin(mobile);
                Console.WriteLine($"[admin] {mobile} is a platform admin (user {userId}).");
            }

            var context = new ServerContext(store, string.IsNullOrEmpty(secret) ? ServerContext.DefaultSecret : secret);
            context.Url = url.Split(';')[0].Trim().TrimEnd('/');

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ApplicationName = typeof(ServerHost).Assembly.GetName().Name });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            Hubs.HubEndpoints.AddHubs(builder.Services, context);

            var application = builder.Build();
            new AccountRoutes(context).Map(application);
            new BusinessRoutes(context).Map(application);
            new AmcRoutes(context).Map(application);
            new StorageRoutes(context).Map(application);
            new CustomerRoutes(context).Map(application);
            new MessagingRoutes(context).Map(application);
            Hubs.HubEndpoints.MapHubs(application, context);
            new RegistrationRoutes(context).Map(application);
            new BusinessLicenceRoutes(context).Map(application);
            new MapsRoutes(context).Map(application);
            new VisitRoutes(context).Map(application);
            new CodeImageRoutes().Map(application);
            new SubscriptionRoutes(context).Map(application);
            new CustomersAreaRoutes(context).Map(application);
            new ReservationRoutes(context).Map(application);
            new SettingsRoutes(context).Map(application);
            new ReportRoutes(context).Map(application);
            new AdminRoutes(context).Map(application);
            new PaymentRoutes(context).Map(application);
            new CatalogueRoutes(context).Map(application);
            new CampaignRoutes(context).Map(application);
            new ExpenseRoutes(context).Map(application);
            new JobcardRoutes(context).Map(application);
            new SidecarRoutes(context).Map(application);
            application.MapFallback(async httpContext =>
            {
                context.Log($"{httpContext.Request.Method} {httpContext.Request.Path} -> 404 (no such route in the stand-in)");
                httpContext.Response.StatusCode = StatusCodes.Status404NotFound;
                await httpContext.Response.WriteAsync("No such route.");
            });

            try
            {
                await application.StartAsync();
            }
            catch
            {
                // E.g. the port is in use: the application is not handed out, so it goes here.
                await application.DisposeAsync();
                throw;
            }

            Console.WriteLine($"[server] listening on {url}, data in {store.FilePath}");

            return new ServerHost(application, context, url);
        }

        /// <summary>
        /// Runs until the process is stopped (Ctrl+C).
        /// </summary>
        public Task WaitForShutdownAsync()
        {
            return _application.WaitForShutdownAsync();
        }

        public async ValueTask DisposeAsync()
        {
            await _application.StopAsync();
            await _application.DisposeAsync();
        }

        /// <summary>
        /// Refuses any address other than loopback (127.0.0.1, ::1 or localhost).
        /// </summary>
        private static void EnsureLoopback(string url)
        {
            foreach (var one in url.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Uri.TryCreate(one.Trim(), UriKind.Absolute, out var uri))
                {
                    throw new ArgumentException($"'{one}' is not an address.");
                }

                var host = uri.Host.Trim('[', ']');
                var loopback = host == "localhost" || IPAddress.TryParse(host, out var address) && IPAddress.IsLoopback(address);
                if (!loopback)
                {
                    throw new ArgumentException($"The server listens on loopback only; '{one}' is not a loopback address.");
                }
            }
        }
    }
}
