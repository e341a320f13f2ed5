// Stand-in for the Project Director translation server: the SOAP web services ProjectService,
// SubmissionService, DocumentService and TargetService, with exactly the operations that
// TalbeRio.Connect.GLExchange calls. SOAP 1.1 with text encoding over plain HTTP on 127.0.0.1, read and
// written with the message classes of the TalbeRio.Connect proxies. The user and the projects come from
// projects.xml; documents, submissions and targets are kept in memory. A delivered target holds a
// pseudo-translation of the uploaded document: its markup kept, each text value marked with the target locale.
// Admin calls (plain HTTP GET or POST), each for all targets of started submissions or those picked by
// ?document=<document ticket>&locale=<locale>: /admin/deliver, /admin/hold (back to translation),
// /admin/cancel (cancelled on the server side). Each answers with the tickets of the targets it changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using TalbeRio.Connect.DocumentServiceRef;
using TalbeRio.Connect.SubmissionServiceRef;
using TalbeRio.Connect.TargetServiceRef;
using TalbeRio.ProjectDirector.WebServices.ProjectServiceRef;
using Submission = TalbeRio.Connect.SubmissionServiceRef.Submission;
using Target = TalbeRio.Connect.TargetServiceRef.Target;
using Metadata = TalbeRio.Connect.SubmissionServiceRef.Metadata;

namespace TalbeRio.Stubs.ProjectDirector
{
    [XmlRoot("ProjectDirector")]
    public class ProjectDirectorData
    {
        public string username;
        public string password;
        public bool hold;
        [XmlElement("project")]
        public Project[] projects;
    }

    public class ProjectDirectorServer : IDisposable
    {
        private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private static readonly Dictionary<string, Type> contracts = new Dictionary<string, Type>
        {
            { "ProjectService", typeof(ProjectServicePortType) },
            { "SubmissionService", typeof(SubmissionServicePortType) },
            { "DocumentService", typeof(DocumentServicePortType) },
            { "TargetService", typeof(TargetServicePortType) }
        };

        private enum State { Translating, Completed, Confirmed, Cancelled }

        private class Sub { public string ticket, name, projectTicket; public long id; public bool started; }

        private class Doc { public string ticket, name; public Sub submission; public byte[] data; }

        private class Tgt { public string ticket, locale; public Doc document; public State state; public byte[] translation; }

        private readonly HttpListener listener = new HttpListener();
        private readonly ProjectDirectorData data;
        private readonly Dictionary<string, Sub> submissions = new Dictionary<string, Sub>();
        private readonly Dictionary<string, Doc> documents = new Dictionary<string, Doc>();
        private readonly List<Tgt> targets = new List<Tgt>();
        private int counter = 1000;

        public string Url { get; }

        public ProjectDirectorServer(int port, string dataFile)
        {
            using (Stream file = File.OpenRead(dataFile))
            {
                data = (ProjectDirectorData)new XmlSerializer(typeof(ProjectDirectorData)).Deserialize(file);
            }
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                lock (this)
                {
                    try
                    {
                        using (HttpListenerResponse response = context.Response)
                        {
                            string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                            if (path.StartsWith("/admin/"))
                            {
                                byte[] text = Encoding.UTF8.GetBytes(string.Join("\n", Admin(path.Substring(7), context.Request.QueryString["document"], context.Request.QueryString["locale"])));
                                response.ContentType = "text/plain; charset=utf-8";
                                response.OutputStream.Write(text, 0, text.Length);
                            }
                            else
                            {
                                Soap(path.StartsWith("/services/") ? path.Substring(10) : path, context.Request, response);
                            }
                        }
                    }
                    catch (IOException e)
                    {
                        Console.Error.WriteLine(e.Message); // the client hung up before its answer was written
                    }
                }
            }
        }

