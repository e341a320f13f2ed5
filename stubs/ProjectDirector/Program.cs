/*
 * Serves until Ctrl+C on the configured port or the first argument; the server's constructor
 * itself starts listening.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;

namespace TalbeRio.Stubs.ProjectDirector
{
    // Starts the Project Director stand-in with the settings of ProjectDirector.exe.config.
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            int port = int.Parse(args.Length > 0 ? args[0] : settings["port"]);
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["dataFile"]);
            using (var server = new ProjectDirectorServer(port, dataFile))
            {
                var stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine($"Project Director stand-in at {server.Url} (services under {server.Url}services/, admin under {server.Url}admin/); Ctrl+C stops it");
                stop.WaitOne();
            }
        }
    }
}
