/*
 * Runs the server on the configured port, or on the first argument, until Ctrl+C; cancelling the
 * key press lets disposal run.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace TalbeRio.Stubs.ConnectServer
{
    // Starts the Connect REST API stand-in with the settings of ConnectServer.exe.config.
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            int port = int.Parse(args.Length > 0 ? args[0] : settings["port"]);
            var dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["dataFile"]);
            using (var server = new ConnectServer(dataFile, port)
            {
                CompletionSeconds = double.Parse(settings["completionSeconds"], System.Globalization.CultureInfo.InvariantCulture),
                TokenLifetimeSeconds = int.Parse(settings["tokenLifetimeSeconds"]),
                RequestsPerSecond = int.Parse(settings["requestsPerSecond"]),
                Log = Console.Out
            })
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                server.Start();
                Console.WriteLine($"Connect REST API stand-in at {server.BaseUrl}rest-api/v3/ (api-key) and {server.BaseUrl}api/v3/ (login); Ctrl+C stops it");
                stop.WaitOne();
            }
        }
    }
}
