using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TalbeRio.Stubs.ConnectServer;
using TalbeRio.Stubs.ProjectDirector;

namespace TalbeRio.Translation.Tests
{
    // The servers the add-on talks to, started once per test run on free ports of this machine:
    // the Project Director and Connect stand-ins in this process, and a local SMTP server
    // (Debian's python3-aiosmtpd) that drops each mail into a folder.
    public static class StandIns
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Lazy, so a server starts only when a test first asks for it, and only once per test run.
        /// </summary>
        private static readonly Lazy<ProjectDirectorServer> PD = new Lazy<ProjectDirectorServer>(() => new ProjectDirectorServer(FreePort(), Path.Combine(Bin, "projects.xml")));
        private static readonly Lazy<ConnectServer> Rest = new Lazy<ConnectServer>(() =>
        {
            var server = new ConnectServer(Path.Combine(Bin, "connectors.json"), FreePort());
            server.Start();
            return server;
        });
        private static readonly Lazy<int> SmtpPort = new Lazy<int>(StartSmtp);

        public static ProjectDirectorServer ProjectDirector => PD.Value;
        public static ConnectServer Connect => Rest.Value;
        public static int Smtp => SmtpPort.Value;
        /// <summary>
        /// The process id keeps mails of test runs going on side by side in separate folders.
        /// </summary>
        public static readonly string MailFolder = Path.Combine(Path.GetTempPath(), "talberio-mail-" + Process.GetCurrentProcess().Id);

        /// <summary>The mails the SMTP server has received so far, oldest first.</summary>
        public static string[] Mails() =>
            Directory.Exists(Path.Combine(MailFolder, "new"))
                ? new DirectoryInfo(Path.Combine(MailFolder, "new")).GetFiles().OrderBy(f => f.LastWriteTimeUtc).Select(f => File.ReadAllText(f.FullName)).ToArray()
                : new string[0];

        /// <summary>The admin call of the Project Director stand-in: deliver, hold or cancel targets.</summary>
        public static string PDAdmin(string command, string document = null, string locale = null)
        {
            // A null document or locale is sent as an empty query value; the values are not
            // escaped.
            using (var web = new WebClient())
            {
                return web.DownloadString(ProjectDirector.Url + "admin/" + command + "?document=" + document + "&locale=" + locale);
            }
        }

        private static int StartSmtp()
        {
            int port = FreePort();
            var smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m aiosmtpd -n -l 127.0.0.1:{port} -c aiosmtpd.handlers.Mailbox {MailFolder}") { UseShellExecute = false });
            // Stops the SMTP process with the test run. Kill may throw if the process has already
            // exited, so errors are ignored.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => { try { smtp.Kill(); } catch (Exception) { } };
            // Waits until the server accepts connections, for at most 50 × 100 ms = 5 s. After
            // that the port is returned either way.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            return port;
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            // The probe is stopped so that the server can bind the port the system chose.
            probe.Stop();
            return port;
        }
    }
}
