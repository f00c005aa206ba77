// Stand-in for the app's backend server: the command line.
//   dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 --data /tmp/x.json
//   [--secret TEXT] [--add-admin MOBILE]...

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SydaRel.Infopoint.Server
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            var url = "http://127.0.0.1:5080";
            string dataFile = null;
            var secret = ServerContext.DefaultSecret;
            var admins = new List<string>();

            for (var index = 0; index < args.Length; index++)
            {
                var value = index + 1 < args.Length ? args[index + 1] : null;
                switch (args[index])
                {
                    case "--urls":
                        url = value;
                        index++;
                        break;
                    case "--data":
                        dataFile = value;
                        index++;
                        break;
                    case "--secret":
                        secret = value;
                        index++;
                        break;
                    case "--add-admin":
                        admins.Add(value);
                        index++;
                        break;
                    default:
                        Console.Error.WriteLine($"Unknown option '{args[index]}'. Options: --urls URL, --data FILE, --secret TEXT, --add-admin MOBILE (repeatable).");
                        return 2;
                }

                if (value == null)
                {
                    Console.Error.WriteLine($"Option '{args[index - 1]}' needs a value.");
                    return 2;
                }
            }

            if (string.IsNullOrWhiteSpace(dataFile))
            {
                Console.Error.WriteLine("Give the data file: --data FILE (created when missing).");
                return 2;
            }

            try
            {
                await using var host = await ServerHost.StartAsync(url, dataFile, secret, admins);
                await host.WaitForShutdownAsync();
            }
            catch (ArgumentException exception)
            {
                Console.Error.WriteLine(exception.Message);
                return 2;
            }

            return 0;
        }
    }
}
