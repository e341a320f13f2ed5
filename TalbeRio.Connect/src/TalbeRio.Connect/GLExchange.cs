/*
 * Talks to the Project Director SOAP services through WCF, mapping their reply types onto the
 * TalbeRio.Connect.Model types. Each public method builds a fresh client or channel factory from
 * the one shared binding and credentials, runs one or two calls through Call, and closes or aborts
 * it. The submission workflow keeps state between calls: initSubmission sets the current
 * submission and its ticket list, uploadTranslatable adds any new submission ticket the service
 * returns, and startSubmission starts every ticket in that list. Calling upload or start before
 * initSubmission throws, because the submission field is still null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using TalbeRio.Connect.Config;
using TalbeRio.Connect.Model;
using TalbeRio.Connect.SubmissionServiceRef;
using TalbeRio.Connect.TargetServiceRef;
using TalbeRio.Connect.DocumentServiceRef;
using TalbeRio.ProjectDirector.WebServices.ProjectServiceRef;
using Project = TalbeRio.Connect.Model.Project;
using Target = TalbeRio.Connect.Model.Target;
using Submission = TalbeRio.Connect.Model.Submission;
using Document = TalbeRio.Connect.Model.Document;
using Metadata = TalbeRio.Connect.SubmissionServiceRef.Metadata;

namespace TalbeRio.Connect
{
    /// <summary>
    /// Client of the Project Director web services (ProjectService, SubmissionService, DocumentService, TargetService).
    /// One instance may send several submissions in a row: each starts with <see cref="initSubmission"/>.
    /// </summary>
    public class GLExchange
    {
        private readonly string servicesUrl;
        private readonly BasicHttpBinding binding;
        private readonly Credentials credentials;
        /// <summary>
        /// Set only by initSubmission; uploadTranslatable and startSubmission read its project
        /// ticket, name, instructions, due date and attributes.
        /// </summary>
        private Submission submission;
        /// <summary>
        /// Ordered list of submission tickets for the current submission. It is cleared and
        /// reseeded by initSubmission and only ever grows after that, with no duplicates added by
        /// uploadTranslatable.
        /// </summary>
        private readonly List<string> submissionTickets = new List<string>();

        public GLExchange(ProjectDirectorConfig config)
        {
            // TrimEnd removes every trailing slash, so a configured url with zero, one or several
            // trailing slashes always ends in exactly one "/services/". Address relies on this and
            // appends the bare service name.
            servicesUrl = new Uri(config.url.TrimEnd('/') + "/services/").AbsoluteUri;
            // text encoding: Mono's MTOM encoder can neither send nor read standard MTOM messages
            binding = new BasicHttpBinding
            {
                MessageEncoding = WSMessageEncoding.Text,
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferSize = int.MaxValue,
                ReaderQuotas = XmlDictionaryReaderQuotas.Max
            };
            // The security mode follows the url scheme. Over https, the username and password set
            // in Credentials.Apply also go out as HTTP Basic authentication. Over plain http, only
            // the SOAP header carries them.
            if (servicesUrl.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            }
            credentials = new Credentials(config.username, config.password, config.userAgent);
        }

        public Project[] getProjects()
        {
            // A null project array from the service becomes an empty result. Nested null arrays
            // (language directions, custom attributes, file format profiles) are likewise mapped
            // to empty arrays rather than null.
            var projects = Call(Channel<ProjectServicePortType>("ProjectService"), f => f.CreateChannel().getUserProjects(new getUserProjectsRequest(true)).@return);
            return (projects ?? new TalbeRio.ProjectDirector.WebServices.ProjectServiceRef.Project[0]).Select(p => new Project
            {
                ticket = p.ticket,
                name = p.name,
                shortcode = p.shortCode,
                languageDirections = (p.projectLanguageDirections ?? new ProjectLanguageDirection[0])
                    .Select(d => new LanguageDirection { sourceLanguage = d.sourceLanguage.locale, targetLanguage = d.targetLanguage.locale }).ToArray(),
                customAttributes = (p.customAttributes ?? new ProjectCustomAttribute[0])
                    .Select(a => new Model.CustomAttribute { name = a.name, type = a.type, mandatory = a.mandatory, values = a.values }).ToArray(),
                fileFormats = (p.fileFormatProfiles ?? new FileFormatProfile[0]).Select(f => f.profileName).ToArray()
            }).ToArray();
        }

        /// <summary>Completed targets of all the user's projects.</summary>
        public Target[] getCompletedTargets(int maxResults)
        {
            // This makes two round trips: the project list is fetched first, and its tickets then
            // scope the target query. A user with no projects sends an empty ticket array.
            string[] projectTickets = getProjects().Select(p => p.ticket).ToArray();
            return ToModel(Call(TargetService(), c => c.getCompletedTargetsByProjects(projectTickets, maxResults)));
        }

        public Target[] getCompletedTargetsByDocuments(string[] documentTickets, int maxResults)
        {
            return ToModel(Call(TargetService(), c => c.getCompletedTargetsByDocuments(documentTickets, maxResults)));
        }

        public Target[] getCancelledTargetsBySubmissions(string[] submissionTickets, int maxResults)
        {
            return ToModel(Call(TargetService(), c => c.getCanceledTargetsBySubmissions(submissionTickets, maxResults)));
        }

        /// <summary>Cancels every target of a document.</summary>
        public string cancelDocument(string documentTicket)
        {
            // This uses the DocumentService port with a channel factory, unlike the per-locale
            // overload below, which goes through TargetService.
            return Call(Channel<DocumentServicePortType>("DocumentService"),
                f => f.CreateChannel().cancelDocument(new cancelDocumentRequest(new DocumentServiceRef.DocumentTicket { ticketId = documentTicket })).@return);
        }

        /// <returns>null when the target cannot be cancelled</returns>
        public string cancelDocument(string documentTicket, string targetLocale)
        {
            return Call(TargetService(),
                c => c.cancelTargetByDocumentId(new TargetServiceRef.DocumentTicket { ticketId = documentTicket }, targetLocale));
        }

        public string sendDownloadConfirmation(string targetTicket)
        {
            return Call(TargetService(), c => c.sendDownloadConfirmation(targetTicket));
        }

        /// <returns>the translated document, or null when it cannot be downloaded</returns>
        public MemoryStream downloadCompletedTarget(string targetTicket)
        {
            // Any failure is turned into null, including network, authentication and fault errors.
            // Callers therefore cannot tell a missing target from a failed call.
            try
            {
                RepositoryItem item = Call(TargetService(), c => c.downloadTargetResource(targetTicket));
                // If either the repository item or its data is null, the method returns null.
                // Otherwise the stream wraps the received byte array starting at position 0.
                return item?.data == null ? null : new MemoryStream(item.data);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Starts a new submission; documents uploaded from now on belong to it.</summary>
        public void initSubmission(Submission submission)
        {
            this.submission = submission;
            // The list is cleared before reseeding so that tickets from the previous submission
            // are never started again. AddRange throws if submission.tickets is null.
            submissionTickets.Clear();
            submissionTickets.AddRange(submission.tickets);
        }

        /// <returns>the document ticket</returns>
        public string uploadTranslatable(Document document)
        {
            // The first ticket in the list ties the document to an existing submission. When the
            // list is empty, submissionTicket is null and the service returns the ticket it
            // assigned, which is then recorded below.
            DocumentInfo info = new DocumentInfo
            {
                projectTicket = submission.project.ticket,
                name = document.name,
                sourceLocale = document.sourceLanguage,
                targetInfos = document.targetLanguages.Select(t => new TargetInfo { targetLocale = t, encoding = document.encoding }).ToArray(),
                instructions = submission.instructions,
                submissionTicket = submissionTickets.FirstOrDefault(),
                clientIdentifier = document.clientIdentifier
            };
            DocumentServiceRef.ResourceInfo resource = new DocumentServiceRef.ResourceInfo
            {
                classifier = document.fileformat,
                name = document.name,
                encoding = document.encoding,
                size = document.data.Length
            };
            // The binary resource goes out with the document name in contentType. With the Text
            // encoding set in the constructor, the bytes travel base64-encoded inside the SOAP
            // body.
            DocumentServiceRef.base64Binary data = new DocumentServiceRef.base64Binary { contentType = document.name, Value = document.data };
            DocumentServiceRef.DocumentTicket ticket = Call(Channel<DocumentServicePortType>("DocumentService"),
                f => f.CreateChannel().submitDocumentWithBinaryResource(new submitDocumentWithBinaryResourceRequest(info, resource, data)).@return);
            // Later uploads reuse the first ticket. A ticket different from all known ones is
            // appended, so startSubmission will start it too.
            if (!submissionTickets.Contains(ticket.submissionTicket))
            {
                submissionTickets.Add(ticket.submissionTicket);
            }
            return ticket.ticketId;
        }

        /// <returns>the tickets of the started submission</returns>
        public string[] startSubmission()
        {
            // The due date is sent as milliseconds since the Unix epoch in UTC. For example, a due
            // date one day after the epoch gives 86400000. A local DateTime is converted to UTC
            // before the subtraction.
            SubmissionInfo info = new SubmissionInfo
            {
                name = submission.name,
                projectTicket = submission.project.ticket,
                dueDate = new Date { date = (long)(submission.dueDate.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds },
                metadata = submission.customAttributes?.Select(a => new Metadata { key = a.Key, value = a.Value }).ToArray()
            };
            // Every collected ticket is started with the same SubmissionInfo, one call and one
            // client each. If one call throws, the exception propagates and the remaining tickets
            // are not started.
            foreach (string ticket in submissionTickets)
            {
                Call(SubmissionService(), c => c.startSubmission(ticket, info));
            }
            // This returns a copy, so callers cannot change the internal list.
            return submissionTickets.ToArray();
        }

        public string[] getSubmissionTickets()
        {
            return submissionTickets.ToArray();
        }

        /// <returns>the submission's id, or 0 when Project Director does not know the ticket</returns>
        public long getSubmissionId(string submissionTicket)
        {
            SubmissionServiceRef.Submission found = Call(SubmissionService(), c => c.findByTicket(submissionTicket));
            // A null reply from findByTicket maps to 0.
            return found?.submissionId ?? 0;
        }

        private static Target[] ToModel(TargetServiceRef.Target[] targets)
        {
            // A null target array from the service maps to an empty array, so callers can iterate
            // the result without a null check.
            return (targets ?? new TargetServiceRef.Target[0]).Select(t => new Target
            {
                ticket = t.ticket,
                documentTicket = t.documentTicket,
                documentName = t.documentName,
                submissionName = t.submissionName,
                targetLocale = t.targetLocale
            }).ToArray();
        }

        private EndpointAddress Address(string service)
        {
            return new EndpointAddress(servicesUrl + service);
        }

        private TargetServicePortTypeClient TargetService()
        {
            TargetServicePortTypeClient client = new TargetServicePortTypeClient(binding, Address("TargetService"));
            credentials.Apply(client.Endpoint, client.ClientCredentials);
            return client;
        }

        private SubmissionServicePortTypeClient SubmissionService()
        {
            SubmissionServicePortTypeClient client = new SubmissionServicePortTypeClient(binding, Address("SubmissionService"));
            credentials.Apply(client.Endpoint, client.ClientCredentials);
            return client;
        }

        private ChannelFactory<T> Channel<T>(string service)
        {
            // Credentials are attached to the factory's endpoint, so every channel later created
            // from this factory carries the same headers.
            ChannelFactory<T> factory = new ChannelFactory<T>(binding, Address(service));
            credentials.Apply(factory.Endpoint, factory.Credentials);
            return factory;
        }

        /// <summary>
        /// This works for both generated clients and channel factories. On success the connection
        /// is closed; on any exception it is aborted instead, because Close can throw or block on a
        /// faulted channel. The original exception is then rethrown unchanged.
        /// </summary>
        private static R Call<C, R>(C connection, Func<C, R> call) where C : ICommunicationObject
        {
            try
            {
                R result = call(connection);
                connection.Close();
                return result;
            }
            catch
            {
                connection.Abort();
                throw;
            }
        }

        /// <summary>Sends the user's credentials as a WS-Security UsernameToken (and as HTTP Basic over https) and the user agent.</summary>
        private class Credentials : IEndpointBehavior, IClientMessageInspector
        {
            private const string Wsse = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
            private readonly string username, password, userAgent;

            public Credentials(string username, string password, string userAgent)
            {
                this.username = username;
                this.password = password;
                this.userAgent = userAgent;
            }

            /// <summary>
            /// This registers the instance as an endpoint behavior. WCF then calls
            /// ApplyClientBehavior when the channel opens, which hooks in the message inspector.
            /// The username and password set here are what the binding uses for Basic transport
            /// authentication.
            /// </summary>
            public void Apply(ServiceEndpoint endpoint, ClientCredentials clientCredentials)
            {
                endpoint.EndpointBehaviors.Add(this);
                clientCredentials.UserName.UserName = username;
                clientCredentials.UserName.Password = password;
            }

            /// <summary>
            /// This runs for each outgoing message and adds a fresh Security header. It sets the
            /// User-Agent by replacing the message's HTTP request property, and only when a user
            /// agent is configured. Returning null means AfterReceiveReply gets no correlation
            /// state.
            /// </summary>
            public object BeforeSendRequest(ref Message request, IClientChannel channel)
            {
                request.Headers.Add(new UsernameToken(username, password));
                if (!string.IsNullOrEmpty(userAgent))
                {
                    HttpRequestMessageProperty http = new HttpRequestMessageProperty();
                    http.Headers[HttpRequestHeader.UserAgent] = userAgent;
                    request.Properties[HttpRequestMessageProperty.Name] = http;
                }
                return null;
            }

            public void AfterReceiveReply(ref Message reply, object correlationState)
            {
            }

            /// <summary>
            /// This is the only behavior hook that does anything. The remaining IEndpointBehavior
            /// members are empty because this class is used only on the client side.
            /// </summary>
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
            {
                clientRuntime.MessageInspectors.Add(this);
            }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
            {
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
            }

            public void Validate(ServiceEndpoint endpoint)
            {
            }

            private class UsernameToken : MessageHeader
            {
                private readonly string username, password;

                public UsernameToken(string username, string password)
                {
                    this.username = username;
                    this.password = password;
                }

                public override string Name => "Security";

                public override string Namespace => Wsse;

                /// <summary>
                /// This writes a UsernameToken element in the WS-Security namespace, holding
                /// Username and Password child elements in the same namespace. The password is
                /// written exactly as configured.
                /// </summary>
                protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
                {
                    writer.WriteStartElement("UsernameToken", Wsse);
                    writer.WriteElementString("Username", Wsse, username);
                    writer.WriteElementString("Password", Wsse, password);
                    writer.WriteEndElement();
                }
            }
        }
    }
}
