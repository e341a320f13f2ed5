// Stand-in for the Connect REST API that the client library TalbeRio.Connect.RestClient (GCExchange)
// calls: "rest-api/v3/..." with an api-key header, "api/v3/..." with a bearer token after login.
// It answers only the endpoints GCExchange calls, in the client's wire format (status envelope,
// connector_key as header, JSON-array header, query or form field, multipart uploads, dates in
// integer milliseconds, 401 and 429), and does the work itself: connectors and their configuration
// come from its data file; uploaded content, files, references and contexts are kept in memory; a
// submission gets one job per target locale and one task per content and locale; tasks are completed
// with a pseudo-translation of the uploaded content (markup kept, each text value marked with the
// target locale); downloads, word counts, the data store, logs, notifications and cancels are real.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalbeRio.Stubs.ConnectServer
{
    public class ConnectServer : IDisposable
    {
        static readonly string[] SubmissionStates = { "Pre-process", "Started", "Analyzed", "Approval", "Translate", "Review", "Completed", "Delivered", "Cancelled" };
        static readonly string[] JobStates = { "In Pre-process", "Started", "Analyzed", "Approval", "In Progress", "Review", "Completed", "Delivered", "Awaiting Approval", "Awaiting Quote Approval", "Cancelled" };
        static readonly string[] TaskStates = { "Processing", "Translate", "Review", "Review-Completed", "Completed", "Delivered", "Rejected", "Cancelled" };
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        static readonly Regex TextRun = new Regex(@"(?<=^|>)[^<]+(?=<|$)");

        public string BaseUrl { get; }
        public double CompletionSeconds { get; set; }
        public int TokenLifetimeSeconds { get; set; } = 3600;
        public int RequestsPerSecond { get; set; }
        public TextWriter Log { get; set; }
        public List<JObject> Logs { get; } = new List<JObject>();
        public List<JObject> Notifications { get; } = new List<JObject>();

        readonly HttpListener listener = new HttpListener();
        readonly object sync = new object();
        readonly JObject data;
        readonly Dictionary<string, JObject> connectors;
        readonly Dictionary<string, (DateTime expires, JArray connectors)> tokens = new Dictionary<string, (DateTime, JArray)>();
        readonly Dictionary<string, (long second, int count)> rates = new Dictionary<string, (long, int)>();
        readonly Dictionary<string, JObject> contents = new Dictionary<string, JObject>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        readonly Dictionary<string, JObject> stores = new Dictionary<string, JObject>();
        readonly List<Submission> submissions = new List<Submission>();
        readonly List<Job> jobs = new List<Job>();
        readonly List<Task> tasks = new List<Task>();
        long lastId = 1000;

        class Submission { public long Id; public string Ck, Name, Submitter, Source, Transport; public DateTime Created, Due; public JObject Attributes, Config; }
        class Job { public long Id; public Submission Sub; public string Locale; public DateTime Created; }
        class Task { public long Id; public Job Job; public JObject Content; public string State = "Translate", Error; public DateTime Created, Updated, Completed; public byte[] Result; public JObject Metadata = new JObject(); public bool Cancelled, CancelConfirmed; }

        class Fail : Exception { public readonly int Status; public Fail(int status, string message) : base(message) { Status = status; } }

        class Call
        {
            public string Method, Op; public NameValueCollection Query; public JObject Body = new JObject();
            public Dictionary<string, string> Form = new Dictionary<string, string>();
            public Dictionary<string, KeyValuePair<string, byte[]>> Files = new Dictionary<string, KeyValuePair<string, byte[]>>();
            public List<string> Keys = new List<string>();
            public string Ck => Keys.FirstOrDefault();
            public string Arg(string name) => Query[name] ?? (Form.TryGetValue(name, out var v) ? v : Body[name] is JValue j ? (string)j : null);
            public long Id(string name) => long.TryParse(Arg(name), out var v) ? v : throw new Fail(400, name + " is required");
            public KeyValuePair<string, byte[]> File(string name) => Files.TryGetValue(name, out var f) ? f : throw new Fail(400, name + " is required");
        }

        public ConnectServer(string dataFile, int port)
        {
            data = JObject.Parse(System.IO.File.ReadAllText(dataFile));
            connectors = data["connectors"].ToDictionary(c => (string)c["connector_key"], c => (JObject)c);
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { var ctx = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Handle(ctx)); }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() { listener.Stop(); listener.Close(); }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            int status = 200; string message = "OK"; JToken result = null, top = null; byte[] raw = null;
            try
            {
                var path = req.Url.AbsolutePath.Trim('/');
                var body = new MemoryStream();
                req.InputStream.CopyTo(body);
                lock (sync)
                {
                    if (path.StartsWith("context/"))
                        raw = files.TryGetValue(path.Split('/')[1], out var f) ? f : throw new Fail(404, "Unknown context");
                    else
                    {
                        var prefix = new[] { "rest-api/v3/", "api/v3/" }.FirstOrDefault(path.StartsWith) ?? throw new Fail(404, "Unknown path " + path);
                        var call = new Call { Method = req.HttpMethod, Op = path.Substring(prefix.Length), Query = req.QueryString };
                        ReadBody(call, req.ContentType ?? "", body.ToArray());
                        if (call.Op == "login")
                            top = Login(req.Headers["api-key"], call);
                        else
                        {
                            var allowed = Authorize(req);
                            Keys(call, req.Headers["connector_key"], allowed);
                            Advance();
                            var answer = Dispatch(call, allowed);
                            if (answer is byte[] bytes) raw = bytes; else result = (JToken)answer;
                        }
                    }
                }
            }
            catch (Fail e) { status = e.Status; message = e.Message; }
            catch (Exception e) { status = 500; message = e.Message; }
            var output = raw ?? Encoding.UTF8.GetBytes((top ?? new JObject { ["status"] = status, ["message"] = message, ["response_data"] = result }).ToString(Formatting.None));
            Log?.WriteLine($"{req.HttpMethod} {req.Url.PathAndQuery} -> {status}{(status == 200 ? "" : " " + message)}");
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = raw != null ? "application/octet-stream" : "application/json";
                ctx.Response.ContentLength64 = output.Length;
                ctx.Response.OutputStream.Write(output, 0, output.Length);
                ctx.Response.Close();
            }
            catch (Exception) { }
        }

        static void ReadBody(Call call, string contentType, byte[] body)
        {
            if (body.Length == 0) return;
            if (!contentType.StartsWith("multipart/form-data"))
            {
                call.Body = JObject.Parse(Encoding.UTF8.GetString(body));
                return;
            }
            // parts of a RestSharp upload: the boundary may be quoted, field names may be unquoted
            var delimiter = Encoding.ASCII.GetBytes("--" + Regex.Match(contentType, "boundary=\"?([^\";]+)").Groups[1].Value);
            for (int pos = IndexOf(body, delimiter, 0), next; pos >= 0; pos = next)
            {
                int start = pos + delimiter.Length + 2;
                next = IndexOf(body, delimiter, start);
                if (next < 0) break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                var headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                var content = new byte[next - 2 - (headerEnd + 4)];
                Array.Copy(body, headerEnd + 4, content, 0, content.Length);
                var name = Regex.Match(headers, ";\\s*name=\"?([^\";\r\n]+)").Groups[1].Value;
                var fileName = Regex.Match(headers, "filename=\"?([^\";\r\n]+)");
                if (fileName.Success) call.Files[name] = new KeyValuePair<string, byte[]>(fileName.Groups[1].Value, content);
                else call.Form[name] = Encoding.UTF8.GetString(content);
            }
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        JObject Login(string apiKey, Call call)
        {
            var who = data["api_keys"].FirstOrDefault(a => apiKey != null && (string)a["key"] == apiKey)
                ?? data["users"].FirstOrDefault(u => (string)u["username"] == call.Arg("username") && (string)u["password"] == call.Arg("password"))
                ?? throw new Fail(401, "Invalid credentials");
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = (DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds), (JArray)who["connectors"]);
            return new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = TokenLifetimeSeconds };
        }

        List<string> Authorize(HttpListenerRequest req)
        {
            string who = req.Headers["api-key"], auth = req.Headers["Authorization"] ?? "";
            var key = data["api_keys"].FirstOrDefault(a => who != null && (string)a["key"] == who);
            JArray allowed = (JArray)key?["connectors"];
            if (key == null && auth.StartsWith("Bearer ") && tokens.TryGetValue(who = auth.Substring(7), out var t) && t.expires > DateTime.UtcNow)
                allowed = t.connectors;
            if (allowed == null) throw new Fail(401, "Unauthorized");
            if (RequestsPerSecond > 0)
            {
                long second = DateTime.UtcNow.Ticks / TimeSpan.TicksPerSecond;
                rates.TryGetValue(who, out var r);
                rates[who] = r = r.second == second ? (second, r.count + 1) : (second, 1);
                if (r.count > RequestsPerSecond) throw new Fail(429, "Too many requests");
            }
            return allowed.Values<string>().ToList();
        }

        // connector_key: header (single or JSON array), query or form field, or body field
        void Keys(Call call, string header, List<string> allowed)
        {
            var raw = header ?? call.Arg("connector_key");
            var body = call.Body["connector_key"];
            call.Keys = raw != null ? (raw.StartsWith("[") ? JArray.Parse(raw).Values<string>().ToList() : new List<string> { raw })
                : body is JArray a ? a.Values<string>().ToList() : new List<string>();
            if (call.Op == "connector/list") return;
            if (call.Keys.Count == 0) throw new Fail(400, "connector_key is required");
            foreach (var k in call.Keys.Where(k => !allowed.Contains(k) || !connectors.ContainsKey(k)))
                throw new Fail(403, $"Connector {k} is not allowed");
        }

        void Advance()
        {
            foreach (var t in tasks.Where(t => t.State == "Translate" && (DateTime.UtcNow - t.Created).TotalSeconds >= CompletionSeconds))
            {
                t.Result = Translate(t.Content, t.Job.Locale);
                t.State = "Completed";
                t.Completed = t.Updated = DateTime.UtcNow;
            }
        }

        object Dispatch(Call c, List<string> allowed)
        {
            var ck = c.Ck;
            var conn = ck == null ? null : connectors[ck];
            switch (c.Method + " " + c.Op)
            {
                case "GET connector/list":
                    return new JArray(allowed.Select(k => new JObject { ["connector_key"] = k, ["connector_name"] = connectors[k]["connector_name"] }));
                case "GET connector/config":
                    return Config(conn);
                case "GET context/config":
                    return new JObject { ["xslt_configs"] = conn["xslt_configs"] };
                case "POST context/upload/html":
                case "POST context/upload/zip":
                case "POST context/upload/xslt":
                {
                    var file = c.File("preview_file");
                    var id = "ctx" + ++lastId;
                    files[id] = file.Value;
                    return new JObject { ["context_url"] = $"{BaseUrl}context/{id}/{c.Arg("html_file_name") ?? file.Key}" };
                }
                case "POST content/upload/reference":
                {
                    var id = "ref" + ++lastId;
                    files[id] = c.File("file").Value;
                    return new JObject { ["reference_id"] = id };
                }
                case "POST content/upload/data":
                    return AddContent(c, conn, Convert.FromBase64String(c.Arg("file_data") ?? throw new Fail(400, "file_data is required")));
                case "POST content/upload/file":
                    return AddContent(c, conn, c.File("file").Value);
                case "GET content/list":
                    return Page(c, contents.Values.Where(o => (string)o["connector_key"] == ck).Select(o => (JObject)o.DeepClone()), "content_list");
                case "POST content/history":
                    return History(c);
                case "POST content/submit":
                    return Submit(c, conn);
                case "POST submission/created":
                    SubmissionOf(c).Transport = c.Arg("transport_submission_id") ?? throw new Fail(400, "transport_submission_id is required");
                    return null;
                case "PUT submission/attribute":
                    SubmissionOf(c).Attributes.Merge(c.Body["attributes"]);
                    return null;
                case "POST submission/list":
                    return Page(c, SearchSubmissions(c).Select(SubmissionJson), "submission_list");
                case "GET submission/status":
                    return SubmissionJson(SubmissionOf(c))["state"];
                case "GET submission/jobs":
                {
                    var s = SubmissionOf(c);
                    return Page(c, jobs.Where(j => j.Sub == s).Select(JobJson), "jobs_list");
                }
                case "GET submission/tasks":
                {
                    var s = SubmissionOf(c);
                    return Page(c, tasks.Where(t => t.Job.Sub == s).Select(TaskJson), "tasks_list");
                }
                case "GET submission/wordcount":
                {
                    var s = SubmissionOf(c);
                    return new JObject { ["wordcount_data"] = new JArray(jobs.Where(j => j.Sub == s).Select(j => new JObject
                    {
                        ["target_locale"] = Locale(j.Locale), ["current_state"] = JobJson(j)["state"]["state_name"], ["wordcount_summary"] = Words(TasksOf(j))
                    })) };
                }
                case "POST submission/cancel":
                {
                    var s = SubmissionOf(c);
                    foreach (var t in tasks.Where(t => t.Job.Sub == s && t.State != "Delivered")) Cancel(t);
                    return null;
                }
                case "POST submission/download/deliverable":
                {
                    var s = SubmissionOf(c);
                    var done = tasks.Where(t => t.Job.Sub == s && t.Result != null && !t.Cancelled).ToList();
                    if (done.Count == 0) throw new Fail(400, $"Submission {s.Id} has no translated content yet");
                    var zip = new MemoryStream();
                    using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                        foreach (var t in done)
                            using (var entry = archive.CreateEntry($"{t.Job.Locale}/{t.Content["name"]}").Open())
                                entry.Write(t.Result, 0, t.Result.Length);
                    return zip.ToArray();
                }
                case "POST job/list":
                    return Page(c, SearchJobs(c).Select(JobJson), "jobs_list");
                case "GET job/status":
                    return JobJson(JobOf(c))["state"];
                case "GET job/tasks":
                    return Page(c, TasksOf(JobOf(c)).Select(TaskJson), "tasks_list");
                case "GET job/wordcount":
                    return Words(TasksOf(JobOf(c)));
                case "POST job/cancel":
                    foreach (var t in TasksOf(JobOf(c)).Where(t => t.State != "Delivered")) Cancel(t);
                    return null;
                case "POST task/list":
                    return Page(c, SearchTasks(c).Select(TaskJson), "tasks_list");
                case "GET task/download":
                    return TaskOf(c).Result ?? throw new Fail(400, $"Task {c.Arg("task_id")} is not translated yet");
                case "POST task/download/confirm":
                {
                    var t = TaskOf(c);
                    if (t.Result == null || t.Cancelled) throw new Fail(400, $"Task {t.Id} has nothing to deliver");
                    t.State = "Delivered";
                    t.Updated = DateTime.UtcNow;
                    return new JObject { ["is_success"] = true };
                }
                case "POST task/error":
                {
                    var t = TaskOf(c);
                    t.Error = c.Arg("error_message") ?? "Error";
                    t.Updated = DateTime.UtcNow;
                    return null;
                }
                case "PUT task/metadata":
                {
                    var failed = new JArray();
                    foreach (var id in c.Body["task_ids"]?.Values<long>() ?? Enumerable.Empty<long>())
                    {
                        var t = tasks.FirstOrDefault(x => x.Id == id && c.Keys.Contains(x.Job.Sub.Ck));
                        if (t == null) failed.Add(new JObject { ["task_id"] = id, ["message"] = "Task not found" });
                        else t.Metadata.Merge(c.Body["task_metadata"]);
                    }
                    return new JObject { ["failed_task_id"] = failed };
                }
                case "POST task/upload":
                    TaskOf(c).Updated = DateTime.UtcNow;
                    return null;
                case "POST task/cancel":
                {
                    var t = TaskOf(c);
                    if (t.State == "Delivered") throw new Fail(400, $"Task {t.Id} is already delivered");
                    Cancel(t);
                    return null;
                }
                case "POST task/cancel/confirm":
                {
                    var t = TaskOf(c);
                    if (!t.Cancelled) throw new Fail(400, $"Task {t.Id} is not cancelled");
                    t.CancelConfirmed = true;
                    return null;
                }
                case "GET datastore":
                    return new JObject { ["datastore"] = Store(ck).Count == 0 ? null : Store(ck).ToString(Formatting.None) };
                case "POST datastore":
                    stores[ck] = c.Body["datastore"] as JObject ?? throw new Fail(400, "datastore must be a JSON object");
                    return null;
                case "GET datastore/key":
                {
                    var raw = c.Arg("datastore_keys") ?? "";
                    var keys = raw.StartsWith("[") ? JArray.Parse(raw).Values<string>() : new[] { raw };
                    return new JObject { ["datastore_keys"] = new JArray(keys.Where(k => Store(ck)[k] != null).Select(k => new JObject { [k] = Store(ck)[k].ToString(Formatting.None) })) };
                }
                case "PUT datastore/key":
                    foreach (var p in c.Body.Properties().Where(p => p.Name != "connector_key")) Store(ck)[p.Name] = p.Value;
                    return null;
                case "DELETE datastore/key":
                    foreach (var k in c.Body["datastore_keys"]?.Values<string>() ?? Enumerable.Empty<string>()) Store(ck).Remove(k);
                    return null;
                case "GET datastore/key/list":
                    return new JObject { ["data_store_keys"] = new JArray(Store(ck).Properties().Select(p => p.Name)) };
                case "POST util/log":
                {
                    var failed = new JArray();
                    foreach (JObject e in c.Body["logs"] ?? new JArray())
                    {
                        if (!new[] { "debug", "info", "warn", "error" }.Contains((string)e["level"])) { failed.Add(e); continue; }
                        e["connector_key"] = ck;
                        lock (Logs) Logs.Add(e);
                        Log?.WriteLine($"log {ck} [{e["level"]}] {e["message"]}");
                    }
                    return failed;
                }
                case "POST util/notify":
                    c.Body["connector_key"] = ck;
                    Notifications.Add(c.Body);
                    Log?.WriteLine($"notify {ck}: {c.Body["subject"]} {c.Body["message"]}");
                    return null;
                default:
                    throw new Fail(404, $"Unknown endpoint {c.Method} {c.Op}");
            }
        }

        JObject Config(JObject conn)
        {
            var source = conn["source_locales"].Values<string>().ToList();
            var target = conn["target_locales"].Values<string>().ToList();
            return new JObject
            {
                ["supported_locales"] = new JArray(source.Concat(target).Distinct().Select(l => new JObject
                {
                    ["locale_label"] = Display(l), ["pd_locale"] = l, ["connector_locale"] = l, ["is_source"] = source.Contains(l)
                })),
                ["language_directions"] = new JArray(from s in source from t in target select new JObject { ["source_locale"] = s, ["target_locale"] = t }),
                ["file_types"] = conn["file_types"],
                ["submission_options"] = new JObject { ["attributes"] = conn["attributes"], ["config"] = new JArray() },
                ["available_states"] = new JObject { ["submission"] = new JArray(SubmissionStates), ["job"] = new JArray(JobStates), ["task"] = new JArray(TaskStates) },
                ["workflows"] = conn["workflows"],
                ["is_multi_source_locale_supported"] = source.Count > 1,
                ["connector_name"] = conn["connector_name"],
                ["connector_type"] = conn["connector_type"]
            };
        }

        JObject AddContent(Call c, JObject conn, byte[] bytes)
        {
            var type = c.Arg("file_type");
            if (!conn["file_types"].Values<string>().Contains(type)) throw new Fail(400, $"File type {type} is not supported by connector {c.Ck}");
            var name = c.Arg("name") ?? throw new Fail(400, "name is required");
            var id = Guid.NewGuid().ToString("N");
            var now = Ms(DateTime.UtcNow);
            var o = new JObject
            {
                ["_id"] = id, ["content_id"] = id, ["connector_key"] = c.Ck, ["name"] = name, ["file_type"] = type, ["status"] = "Uploaded",
                ["is_translatable"] = true, ["node_metadata"] = c.Arg("metadata"), ["created_at"] = now,
                ["updated_at"] = long.TryParse(c.Arg("last_updated"), out var updated) ? updated : now,
                ["sequence_number"] = double.TryParse(c.Arg("sequence_number"), NumberStyles.Float, CultureInfo.InvariantCulture, out var seq) ? (long)seq : 0
            };
            foreach (var field in new[] { "unique_identifier", "path", "submitter", "context_url", "public_preview_url", "change_detection_data", "source_locale", "version" })
                o[field] = c.Arg(field);
            o["created_by"] = o["updated_by"] = o["submitter"];
            contents[id] = o;
            files[id] = bytes;
            return new JObject { ["name"] = name, ["content_id"] = id };
        }

        JObject History(Call c)
        {
            var b = c.Body;
            var targets = b["target_locales"]?.Values<string>().ToList() ?? new List<string>();
            var ids = b["content"]?.Select(i => (string)i["unique_identifier"]).ToList() ?? new List<string>();
            var found = tasks.Where(t => c.Keys.Contains(t.Job.Sub.Ck) && t.Result != null && ids.Contains((string)t.Content["unique_identifier"])
                    && (targets.Count == 0 || targets.Contains(t.Job.Locale)) && (b["source_locale"] == null || (string)b["source_locale"] == t.Job.Sub.Source))
                .Select(t => new JObject
                {
                    ["last_updated"] = Ms(t.Completed), ["version"] = t.Content["version"], ["unique_identifier"] = t.Content["unique_identifier"], ["task_id"] = t.Id,
                    ["change_detection_data"] = t.Content["change_detection_data"], ["source_connector_locale"] = t.Job.Sub.Source, ["target_connector_locale"] = t.Job.Locale
                }).ToList();
            if (found.Count == 0) throw new Fail(404, "No content history found");
            return new JObject { ["content_history"] = new JArray(found) };
        }

        JObject Submit(Call c, JObject conn)
        {
            var b = c.Body;
            var source = (string)b["source_locale"];
            if (!conn["source_locales"].Values<string>().Contains(source)) throw new Fail(400, $"Source locale {source} is not supported by connector {c.Ck}");
            var pairs = new List<(string content, string locale)>();
            if (b["content_list_locale"] is JArray perContent && perContent.Count > 0)
                pairs.AddRange(from e in perContent from l in e["target_locale"].Values<string>() select ((string)e["content_id"], l));
            else if (b["content_list"] is JArray list && b["target_locale"] is JArray locales)
                pairs.AddRange(from id in list.Values<string>() from l in locales.Values<string>() select (id, l));
            if (pairs.Count == 0) throw new Fail(400, "content_list and target_locale are required");
            foreach (var p in pairs)
            {
                if (!contents.TryGetValue(p.content, out var content) || (string)content["connector_key"] != c.Ck) throw new Fail(404, $"Content {p.content} not found");
                if (!conn["target_locales"].Values<string>().Contains(p.locale)) throw new Fail(400, $"Target locale {p.locale} is not supported by connector {c.Ck}");
            }
            foreach (var reference in b["reference_file_list"]?.Values<string>() ?? Enumerable.Empty<string>())
                if (!reference.StartsWith("ref") || !files.ContainsKey(reference)) throw new Fail(404, $"Reference file {reference} not found");
            var now = DateTime.UtcNow;
            var s = new Submission
            {
                Id = ++lastId, Ck = c.Ck, Name = (string)b["submission_name"] ?? throw new Fail(400, "submission_name is required"), Submitter = (string)b["submitter"], Source = source,
                Created = now, Due = b["due_date"] != null ? Epoch.AddMilliseconds((long)b["due_date"]) : now.AddDays(7),
                Attributes = b["attributes"] as JObject ?? new JObject(), Config = b["config"] as JObject ?? new JObject()
            };
            submissions.Add(s);
            var created = new JArray();
            foreach (var byLocale in pairs.GroupBy(p => p.locale))
            {
                var j = new Job { Id = ++lastId, Sub = s, Locale = byLocale.Key, Created = now };
                jobs.Add(j);
                created.Add(new JObject { ["job_id"] = j.Id, ["connector_locale"] = j.Locale });
                foreach (var p in byLocale) tasks.Add(new Task { Id = ++lastId, Job = j, Content = contents[p.content], Created = now, Updated = now });
            }
            return new JObject { ["submission_id"] = s.Id, ["jobs"] = created };
        }

        IEnumerable<Submission> SearchSubmissions(Call c)
        {
            var b = c.Body;
            var states = b["state"]?.Values<string>().ToList();
            var attributes = b["attributes"] as JArray;
            return submissions.Where(s => c.Keys.Contains(s.Ck)
                && (states == null || states.Count == 0 || states.Contains(StateOf(TasksOf(s), "Translate")))
                && Is(b, "submission_id", s.Id) && Is(b, "submitter", s.Submitter) && Is(b, "submission_name", s.Name)
                && Flag(b, "is_cancelled", TasksOf(s).All(t => t.Cancelled)) && Flag(b, "is_error", TasksOf(s).Any(t => t.Error != null))
                && (b["search_string"] == null || s.Name.IndexOf((string)b["search_string"], StringComparison.OrdinalIgnoreCase) >= 0)
                && (attributes == null || attributes.OfType<JObject>().SelectMany(o => o.Properties()).All(p => JToken.DeepEquals(s.Attributes[p.Name], p.Value))));
        }

        IEnumerable<Job> SearchJobs(Call c)
        {
            var b = c.Body;
            var states = b["state"]?.Values<string>().ToList();
            return jobs.Where(j => c.Keys.Contains(j.Sub.Ck)
                && (states == null || states.Count == 0 || states.Contains(StateOf(TasksOf(j), "In Progress")))
                && Is(b, "submission_id", j.Sub.Id) && Is(b, "job_id", j.Id) && Is(b, "submitter", j.Sub.Submitter) && Is(b, "locale", j.Locale)
                && Is(b, "submissionName", j.Sub.Name) && Flag(b, "is_cancelled", TasksOf(j).All(t => t.Cancelled)) && Flag(b, "is_error", TasksOf(j).Any(t => t.Error != null)));
        }

        IEnumerable<Task> SearchTasks(Call c)
        {
            var b = c.Body;
            var states = b["state"]?.Values<string>().ToList();
            var targets = b["target_locales"]?.Values<string>().ToList();
            var ids = b["unique_identifiers"]?.Values<string>().ToList();
            return tasks.Where(t => c.Keys.Contains(t.Job.Sub.Ck)
                && (states == null || states.Count == 0 || states.Contains(t.State))
                && (targets == null || targets.Count == 0 || targets.Contains(t.Job.Locale))
                && (ids == null || ids.Count == 0 || ids.Contains((string)t.Content["unique_identifier"]))
                && Is(b, "source_locale", t.Job.Sub.Source) && Is(b, "submission_id", t.Job.Sub.Id) && Is(b, "submission_name", t.Job.Sub.Name)
                && Is(b, "submitter", t.Job.Sub.Submitter) && Is(b, "path", (string)t.Content["path"])
                && Flag(b, "is_cancelled", t.Cancelled) && Flag(b, "is_error", t.Error != null) && Flag(b, "confirm_cancel", t.CancelConfirmed)
                && (b["search_string"] == null || ((string)t.Content["name"]).IndexOf((string)b["search_string"], StringComparison.OrdinalIgnoreCase) >= 0)
                && (b["start_date"] == null || Ms(t.Created) >= (long)b["start_date"]) && (b["end_date"] == null || Ms(t.Created) <= (long)b["end_date"]));
        }

        static bool Is<T>(JObject b, string name, T value) => b[name] == null || b[name].Type == JTokenType.Null || Equals(b[name].ToObject<T>(), value);
        static bool Flag(JObject b, string name, bool value) => b[name] == null || b[name].Type == JTokenType.Null || ((int)b[name] != 0) == value;

        Submission SubmissionOf(Call c) { var id = c.Id("submission_id"); return submissions.FirstOrDefault(s => s.Id == id && c.Keys.Contains(s.Ck)) ?? throw new Fail(404, $"Submission {id} not found"); }
        Job JobOf(Call c) { var id = c.Id("job_id"); return jobs.FirstOrDefault(j => j.Id == id && c.Keys.Contains(j.Sub.Ck)) ?? throw new Fail(404, $"Job {id} not found"); }
        Task TaskOf(Call c) { var id = c.Id("task_id"); return tasks.FirstOrDefault(t => t.Id == id && c.Keys.Contains(t.Job.Sub.Ck)) ?? throw new Fail(404, $"Task {id} not found"); }
        List<Task> TasksOf(Job j) => tasks.Where(t => t.Job == j).ToList();
        List<Task> TasksOf(Submission s) => tasks.Where(t => t.Job.Sub == s).ToList();
        JObject Store(string ck) => stores.TryGetValue(ck, out var s) ? s : stores[ck] = new JObject();

        static void Cancel(Task t) { t.Cancelled = true; t.State = "Cancelled"; t.Updated = DateTime.UtcNow; }

        static string StateOf(List<Task> ts, string working)
        {
            var live = ts.Where(t => !t.Cancelled).ToList();
            if (live.Count == 0) return "Cancelled";
            if (live.All(t => t.State == "Delivered")) return "Delivered";
            return live.All(t => t.Result != null) ? "Completed" : working;
        }

        static JObject State(string name, string[] names, List<Task> ts) => new JObject
        {
            ["state_name"] = name, ["state_number"] = Array.IndexOf(names, name), ["last_update_date"] = Ms(ts.Max(t => t.Updated))
        };

        JObject SubmissionJson(Submission s)
        {
            var ts = TasksOf(s);
            var state = StateOf(ts, "Translate");
            return new JObject
            {
                ["state"] = State(state, SubmissionStates, ts), ["submitter"] = s.Submitter, ["created_at"] = Ms(s.Created), ["due_date"] = Ms(s.Due),
                ["submission_name"] = s.Name, ["submission_id"] = s.Id, ["source_locale"] = Locale(s.Source),
                ["pd_submission_id"] = s.Transport == null ? new JObject() : new JObject { [s.Ck] = s.Transport },
                ["language_jobs"] = new JArray(jobs.Where(j => j.Sub == s).Select(j => new JObject(JobJson(j).Properties()
                    .Where(p => new[] { "state", "created_at", "translated_date", "target_locale", "job_id" }.Contains(p.Name))))),
                ["is_cancelled"] = state == "Cancelled", ["is_error"] = ts.Any(t => t.Error != null), ["is_overdue"] = Overdue(s, state),
                ["config"] = s.Config, ["attributes"] = s.Attributes, ["connector_key"] = s.Ck
            };
        }

        JObject JobJson(Job j)
        {
            var ts = TasksOf(j);
            var state = StateOf(ts, "In Progress");
            var o = new JObject
            {
                ["state"] = State(state, JobStates, ts), ["submitter"] = j.Sub.Submitter, ["created_at"] = Ms(j.Created), ["due_date"] = Ms(j.Sub.Due),
                ["submission_name"] = j.Sub.Name, ["submission_id"] = j.Sub.Id, ["job_id"] = j.Id, ["source_locale"] = Locale(j.Sub.Source), ["target_locale"] = Locale(j.Locale),
                ["is_cancelled"] = state == "Cancelled", ["is_error"] = ts.Any(t => t.Error != null), ["is_overdue"] = Overdue(j.Sub, state), ["connector_key"] = j.Sub.Ck
            };
            if (state == "Completed" || state == "Delivered") o["translated_date"] = Ms(ts.Max(t => t.Completed));
            return o;
        }

        JObject TaskJson(Task t)
        {
            var s = t.Job.Sub;
            var c = t.Content;
            var o = new JObject
            {
                ["submission_id"] = s.Id, ["job_id"] = t.Job.Id, ["task_id"] = t.Id, ["node_id"] = c["content_id"], ["content_id"] = c["content_id"], ["name"] = c["name"],
                ["node_type"] = c["file_type"], ["unique_identifier"] = c["unique_identifier"], ["state"] = t.State, ["status"] = t.State,
                ["target_locale"] = Locale(t.Job.Locale), ["source_locale"] = Locale(s.Source), ["submission_name"] = s.Name, ["last_updated"] = Ms(t.Updated),
                ["metadata"] = t.Metadata, ["error_message"] = t.Error, ["is_cancelled"] = t.Cancelled, ["is_error"] = t.Error != null, ["confirm_cancel"] = t.CancelConfirmed,
                ["path"] = c["path"], ["sequence_number"] = c["sequence_number"], ["created_at"] = Ms(t.Created), ["pd_submission_id"] = new JArray(),
                ["submitter"] = s.Submitter, ["connector_key"] = s.Ck, ["connector_name"] = connectors[s.Ck]["connector_name"]
            };
            if (t.Result != null) o["completion_date"] = Ms(t.Completed);
            return o;
        }

        static bool Overdue(Submission s, string state) => s.Due < DateTime.UtcNow && state != "Completed" && state != "Delivered" && state != "Cancelled";

        static JObject Page(Call c, IEnumerable<JObject> items, string name)
        {
            var all = items.ToList();
            int size = int.TryParse(c.Arg("page_size"), out var z) && z > 0 ? z : 100;
            int page = int.TryParse(c.Arg("page_number"), out var p) && p > 0 ? p : 1;
            return new JObject
            {
                ["current_page_number"] = page, ["total_records_count"] = all.Count, ["total_result_pages_count"] = (all.Count + size - 1) / size,
                [name] = new JArray(all.Skip((page - 1) * size).Take(size))
            };
        }

        static JObject Locale(string code) => new JObject { ["locale"] = code, ["locale_display_name"] = Display(code) };

        static string Display(string code)
        {
            try { return CultureInfo.GetCultureInfo(code).EnglishName; }
            catch (Exception) { return code; }
        }

        static long Ms(DateTime d) => (long)(d - Epoch).TotalMilliseconds;

        // the text values of a content: string values of JSON, the text between tags of anything else
        IEnumerable<string> Texts(JObject content, string text) => (string)content["file_type"] == "json"
            ? JToken.Parse(text).SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.String).Select(v => (string)v)
            : TextRun.Matches(text).Cast<Match>().Select(m => m.Value);

        JArray Words(List<Task> ts) => new JArray(new JObject
        {
            ["count"] = ts.Sum(t => Texts(t.Content, Encoding.UTF8.GetString(files[(string)t.Content["content_id"]])).Sum(s => Regex.Matches(s, @"[\p{L}\p{N}]+").Count)),
            ["key"] = "total", ["display_name"] = "Total words"
        });

        byte[] Translate(JObject content, string locale)
        {
            string Mark(string s) => string.IsNullOrWhiteSpace(s.Replace("\uFEFF", "")) ? s : Regex.Replace(s, @"^([\s\uFEFF]*)", "$1[" + locale + "] ");
            var text = Encoding.UTF8.GetString(files[(string)content["content_id"]]);
            if ((string)content["file_type"] != "json") return Encoding.UTF8.GetBytes(TextRun.Replace(text, m => Mark(m.Value)));
            var json = JToken.Parse(text);
            foreach (var v in json.SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.String).ToList()) v.Value = Mark((string)v.Value);
            return Encoding.UTF8.GetBytes(json.ToString(Formatting.Indented));
        }
    }
}