        private void Soap(string service, HttpListenerRequest http, HttpListenerResponse response)
        {
            string action = (http.Headers["SOAPAction"] ?? "").Trim('"');
            Message reply;
            try
            {
                if (!contracts.TryGetValue(service, out Type contract))
                {
                    throw new Exception("No service " + service);
                }
                MethodInfo operation = contract.GetMethods().FirstOrDefault(m => !typeof(Task).IsAssignableFrom(m.ReturnType)
                    && m.GetCustomAttribute<OperationContractAttribute>().Action == action);
                Type requestType = operation?.GetParameters()[0].ParameterType;
                MethodInfo handler = operation == null ? null : GetType().GetMethod(operation.Name, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { requestType }, null);
                if (handler == null)
                {
                    throw new Exception(service + " does not support " + action);
                }
                Message request = Message.CreateMessage(XmlReader.Create(http.InputStream), int.MaxValue, MessageVersion.Soap11);
                CheckUser(request);
                object body = TypedMessageConverter.Create(requestType, action, new XmlSerializerFormatAttribute()).FromMessage(request);
                object result = handler.Invoke(this, new[] { body });
                reply = TypedMessageConverter.Create(operation.ReturnType, operation.GetCustomAttribute<OperationContractAttribute>().ReplyAction, new XmlSerializerFormatAttribute())
                    .ToMessage(result, MessageVersion.Soap11);
            }
            catch (Exception e)
            {
                e = (e as TargetInvocationException)?.InnerException ?? e;
                reply = Message.CreateMessage(MessageVersion.Soap11, MessageFault.CreateFault(new FaultCode("Server", "http://schemas.xmlsoap.org/soap/envelope/"), e.Message), action);
                response.StatusCode = 500;
            }
            response.ContentType = "text/xml; charset=utf-8";
            using (XmlWriter writer = XmlWriter.Create(response.OutputStream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                reply.WriteMessage(writer);
            }
        }

        private void CheckUser(Message request)
        {
            // Only the texts of the Username and Password elements are compared with projects.xml;
            // the WS-Security UsernameToken also defines Nonce, Created and a password Type, which
            // this check ignores.
            int index = request.Headers.FindHeader("Security", Wsse);
            XElement token = index < 0 ? null : XElement.Load(request.Headers.GetReaderAtHeader(index));
            XNamespace wsse = Wsse;
            if (token == null || (string)token.Descendants(wsse + "Username").FirstOrDefault() != data.username
                || (string)token.Descendants(wsse + "Password").FirstOrDefault() != data.password)
            {
                throw new Exception("Authentication failed");
            }
        }

        private string NewTicket(string prefix)
        {
            return prefix + "-" + (++counter);
        }

        // ProjectService

        private getUserProjectsResponse getUserProjects(getUserProjectsRequest request)
        {
            // The request is ignored: every project in projects.xml comes back, whichever user
            // asks.
            return new getUserProjectsResponse(data.projects);
        }

        // DocumentService

        private submitDocumentWithBinaryResourceResponse submitDocumentWithBinaryResource(submitDocumentWithBinaryResourceRequest request)
        {
            DocumentInfo info = request.documentInfo;
            Project project = data.projects.FirstOrDefault(p => p.ticket == info.projectTicket) ?? throw new Exception("Invalid project ticket: " + info.projectTicket);
            if (!project.fileFormatProfiles.Any(f => f.profileName == request.resourceInfo.classifier))
            {
                throw new Exception("Invalid file format profile: " + request.resourceInfo.classifier);
            }
            string[] locales = (info.targetInfos ?? new TargetInfo[0]).Select(t => t.targetLocale).ToArray();
            string[] invalid = locales.Where(l => !project.projectLanguageDirections.Any(d => d.sourceLanguage.locale == info.sourceLocale && d.targetLanguage.locale == l)).ToArray();
            if (locales.Length == 0 || invalid.Length > 0)
            {
                throw new Exception("Invalid language directions: " + info.sourceLocale + " > " + string.Join(", ", invalid));
            }
            Sub submission;
            if (string.IsNullOrEmpty(info.submissionTicket))
            {
                submission = new Sub { ticket = NewTicket("SUB"), id = counter, projectTicket = project.ticket };
                submissions.Add(submission.ticket, submission);
            }
            else if (!submissions.TryGetValue(info.submissionTicket, out submission) || submission.started || submission.projectTicket != project.ticket)
            {
                throw new Exception("Submission " + info.submissionTicket + " cannot take documents");
            }
            Doc document = new Doc { ticket = NewTicket("DOC"), name = info.name, submission = submission, data = request.data.Value };
            documents.Add(document.ticket, document);
            targets.AddRange(locales.Select(l => new Tgt { ticket = NewTicket("TGT"), locale = l, document = document }));
            return new submitDocumentWithBinaryResourceResponse(new TalbeRio.Connect.DocumentServiceRef.DocumentTicket { ticketId = document.ticket, submissionTicket = submission.ticket });
        }

        private cancelDocumentResponse cancelDocument(cancelDocumentRequest request)
        {
            Doc document = FindDocument(request.documentId?.ticketId);
            foreach (Tgt target in targets.Where(t => t.document == document && t.state != State.Confirmed))
            {
                target.state = State.Cancelled;
            }
            return new cancelDocumentResponse(document.ticket);
        }

        private Doc FindDocument(string ticket)
        {
            return ticket != null && documents.TryGetValue(ticket, out Doc document) ? document : throw new Exception("Unknown document: " + ticket);
        }

        // SubmissionService

        private startSubmissionResponse startSubmission(startSubmissionRequest request)
        {
            if (!submissions.TryGetValue(request.submissionId ?? "", out Sub submission) || submission.started)
            {
                throw new Exception("Submission " + request.submissionId + " cannot be started");
            }
            Project project = data.projects.First(p => p.ticket == submission.projectTicket);
            foreach (ProjectCustomAttribute attribute in (project.customAttributes ?? new ProjectCustomAttribute[0]).Where(a => a.mandatory))
            {
                if (!(request.submissionInfo.metadata ?? new Metadata[0]).Any(m => m.key == attribute.name && !string.IsNullOrEmpty(m.value)))
                {
                    throw new Exception("Missing mandatory custom attribute: " + attribute.name);
                }
            }
            submission.name = request.submissionInfo.name;
            submission.started = true;
            // Unless hold is set, starting any submission at once completes every
            // still-translating target of all started submissions, where a real Project Director
            // waits for the translation work.
            if (!data.hold)
            {
                Admin("deliver", null, null);
            }
            return new startSubmissionResponse(submission.ticket);
        }

        private TalbeRio.Connect.SubmissionServiceRef.findByTicketResponse findByTicket(TalbeRio.Connect.SubmissionServiceRef.findByTicketRequest request)
        {
            // Only ticket, submissionId and name are set; any other fields of the Submission
            // message keep their defaults.
            return new TalbeRio.Connect.SubmissionServiceRef.findByTicketResponse(submissions.TryGetValue(request.ticket ?? "", out Sub s)
                ? new Submission { ticket = s.ticket, submissionId = s.id, name = s.name } : null);
        }

        // TargetService

        private Target[] Targets(Func<Tgt, bool> filter, int maxResults)
        {
            IEnumerable<Tgt> found = targets.Where(t => t.document.submission.started && filter(t));
            // Only these five fields are filled; any other fields of the Target message keep their
            // defaults.
            return (maxResults > 0 ? found.Take(maxResults) : found).Select(t => new Target
            {
                ticket = t.ticket,
                documentTicket = t.document.ticket,
                documentName = t.document.name,
                submissionName = t.document.submission.name,
                targetLocale = t.locale
            }).ToArray();
        }

        private getCompletedTargetsByDocumentsResponse getCompletedTargetsByDocuments(getCompletedTargetsByDocumentsRequest request)
        {
            return new getCompletedTargetsByDocumentsResponse(Targets(t => t.state == State.Completed && request.documentTickets.Contains(t.document.ticket), request.maxResults));
        }

        private getCompletedTargetsByProjectsResponse getCompletedTargetsByProjects(getCompletedTargetsByProjectsRequest request)
        {
            return new getCompletedTargetsByProjectsResponse(Targets(t => t.state == State.Completed && (request.projectTickets ?? new string[0]).Contains(t.document.submission.projectTicket), request.maxResults));
        }

        private getCanceledTargetsBySubmissionsResponse getCanceledTargetsBySubmissions(getCanceledTargetsBySubmissionsRequest request)
        {
            return new getCanceledTargetsBySubmissionsResponse(Targets(t => t.state == State.Cancelled && request.submissionTickets.Contains(t.document.submission.ticket), request.maxResults));
        }

        private cancelTargetByDocumentIdResponse cancelTargetByDocumentId(cancelTargetByDocumentIdRequest request)
        {
            Doc document = FindDocument(request.documentId?.ticketId);
            Tgt target = targets.FirstOrDefault(t => t.document == document && t.locale == request.targetLocale) ?? throw new Exception("Document " + document.ticket + " has no target " + request.targetLocale);
            if (target.state == State.Confirmed)
            {
                return new cancelTargetByDocumentIdResponse(null);
            }
            target.state = State.Cancelled;
            return new cancelTargetByDocumentIdResponse(target.ticket);
        }

        private Tgt FindTarget(string ticket, params State[] states)
        {
            Tgt target = targets.FirstOrDefault(t => t.ticket == ticket) ?? throw new Exception("Unknown target: " + ticket);
            return states.Contains(target.state) ? target : throw new Exception("Target " + ticket + " is " + target.state);
        }

        private downloadTargetResourceResponse downloadTargetResource(downloadTargetResourceRequest request)
        {
            return new downloadTargetResourceResponse(new RepositoryItem { data = FindTarget(request.targetId, State.Completed, State.Confirmed).translation });
        }

        private sendDownloadConfirmationResponse sendDownloadConfirmation(sendDownloadConfirmationRequest request)
        {
            FindTarget(request.targetId, State.Completed, State.Confirmed).state = State.Confirmed;
            return new sendDownloadConfirmationResponse(request.targetId);
        }

        // admin

        private IEnumerable<string> Admin(string command, string documentTicket, string locale)
        {
            State from = command == "hold" ? State.Completed : State.Translating;
            State to = command == "deliver" ? State.Completed : command == "cancel" ? State.Cancelled : State.Translating;
            List<string> changed = new List<string>();
            foreach (Tgt target in targets.Where(t => t.document.submission.started && (string.IsNullOrEmpty(documentTicket) || t.document.ticket == documentTicket) && (string.IsNullOrEmpty(locale) || t.locale == locale)))
            {
                if (target.state == from || (to == State.Cancelled && target.state == State.Completed))
                {
                    target.state = to;
                    target.translation = to == State.Completed ? Translate(target.document.data, target.locale) : null;
                    changed.Add(target.ticket);
                }
            }
            return changed;
        }

        private static byte[] Translate(byte[] source, string locale)
        {
            XDocument document = XDocument.Load(new MemoryStream(source), LoadOptions.PreserveWhitespace);
            foreach (XText text in document.DescendantNodes().OfType<XText>().Where(t => !string.IsNullOrWhiteSpace(t.Value)))
            {
                text.Value = "[" + locale + "] " + text.Value;
            }
            MemoryStream translated = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(translated, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                document.Save(writer);
            }
            return translated.ToArray();
        }
    }
}
