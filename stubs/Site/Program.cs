// The site that stands in for the EPiServer CMS host: an HttpListener on 127.0.0.1 hands each request to System.Web
// (ApplicationHost/HttpRuntime) in the application folder, where the add-ons run inside the site's start-up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Hosting;

namespace TalbeRio.Stubs.Site
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8080;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
            }
            string appRoot = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Program).Assembly.Location.TrimEnd('/')));
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Site running at http://127.0.0.1:" + port + "/ (application folder " + appRoot + ")");
            Host host = null;
            // Requests are served one at a time, since each is processed before the next is
            // accepted. IIS serves requests concurrently.
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    RequestData request = Read(context.Request);
                    ResponseData response;
                    try
                    {
                        host = host ?? (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", appRoot);
                        response = host.Process(request);
                    }
                    catch (AppDomainUnloadedException)
                    {
                        host = (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", appRoot);
                        response = host.Process(request);
                    }
                    Write(response, context.Response);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    try
                    {
                        context.Response.StatusCode = 500;
                    }
                    catch (InvalidOperationException)
                    {
                        // the client hung up after the headers went out
                    }
                }
                context.Response.Close();
            }
        }

        private static RequestData Read(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            return new RequestData
            {
                Verb = request.HttpMethod,
                Path = request.Url.AbsolutePath,
                Query = request.Url.Query.TrimStart('?'),
                Headers = request.Headers.AllKeys.Select(k => new[] { k, request.Headers[k] }).ToArray(),
                Body = body.ToArray(),
                SiteUrl = request.Url.GetLeftPart(UriPartial.Authority) + "/",
            };
        }

        private static void Write(ResponseData response, HttpListenerResponse target)
        {
            target.StatusCode = response.Status;
            foreach (string[] header in response.Headers)
            {
                // The body is already fully buffered, so the length is set from it instead.
                // Content-Length and Transfer-Encoding headers are dropped, so no response is
                // chunked or streamed, unlike under IIS.
                if (header[0].Equals("Content-Length", StringComparison.OrdinalIgnoreCase) || header[0].Equals("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }
                if (header[0].Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    target.ContentType = header[1];
                }
                else
                {
                    target.Headers.Add(header[0], header[1]);
                }
            }
            target.ContentLength64 = response.Body.Length;
            target.OutputStream.Write(response.Body, 0, response.Body.Length);
        }
    }

    [Serializable]
    public class RequestData
    {
        public string Verb, Path, Query, SiteUrl;
        public string[][] Headers;
        public byte[] Body;
    }

    [Serializable]
    public class ResponseData
    {
        public int Status = 200;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }
}
