// Part of the site standing in for the EPiServer CMS host: the object in the ASP.NET application domain that runs one
// request through HttpRuntime with a worker request carrying the verb, the headers and the body.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace TalbeRio.Stubs.Site
{
    /// <summary>
    /// The request is handed to ASP.NET whole, not streamed: the worker reports the entire body as
    /// preloaded, and it keeps the response in memory until the end of the request. A flush
    /// therefore sends nothing to the client early, unlike IIS.
    /// </summary>
    public class Host : MarshalByRefObject
    {
        public override object InitializeLifetimeService() => null;

        public ResponseData Process(RequestData request)
        {
            SiteModule.SiteUrl = request.SiteUrl;
            // System.Web takes no ':' in a virtual path; a REST store id such as 6::addToJob reaches the store route escaped.
            request.Path = request.Path.Replace(":", "%3A");
            var worker = new WorkerRequest(request);
            HttpRuntime.ProcessRequest(worker);
            worker.Done.Wait();
            worker.Response.Body = worker.Output.ToArray();
            return worker.Response;
        }

        private class WorkerRequest : SimpleWorkerRequest
        {
            private readonly RequestData _request;
            public readonly ResponseData Response = new ResponseData();
            public readonly MemoryStream Output = new MemoryStream();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            public WorkerRequest(RequestData request) : base(request.Path.TrimStart('/'), request.Query, TextWriter.Null) => _request = request;

            public override string GetHttpVerbName() => _request.Verb;
            public override string GetUriPath() => _request.Path;
            public override string GetFilePath() => _request.Path;
            public override string GetPathInfo() => string.Empty;
            public override string GetFilePathTranslated() => Path.Combine(HttpRuntime.AppDomainAppPath, _request.Path.TrimStart('/'));
            public override string GetQueryString() => _request.Query;
            public override string GetRawUrl() => _request.Path + (string.IsNullOrEmpty(_request.Query) ? "" : "?" + _request.Query);
            public override string GetHttpVersion() => "HTTP/1.1";
            public override string GetRemoteAddress() => "127.0.0.1";
            public override string GetLocalAddress() => "127.0.0.1";
            public override int GetLocalPort() => new Uri(_request.SiteUrl).Port;

            // a body without a Content-Length header (an in-process caller) is still read: its length is known
            public override string GetKnownRequestHeader(int index) =>
                Header(GetKnownRequestHeaderName(index)) ?? (index == HeaderContentLength && _request.Body.Length > 0 ? _request.Body.Length.ToString() : null);

            public override string[][] GetUnknownRequestHeaders() =>
                _request.Headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();

            private string Header(string name) => _request.Headers.FirstOrDefault(h => h[0].Equals(name, StringComparison.OrdinalIgnoreCase))?[1];

            public override byte[] GetPreloadedEntityBody() => _request.Body;
            public override int GetPreloadedEntityBodyLength() => _request.Body.Length;
            public override int GetTotalEntityBodyLength() => _request.Body.Length;
            public override bool IsEntireEntityBodyIsPreloaded() => true;
            public override int ReadEntityBody(byte[] buffer, int size) => 0;

            public override void SendStatus(int statusCode, string statusDescription) => Response.Status = statusCode;
            public override void SendKnownResponseHeader(int index, string value) => Response.Headers.Add(new[] { GetKnownResponseHeaderName(index), value });
            public override void SendUnknownResponseHeader(string name, string value) => Response.Headers.Add(new[] { name, value });
            public override void SendResponseFromMemory(byte[] data, int length) => Output.Write(data, 0, length);

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                using (FileStream f = File.OpenRead(filename))
                {
                    SendFrom(f, offset, length);
                }
            }

            public override void SendResponseFromFile(IntPtr handle, long offset, long length)
            {
                using (var f = new FileStream(new Microsoft.Win32.SafeHandles.SafeFileHandle(handle, false), FileAccess.Read))
                {
                    SendFrom(f, offset, length);
                }
            }

            private void SendFrom(Stream f, long offset, long length)
            {
                f.Seek(offset, SeekOrigin.Begin);
                var buffer = new byte[length < 0 ? f.Length - offset : length];
                int read = f.Read(buffer, 0, buffer.Length);
                Output.Write(buffer, 0, read);
            }

            public override void FlushResponse(bool finalFlush) { }
            public override void EndOfRequest() => Done.Set();
        }
    }
}
