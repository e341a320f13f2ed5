using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using TalbeRio.Connect.RestClient;
using TalbeRio.Connect.RestClient.Operation;
using TalbeRio.Connect.RestClient.Request;
using TalbeRio.Stubs.ConnectServer;
using Xunit;

namespace TalbeRio.Connect.RestClient.Tests
{
    // Starts the Connect REST API stand-in (stubs/ConnectServer) in this process on a free port.
    public sealed class ConnectServerFixture : IDisposable
    {
        public ConnectServer Server { get; } = Start(s => { });

        public static ConnectServer Start(Action<ConnectServer> configure)
        {
            // Binding to port 0 lets the OS choose a free loopback port. The probe is stopped
            // straight away so that the server can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // CodeBase is a URI, and LocalPath turns it into a file path, so connectors.json is
            // read from the folder of the built test assembly.
            var folder = Path.GetDirectoryName(new Uri(typeof(ConnectServerFixture).Assembly.CodeBase).LocalPath);
            var server = new ConnectServer(Path.Combine(folder, "connectors.json"), port);
            // configure runs before Start, so a caller can change the server before it listens.
            // The Server property passes an action that does nothing.
            configure(server);
            server.Start();
            return server;
        }

        /// <summary>
        /// Each call makes a new client against BaseUrl plus "rest-api/v3". The connector key
        /// defaults to CK-SITE.
        /// </summary>
        public GCExchange Connect(string connectorKey = "CK-SITE") =>
            new GCExchange(GCConfig.CreateGCConfigWithApiKey(Server.BaseUrl + "rest-api/v3", "local-api-key", connectorKey));

        // uploads one small page (unique identifier = name) and submits it to the given target locales
        public static ContentSubmit.SubmissionsSubmitResponseData Submit(GCExchange x, string name, string text, params string[] locales)
        {
            // name is used both as the file-name stem and as the unique identifier. text goes into
            // the title unescaped, so markup in it becomes XML elements: "Spring <b>sale</b>"
            // gives a nested b element. The content is due in seven days, and the source locale is
            // en-US.
            var content = x.uploadContent(new UploadContentRequest(Encoding.UTF8.GetBytes($"<page><title>{text}</title></page>"), name + ".xml", "xml", name));
            return x.submitContent(new ContentSubmit.SubmissionsSubmitRequest(name, DateTime.UtcNow.AddDays(7), "en-US", locales, new[] { content.contentId }));
        }

        public void Dispose() => Server.Dispose();
    }

    [CollectionDefinition("Connect")]
    public class ConnectCollection : ICollectionFixture<ConnectServerFixture> { }
}
