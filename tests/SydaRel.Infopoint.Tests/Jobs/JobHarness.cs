using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using SydaRel.Infopoint.Mobile;
using SydaRel.Infopoint.Mobile.Core;
using SydaRel.Infopoint.Mobile.Helpers;
using SydaRel.Infopoint.Mobile.Start;
using SydaRel.Infopoint.Phone;
using SydaRel.Infopoint.Server;
using Xunit;

namespace SydaRel.Infopoint.Tests.Jobs
{
    /// <summary>
    /// One phone per process: every test that starts the app runs in this collection, one at a time.
    /// </summary>
    [CollectionDefinition("Phone", DisableParallelization = true)]
    public class PhoneCollection
    {
    }

    /// <summary>
    /// A job's world: the server stand-in on a free loopback port with a fresh data file, and the app
    /// started through start/'s code on the phone stand-in with a fresh data folder, pointed at that server.
    /// </summary>
    public sealed class JobHarness : IAsyncDisposable
    {
        private JobHarness(string folder, ServerHost server)
        {
            Folder = folder;
            Server = server;
        }

        public string Folder { get; }

        public ServerHost Server { get; }

        public StandInPhone Phone { get; private set; }

        public App App { get; private set; }

        /// <summary>
        /// Starts the server (with these platform admins); the app starts with <see cref="Launch"/>,
        /// so a test can seed the server's data first.
        /// </summary>
        public static async Task<JobHarness> StartServerAsync(params string[] adminMobiles)
        {
            var folder = Path.Combine(Path.GetTempPath(), "infopoint-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var server = await ServerHost.StartAsync($"http://127.0.0.1:{FreePort()}", Path.Combine(folder, "server.json"), adminMobiles);

            return new JobHarness(folder, server);
        }

        /// <summary>
        /// Stores a document on the server, as the operator would in its data file.
        /// </summary>
        public void Seed(object document)
        {
            Server.Store.Upsert(document.GetType().Name, JObject.FromObject(document));
        }

        /// <summary>
        /// Starts the phone (a fresh data folder unless one is given) and the app on it.
        /// </summary>
        public StandInPhone Launch(bool tablet = false, bool fingerprint = false)
        {
            Phone = StandInPhone.Start(new PhoneOptions
            {
                IsTablet = tablet,
                FingerprintAvailable = fingerprint,
                FingerprintMatches = fingerprint,
                DataFolder = Path.Combine(Folder, "phone"),
                EchoOutput = false,
            });
            // A new process would start with the app's lock flags unset and no user or session in
            // memory; the tests share one process.
            App.Paused = false;
            App.Authenticating = false;
            App.Admin = false;
            LocalSettings.User = null;
            LocalSettings.DeviceInfo = null;
            LocalSettings.LoginSessionId = null;
            LocalSettings.CountryCode = string.Empty;
            // Nor with the handlers an earlier app's tablet customer list left on the shared subscriber.
            Xamarin.Forms.MessagingCenter.Unsubscribe<object, SydaRel.Infopoint.Base.Struct.CustomerPass>(LocalSettings.DummyObject, "RefreshCustomer");
            Xamarin.Forms.MessagingCenter.Unsubscribe<object, System.Collections.Generic.List<SydaRel.Infopoint.Base.Struct.CustomerPass>>(LocalSettings.DummyObject, "RefreshCustomers");
            App = AppStart.Launch(Phone, Server.Url);
            Phone.Settle();

            return Phone;
        }

        /// <summary>
        /// True when the app went to the page at this address (an absolute one: its first page is
        /// the app's main page now).
        /// </summary>
        public bool WentTo(string address)
        {
            var firstPage = address.TrimStart('/').Split('/', '?')[0];

            return Phone.Run(() => Xamarin.Forms.Application.Current?.MainPage?.GetType().Name) == firstPage;
        }

        /// <summary>
        /// The last one-time password the server sent to this mobile number.
        /// </summary>
        public string LastCodeSentTo(string mobile)
        {
            for (var i = Server.Outbox.Count - 1; i >= 0; i--)
            {
                var message = Server.Outbox[i];
                if (message.Recipient.EndsWith(mobile))
                {
                    var digits = System.Text.RegularExpressions.Regex.Match(message.Text, @"\b\d{6}\b");
                    if (digits.Success)
                    {
                        return digits.Value;
                    }
                }
            }

            return null;
        }

        public async ValueTask DisposeAsync()
        {
            try
            {
                if (Phone != null)
                {
                    // As when the app closes: its hub connections end before the server stops.
                    await Phone.Loop.Invoke<Task>(async () =>
                    {
                        await Utils.DisconnectFromActionHub();
                        await Utils.DisconnectFromMessaging();
                    });
                    Phone.Dispose();
                }
            }
            finally
            {
                await Server.DisposeAsync();
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (IOException)
                {
                }
            }
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            return port;
        }
    }
}
