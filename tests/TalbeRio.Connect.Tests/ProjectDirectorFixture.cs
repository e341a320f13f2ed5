/*
 * The constructor picks a port and points the server at projects.xml beside the test assembly;
 * Dispose shuts it down. Exchange builds a GLExchange client with fixed editor credentials, and
 * the static helpers build the web project lookup, a default submission and an XML page that the
 * tests combine with Send. Admin calls the server's admin endpoint over HTTP to change target
 * state outside the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TalbeRio.Connect.Config;
using TalbeRio.Connect.Model;
using TalbeRio.Stubs.ProjectDirector;

namespace TalbeRio.Connect.Tests
{
    // Starts the Project Director stand-in (stubs/ProjectDirector) in this process on a free port.
    public sealed class ProjectDirectorFixture : IDisposable
    {
        public ProjectDirectorServer Server { get; }

        public ProjectDirectorFixture()
        {
            // Binding to port 0 makes the system assign a free port; it is read and the listener
            // stopped so the server can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // CodeBase is a URI, so it goes through Uri.LocalPath to become a folder path;
            // projects.xml has to be deployed next to the test assembly.
            var folder = Path.GetDirectoryName(new Uri(typeof(ProjectDirectorFixture).Assembly.CodeBase).LocalPath);
            Server = new ProjectDirectorServer(port, Path.Combine(folder, "projects.xml"));
        }

        public void Dispose() => Server.Dispose();

        // the client as Manager.getPDConfig/getPDWSClient build it
        public GLExchange Exchange(string password = "secret", string url = null) =>
            new GLExchange(new ProjectDirectorConfig { url = url ?? Server.Url, username = "editor", password = password, userAgent = "GLEPI12.1.3" });

        // the admin call of the stand-in: deliver, hold or cancel; answers the changed target tickets
        public string[] Admin(string command, string document = null, string locale = null)
        {
            using (var web = new WebClient())
            {
                // Null document or locale concatenate as empty strings, so commands without them
                // still send both query keys.
                var answer = web.DownloadString(Server.Url + "admin/" + command + "?document=" + document + "&locale=" + locale);
                // The answer holds one changed target ticket per line; empty entries, such as one
                // after a trailing newline, are dropped.
                return answer.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public static Project Web(GLExchange x) => x.getProjects().Single(p => p.ticket == "PRJ-WEB");

        /// <summary>
        /// Sales is one of the values of the web project's mandatory Department attribute, so the
        /// default submission can be started; the due date is seven days ahead in local time.
        /// </summary>
        public static Submission NewSubmission(Project project, string name) => new Submission
        {
            name = name,
            dueDate = DateTime.Now.AddDays(7),
            project = project,
            instructions = "Keep the brand names",
            customAttributes = new Dictionary<string, string> { { "Department", "Sales" } }
        };

        /// <summary>
        /// The page is an XML document with a Heading and a CDATA MainBody named after the page,
        /// the shape the pseudo-translation comes back in with locale prefixes.
        /// </summary>
        public static Document Page(string name, string heading, params string[] locales) => new Document
        {
            clientIdentifier = name,
            data = Encoding.UTF8.GetBytes($"<?xml version=\"1.0\" encoding=\"utf-8\"?><content id=\"{name}\"><property name=\"Heading\">{heading}</property><property name=\"MainBody\"><![CDATA[<p>Body of {name}</p>]]></property></content>"),
            encoding = "UTF-8",
            fileformat = "EPiServer XML",
            name = name + ".xml",
            sourceLanguage = "en-US",
            targetLanguages = locales
        };

        // what ScheduledJob.doSend does: init, upload each page, start; answers the document tickets and the submission ticket
        public static (string[] documents, string submission) Send(GLExchange x, Submission submission, params Document[] pages)
        {
            x.initSubmission(submission);
            // Document tickets come back in page order.
            var documents = pages.Select(x.uploadTranslatable).ToArray();
            // Only the first ticket startSubmission returns is taken as the submission ticket.
            return (documents, x.startSubmission()[0]);
        }
    }
}
