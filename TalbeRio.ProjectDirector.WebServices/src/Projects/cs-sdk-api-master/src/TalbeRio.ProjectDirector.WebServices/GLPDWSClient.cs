/*
 * Wraps a server's project, target, submission and document SOAP services behind one client, all
 * reached from a single configured base URL. The constructor calls SetPDConfig, which picks a
 * plain or HTTPS binding and builds the username token and four endpoint addresses that every
 * later call reuses. Each service method builds a request, opens a fresh WcfServiceClient in a
 * using block, copies the call's @return out of a lambda into a local, and returns it. Uploads and
 * StartSubmission depend on earlier calls: SetSubmissionConfig or SetProject stores the current
 * project, and SetSubmissionLanguages stores the source and target locales that the shorter
 * UploadFile overloads read.
 */
using System;
using System.Net;
using System.ServiceModel;
using System.Collections;
using TalbeRio.ProjectDirector.WebServices.ProjectServiceRef;
using TalbeRio.ProjectDirector.WebServices.TargetServiceRef;
using TalbeRio.ProjectDirector.WebServices.SubmissionServiceRef;
using TalbeRio.ProjectDirector.WebServices.DocumentServiceRef;
using System.Collections.Generic;
using TalbeRio.ProjectDirector.WebServices.Proxy;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;


namespace TalbeRio.ProjectDirector.WebServices
{
    /// <summary>
    /// Holds per-instance connection and submission state, so one instance serves one server and
    /// one current project at a time; the usual order is constructor, SetSubmissionConfig (or
    /// SetProject), SetSubmissionLanguages, UploadFile per document, then StartSubmission.
    /// </summary>
    public class GLPDWSClient
    {
        private GLPDConfig pdConfig;
        /// <summary>
        /// Read by ValidateFileFormat and by the UploadFile overloads for mime type, profile and
        /// encoding, so SetSubmissionConfig must run before any upload.
        /// </summary>
        private GLSubmissionConfig submissionConfig;
        /// <summary>
        /// The current project, set only by SetProject or ValidateSubmissionConfig; uploads,
        /// language checks and StartSubmission use its ticket, language directions and file format
        /// profiles.
        /// </summary>
        private Project project;
        /// <summary>
        /// Chosen in SetPDConfig from the URL scheme and changed in place by SetTimeOut, so the
        /// timeouts apply to the clients opened after that call.
        /// </summary>
        private BasicHttpBinding binding;
        /// <summary>
        /// Set together with targetLanguages only after ValidateLanguages accepts them; the shorter
        /// UploadFile overloads pass both on.
        /// </summary>
        private string sourceLanguage;
        private string[] targetLanguages;
        public UsernameToken USERNAMETOKEN;
        public EndpointAddress PROJECT_ENDPOINT_ADDRESS, TARGET_ENDPOINT_ADDRESS, SUBMISSION_ENDPOINT_ADDRESS, DOCUMENT_ENDPOINT_ADDRESS;

        public GLPDWSClient(GLPDConfig config)
        {
            SetPDConfig(config);
        }

        /// <summary>
        /// Produces milliseconds since 1970-01-01 UTC. For example, 1970-01-02 00:00 gives
        /// 86,400,000. The subtraction works on raw ticks, and the input's Kind is not converted.
        /// </summary>
        public SubmissionServiceRef.Date ConvertDate(DateTime dateString)
        {
            SubmissionServiceRef.Date dt = new SubmissionServiceRef.Date();
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dt.date = (long)(dateString - epoch).TotalMilliseconds;
            return dt;
        }

        /// <summary>
        /// Cancels the target for one locale of a document. It returns true once the service call
        /// completes without throwing, and service errors propagate to the caller.
        /// </summary>
        public bool CancelDocument(string documentTicket, string tlocale)
        {
            TargetServiceRef.DocumentTicket docId = new TargetServiceRef.DocumentTicket();
            docId.ticketId = documentTicket;

            cancelTargetByDocumentIdRequest request = new cancelTargetByDocumentIdRequest();
            request.documentId = docId;
            request.targetLocale = tlocale;

            string retVal = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    retVal = client.Service.cancelTargetByDocumentId(request).@return;
                });
            }
            return true;
        }

        /// <summary>
        /// Fetches the translated resource for a target ticket through the target service and
        /// returns it as the server sent it, which may be null.
        /// </summary>
        public RepositoryItem DownloadTargetResource(string targetTicket)
        {
            downloadTargetResourceRequest request = new downloadTargetResourceRequest();
            request.targetId = targetTicket;

            sendDownloadConfirmationRequest request1 = new sendDownloadConfirmationRequest();
            request1.targetId = targetTicket;

            RepositoryItem repositoryItem = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    repositoryItem = client.Service.downloadTargetResource(request).@return;
                });
            }
            return repositoryItem;
        }

        /// <summary>
        /// Looks a project up by its short code. Any failure is rethrown as a plain Exception: a
        /// message that is exactly "java.lang.NullPointerException" becomes "Invalid Project Code",
        /// and any other message is appended after "Invalid Project Code: ".
        /// </summary>
        public Project FindProjectByShortcode(string projectShortCode)
        {
            try
            {
                findProjectByShortCodeRequest request = new findProjectByShortCodeRequest();
                request.projectShortCode = projectShortCode;
    
                Project project = null;
                using (var client = new WcfServiceClient<ProjectServiceRef.ProjectServicePortType>(binding, PROJECT_ENDPOINT_ADDRESS, USERNAMETOKEN))
                {
                    client.CallServiceMethod(() =>
                    {
                        project = client.Service.findProjectByShortCode(request).@return;
                    });
                }
                return project;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
                if (message.Equals("java.lang.NullPointerException"))
                    throw new Exception("Invalid Project Code");
                else
                    throw new Exception("Invalid Project Code: " + ex.Message);
            }
        }

        /// <summary>
        /// Asks the target service for cancelled targets across several submission tickets, with
        /// maxResults passed through unchanged.
        /// </summary>
        public Target[] GetCancelledTargetsForSubmissions(string[] tickets, int maxResults)
        {
            getCanceledTargetsBySubmissionsRequest requestCancelledTargets = new getCanceledTargetsBySubmissionsRequest()
            {
                submissionTickets = tickets,
                maxResults = maxResults
            };

            Target[] result = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    result = client.Service.getCanceledTargetsBySubmissions(requestCancelledTargets).@return;
                });
            }
            return result;
        }

        /// <summary>
        /// Single-ticket form of GetCancelledTargetsForSubmissions; it wraps the ticket in a
        /// one-element array and sends the same request type.
        /// </summary>
        public Target[] GetCancelledTargetsForSubmission(string ticket, int maxResults)
        {
            string[] tickets = new string[1];
            tickets[0] = ticket;
            getCanceledTargetsBySubmissionsRequest requestCancelledTargets = new getCanceledTargetsBySubmissionsRequest()
            {
                submissionTickets = tickets,
                maxResults = maxResults
            };

            Target[] result = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    result = client.Service.getCanceledTargetsBySubmissions(requestCancelledTargets).@return;
                });
            }
            return result;
        }

        /// <summary>
        /// Runs two calls in sequence: it lists the user's projects, including sub-projects,
        /// through the project service, then asks the target service for cancelled targets across
        /// all of their tickets.
        /// </summary>
        public Target[] GetCancelledTargetsForAllProjects(int maxResults)
        {
            getUserProjectsRequest request = new getUserProjectsRequest();
            request.isSubProjectIncluded = true;
                
            Project[] projects = null;
            using (var client = new WcfServiceClient<ProjectServiceRef.ProjectServicePortType>(binding, PROJECT_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    projects = client.Service.getUserProjects(request).@return;
                });
            }

            // One ticket per returned project, in the same order, to fill the projectTickets field
            // of the second request.
            string[] tickets = new string[projects.Length];
            for (int i = 0; i < projects.Length; i++)
            {
                tickets[i] = projects[i].ticket;
            }

            getCanceledTargetsByProjectsRequest requestCancelledTargets = new getCanceledTargetsByProjectsRequest()
            {
                projectTickets = tickets,
                maxResults = maxResults
            };

            Target[] result = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    result = client.Service.getCanceledTargetsByProjects(requestCancelledTargets).@return;
                });
            }
            return result;
        }

        /// <summary>
        /// Batch query of completed targets for the given submission tickets; the server applies
        /// maxResults.
        /// </summary>
        public Target[] GetCompletedTargetsForSubmissions(string[] tickets, int maxResults)
        {
            getCompletedTargetsBySubmissionsRequest requestCompletedTargets = new getCompletedTargetsBySubmissionsRequest()
            {
                submissionTickets = tickets,
                maxResults = maxResults
            };

            Target[] result = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    result = client.Service.getCompletedTargetsBySubmissions(requestCompletedTargets).@return;
                });
            }
            return result;
        }

        /// <summary>
        /// Single-ticket form of GetCompletedTargetsForSubmissions, using a one-element ticket
        /// array.
        /// </summary>
        public Target[] GetCompletedTargetsForSubmission(string ticket, int maxResults)
        {
            string[] tickets = new string[1];
            tickets[0] = ticket;

            getCompletedTargetsBySubmissionsRequest requestCompletedTargets = new getCompletedTargetsBySubmissionsRequest()
            {
                submissionTickets = tickets,
                maxResults = maxResults
            };

            Target[] result = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    result = client.Service.getCompletedTargetsBySubmissions(requestCompletedTargets).@return;
                });
            }
            return result;
        }

        /// <summary>
        /// Resolves the short code to a project first, so an unknown code fails with
        /// FindProjectByShortcode's "Invalid Project Code" exception before the target service is
        /// contacted.
        /// </summary>
        public Target[] GetCompletedTargetsForProject(string projectCode, int maxResults)
        {
            Project project = null;
            try
            {
                project = FindProjectByShortcode(projectCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            string[] projectTickets = new string[1];
            projectTickets[0] = project.ticket;

            getCompletedTargetsByProjectsRequest requestCompletedTargets = new getCompletedTargetsByProjectsRequest()
            {
                projectTickets = projectTickets,
                maxResults = maxResults
            };

            Target[] result = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    result = client.Service.getCompletedTargetsByProjects(requestCompletedTargets).@return;
                });
            }
            return result;

        }

        /// <summary>
        /// Same two-step flow as GetCancelledTargetsForAllProjects, but for completed targets.
        /// </summary>
        public Target[] GetCompletedTargetsForAllProjects(int maxResults)
        {
            getUserProjectsRequest request = new getUserProjectsRequest();
            request.isSubProjectIncluded = true;
            Project[] projects=null;
            using (var client = new WcfServiceClient<ProjectServiceRef.ProjectServicePortType>(binding, PROJECT_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    projects = client.Service.getUserProjects(request).@return;
                });
            }

            // A null or empty project list stops here with an explicit message, before any ticket
            // array is built.
            if (projects == null || projects.Length==0)
            {
                throw new Exception("User has no projects assigned");
            }
            string[] tickets = new string[projects.Length];
            for (int i = 0; i < projects.Length; i++)
            {
                tickets[i] = projects[i].ticket;
            }

            getCompletedTargetsByProjectsRequest requestCompletedTargets = new getCompletedTargetsByProjectsRequest()
            {
                projectTickets = tickets,
                maxResults = maxResults
            };

            Target[] result = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    result = client.Service.getCompletedTargetsByProjects(requestCompletedTargets).@return;
                });
            }
            return result;
        }

        /// <summary>
        /// Returns the submission for a ticket, or null when the lookup throws, so callers see a
        /// failed call and an unknown ticket the same way.
        /// </summary>
        private Submission GetSubmission(string submissionTicket)
        {
            GLReturnCode result = new GLReturnCode();
            try
            {
                findByTicketRequest findTicket = new findByTicketRequest(submissionTicket);
                Submission submission = null;
                using (var client = new WcfServiceClient<SubmissionServiceRef.SubmissionServicePortType>(binding, SUBMISSION_ENDPOINT_ADDRESS, USERNAMETOKEN))
                {
                    client.CallServiceMethod(() =>
                    {
                        submission = client.Service.findByTicket(findTicket).@return;
                    });
                }
                return submission;
            }
            catch (Exception ex)
            {
                result.errorMessage = ex.Message;
                result.Success = false;
                return null;
            }
        }

        /// <summary>
        /// Returns every project visible to the configured user, including sub-projects, as the
        /// server sent them.
        /// </summary>
        public Project[] GetUserProjects()
        {
            getUserProjectsRequest request = new getUserProjectsRequest();
            request.isSubProjectIncluded = true;
            Project[] projects = null;
            using (var client = new WcfServiceClient<ProjectServiceRef.ProjectServicePortType>(binding, PROJECT_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    projects = client.Service.getUserProjects(request).@return;
                });
            }
            return projects;
        }
        
        /// <summary>
        /// Rebuilds all connection state from the config. The binding is picked from the URL
        /// prefix: a URL starting with "https" uses SecureConstants.BINDING, and any other uses
        /// Constants.BINDING.
        /// </summary>
        public void SetPDConfig(GLPDConfig config)
        {
            pdConfig = config;
            if (config.pdUrl.StartsWith("https"))
            {
                binding = SecureConstants.BINDING;
            }
            else
            {
                binding = Constants.BINDING;
            }
            // The same token object goes with every service client this instance opens, until
            // SetPDConfig runs again.
            USERNAMETOKEN = new UsernameToken() { Id = "1", Username = config.username, Password = config.password };
            // Each endpoint is the string form of the parsed base URL with a fixed service path
            // appended. The Uri constructor throws here if pdUrl is not an absolute URI.
            PROJECT_ENDPOINT_ADDRESS = new EndpointAddress(new Uri(config.pdUrl) + "/services/ProjectService");
            TARGET_ENDPOINT_ADDRESS = new EndpointAddress(new Uri(config.pdUrl) + "/services/TargetService");
            SUBMISSION_ENDPOINT_ADDRESS = new EndpointAddress(new Uri(config.pdUrl) + "/services/SubmissionService");
            DOCUMENT_ENDPOINT_ADDRESS = new EndpointAddress(new Uri(config.pdUrl) + "/services/DocumentService");
            // ServicePointManager is process-wide, so this callback affects every HTTPS connection
            // in the application domain, not just this client. It accepts a certificate only when
            // SslPolicyErrors is None.
            ServicePointManager.ServerCertificateValidationCallback = delegate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None; };
        }

        /// <summary>
        /// Arguments are in seconds. (long)10E6 is 10,000,000 ticks, which is one second, so
        /// sendtimeout 30 becomes 300,000,000 ticks, or 30 seconds.
        /// </summary>
        public void SetTimeOut(int sendtimeout, int receivetimeout)
        {
            TimeSpan t = new TimeSpan(sendtimeout * (long)10E6);
            TimeSpan r = new TimeSpan(receivetimeout * (long)10E6);
            binding.SendTimeout = t;
            binding.ReceiveTimeout = r;
        }

        /// <summary>
        /// Replaces the current project only when the lookup succeeds; on failure the exception
        /// propagates and the previous project stays.
        /// </summary>
        public void SetProject(string projectCode)
        {
            Project project = null;
            try
            {
                project = FindProjectByShortcode(projectCode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            this.project = project;
        }

        /// <summary>
        /// Stores the config before validating it, so the field holds the new config even when
        /// validation throws. On success, ValidateSubmissionConfig also sets the current project.
        /// </summary>
        public void SetSubmissionConfig(GLSubmissionConfig config)
        {
            submissionConfig = config;
            ValidateSubmissionConfig();
        }

        /// <summary>
        /// Requires a current project, because ValidateLanguages reads its language directions. An
        /// empty string from the check means every target is valid. Otherwise neither field changes
        /// and the message is thrown.
        /// </summary>
        public void SetSubmissionLanguages(string source, string[] targets)
        {
            string retVal = ValidateLanguages(project, source, targets);
            if (retVal.Equals(""))
            {
                sourceLanguage = source;
                targetLanguages = targets;
            }
            else
            {
                throw new Exception(retVal);
            }
        }

        /// <summary>
        /// Tells the target service that a target has been downloaded, and returns the service's
        /// string reply.
        /// </summary>
        public string SendDownloadConfirmation(string targetTicket)
        {
            sendDownloadConfirmationRequest request1 = new sendDownloadConfirmationRequest();
            request1.targetId = targetTicket;
            string response = null;
            using (var client = new WcfServiceClient<TargetServiceRef.TargetServicePortType>(binding, TARGET_ENDPOINT_ADDRESS, USERNAMETOKEN))
            {
                client.CallServiceMethod(() =>
                {
                    response = client.Service.sendDownloadConfirmation(request1).@return;
                });
            }
            return response;
        }

        /// <summary>
        /// Checks that the ticket resolves to a submission before starting it; a lookup that fails
        /// for any reason also yields "Invalid Submission Ticket".
        /// </summary>
        public void StartSubmission(string submissionTicket, SubmissionInfo submissionInfo)
        {
            GLReturnCode result = new GLReturnCode();
            Submission submission = GetSubmission(submissionTicket);
            Priority p = new Priority();  
            if (submission == null)
            {
                throw new Exception("Invalid Submission Ticket : " + submissionTicket);
            }

            try {
                // Writes the current project's ticket into the caller's SubmissionInfo object,
                // replacing any value the caller set, so a current project must be set.
                submissionInfo.projectTicket = this.project.ticket;

                startSubmissionRequest requestStartSub = new startSubmissionRequest()
                {
                    submissionId = submissionTicket,
                    submissionInfo = submissionInfo
                };

                string s = null;
                using (var client = new WcfServiceClient<SubmissionServiceRef.SubmissionServicePortType>(binding, SUBMISSION_ENDPOINT_ADDRESS, USERNAMETOKEN))
                {
                    client.CallServiceMethod(() =>
                    {
                        s = client.Service.startSubmission(requestStartSub).@return;
                    });
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// The shorter overloads fill the missing arguments from submissionConfig (mimeType,
        /// fileFormatProfile), from the stored languages, and with null or "" for the rest. They
        /// all end in the ten-argument UploadFile.
        /// </summary>
        public GLReturnCode UploadFile(MemoryStream file, string submissionTicket, string documentName)
        {
            return UploadFile(file, submissionTicket, documentName, null, submissionConfig.mimeType, submissionConfig.fileFormatProfile, null);
        }

        public GLReturnCode UploadFile(MemoryStream file, string submissionTicket, string documentName, string clientIdentifier)
        {
            return UploadFile(file, submissionTicket, documentName, null, submissionConfig.mimeType, submissionConfig.fileFormatProfile, clientIdentifier);
        }

        public GLReturnCode UploadFile(MemoryStream file, string submissionTicket, string documentName, Dictionary<string,string> meta)
        {
            return UploadFile(file, submissionTicket, documentName, meta, submissionConfig.mimeType, submissionConfig.fileFormatProfile, null);
        }

        public GLReturnCode UploadFile(MemoryStream file, string submissionTicket, string documentName, Dictionary<string,string> meta, string mime_type, string classifier, string clientIdentifier)
        {
            return UploadFile(file, submissionTicket, documentName, meta, mime_type, classifier, clientIdentifier, "");
        }

        /// <summary>
        /// Uses the languages stored by SetSubmissionLanguages; if that was never called, both are
        /// null when validated.
        /// </summary>
        public GLReturnCode UploadFile(MemoryStream file, string submissionTicket, string documentName, Dictionary<string, string> meta, string mime_type, string classifier, string clientIdentifier, string instructions)
        {
            return UploadFile(file, submissionTicket, documentName, this.sourceLanguage, this.targetLanguages, meta, mime_type, classifier, clientIdentifier, instructions);
        }

        /// <summary>
        /// Validation failures (no project, bad file format, bad language direction) are thrown to
        /// the caller. Failures while building or sending the request are returned in GLReturnCode
        /// with Success false and the exception message.
        /// </summary>
        public GLReturnCode UploadFile(MemoryStream file, string submissionTicket, string documentName, string sourceLocale, string[] targetLocales, Dictionary<string, string> meta, string mime_type, string classifier, string clientIdentifier, string instructions)
        {
            if (this.project == null)
            {
                throw new Exception("Submitter project not set.");
            }

            ValidateFileFormat(project, mime_type, classifier);
            string retVal = ValidateLanguages(project, sourceLocale, targetLocales);
            if (!retVal.Equals(""))
            {
                throw new Exception(retVal);
            }

            GLReturnCode result = new GLReturnCode();
            try
            {
                // One TargetInfo per target locale, in array order, each carrying the raw
                // submissionConfig.encoding; the UTF-8 fallback below applies only to the
                // resource.
                TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.TargetInfo[] infos = new TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.TargetInfo[targetLocales.Length];
                int index = 0;
                foreach (string tlocale in targetLocales)
                {
                    TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.TargetInfo info = new TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.TargetInfo();
                    info.targetLocale = tlocale;
                    info.encoding = submissionConfig.encoding;
                    infos[index] = info;
                    index++;
                }

                TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.DocumentInfo documentInfo = new TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.DocumentInfo()
                {
                    projectTicket = project.ticket,
                    name = documentName,
                    sourceLocale = sourceLocale,
                    targetInfos = infos
                };
                
                // Metadata is attached only when a dictionary is given. The array is sized by the
                // key count and filled in the dictionary's enumeration order.
                if(meta != null)
                {
                    TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.Metadata[] metadata = new TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.Metadata[meta.Keys.Count];
                    int index1 = 0;
                    foreach (KeyValuePair<string, string> m in meta)
                    {
                        TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.Metadata metadataObj = new TalbeRio.ProjectDirector.WebServices.DocumentServiceRef.Metadata();
                        metadataObj.key = m.Key;
                        metadataObj.value = m.Value;
                        metadata[index1] = metadataObj;
                        index1++;
                    }
                    documentInfo.metadata = metadata;
                }

                documentInfo.instructions = instructions;

                // Resource encoding falls back to "UTF-8" when the config encoding is null or
                // empty.
                string encoding = "UTF-8";
                if(submissionConfig.encoding != null && !submissionConfig.encoding.Equals(""))
                {
                    encoding = submissionConfig.encoding;
                }
                DocumentServiceRef.ResourceInfo resourceInfo = new DocumentServiceRef.ResourceInfo()
                {
                    classifier = classifier,
                    name = documentName,
                    mimeType = mime_type,
                    encoding = encoding,
                    size = file.Length
                };

                // An empty or null submission ticket leaves the field unset.
                if(submissionTicket != null && !submissionTicket.Equals(""))
                {
                    documentInfo.submissionTicket = submissionTicket;
                }

                if(clientIdentifier != null && !clientIdentifier.Equals(""))
                {
                    documentInfo.clientIdentifier = clientIdentifier;
                }

                // The whole stream is copied into the request body with ToArray, and the document
                // name doubles as the content type.
                DocumentServiceRef.base64Binary data = new DocumentServiceRef.base64Binary();
                data.contentType = documentName;
                data.Value = file.ToArray();

                submitDocumentWithBinaryResourceRequest docRequest = new submitDocumentWithBinaryResourceRequest()
                {
                    documentInfo = documentInfo,
                    resourceInfo = resourceInfo,
                    data = data
                };

                DocumentServiceRef.DocumentTicket documentTicket = null;
                using (var client = new WcfServiceClient<DocumentServiceRef.DocumentServicePortType>(binding, DOCUMENT_ENDPOINT_ADDRESS, USERNAMETOKEN))
                {
                    client.CallServiceMethod(() =>
                    {
                        documentTicket = client.Service.submitDocumentWithBinaryResource(docRequest).@return;
                    });
                }

                // Success is set only when the returned document ticket has a non-empty submission
                // ticket. Otherwise result keeps its defaults from new GLReturnCode(). A null
                // ticket object throws here and is caught below.
                if (!documentTicket.submissionTicket.Equals(""))
                {
                    result.submissionTicket = documentTicket.submissionTicket;
                    result.docTicket = documentTicket.ticketId;
                    result.Success = true;
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.errorMessage = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Attaches a reference file to an existing submission. A null or empty ticket is rejected
        /// without a service call, and all other failures come back in the returned GLReturnCode
        /// rather than as exceptions.
        /// </summary>
        public GLReturnCode UploadReferenceFile(MemoryStream file, string submissionTicket, string documentName)
        {
            GLReturnCode result = new GLReturnCode();

            if (submissionTicket == null || submissionTicket.Equals(""))
            {
                result.Success = false;
                result.errorMessage = "Invalid submission ticket";
                return result;
            }

            try
            {
                SubmissionServiceRef.ResourceInfo resourceInfo = new SubmissionServiceRef.ResourceInfo()
                {
                    name = documentName,
                    size = file.Length
                };

                SubmissionServiceRef.ResourceType type = new SubmissionServiceRef.ResourceType();
                // The resource type value is fixed at 1 for every reference upload.
                type.value = 1;
                resourceInfo.type = type;

                SubmissionServiceRef.base64Binary data = new SubmissionServiceRef.base64Binary();
                data.contentType = documentName;
                data.Value = file.ToArray();

                uploadReferenceRequest request = new uploadReferenceRequest()
                {
                    submissionId = submissionTicket,
                    resourceInfo = resourceInfo,
                    data = data
                };

                string referenceTicket = "";
                using (var client = new WcfServiceClient<SubmissionServiceRef.SubmissionServicePortType>(binding, SUBMISSION_ENDPOINT_ADDRESS, USERNAMETOKEN))
                {
                    client.CallServiceMethod(() =>
                    {
                        referenceTicket = client.Service.uploadReference(request).@return;
                    });
                }

                // docTicket holds the reference ticket string the service returned.
                result.Success = true;
                result.docTicket = referenceTicket;
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.errorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Returns "" when every target is allowed for the source in the project's language
        /// directions, else one message listing each rejected pair. Underscores are compared as
        /// hyphens, so "en_US" matches "en-US".
        /// </summary>
        private string ValidateLanguages(Project proj, string source, string[] targets)
        {
            string retVal = "";
            ProjectLanguageDirection[] directions = proj.projectLanguageDirections;
            ArrayList sourceTargets = new ArrayList();
            // Collects every target locale the project pairs with this source, normalized to
            // hyphens.
            foreach (ProjectLanguageDirection pl in directions)
            {
                if (source.Replace("_","-").Equals(pl.sourceLanguage.locale.Replace("_","-")))
                {
                    sourceTargets.Add(pl.targetLanguage.locale.Replace("_","-"));
                }
            }

            // Example: source "en_US" with directions en-US→fr-FR and targets ["fr_FR","de-DE"].
            // Here fr_FR passes and de-DE fails, giving "Invalid language directions : en_US >
            // de-DE". The message keeps the caller's original spelling.
            foreach (string s in targets)
            {
                if (!sourceTargets.Contains(s.Replace("_","-")))
                {
                    retVal += source + " > " + s + ",";
                }
            }

            // Each failing pair adds a trailing comma, so the last one is trimmed before the
            // prefix is added. An empty targets array yields "".
            if (!retVal.Equals(""))
            {
                char[] comma = { ',' };
                retVal = retVal.TrimEnd(comma);
                retVal = "Invalid language directions : " + retVal;
            }
            return retVal;
        }

        /// <summary>
        /// Checks the submissionConfig profile and mime type against the project's profiles,
        /// throwing on the first missing one. The profile is checked before the mime type.
        /// </summary>
        private void ValidateFileFormat(Project proj, string mime, string fileFormat)
        {
            FileFormatProfile[] profiles = proj.fileFormatProfiles;
            bool found = false, mimefound = false;
            // A null, empty or "Non-Parsable" profile needs no match in the project. With such a
            // profile, a null, empty or "application/octet-stream" mime type (any letter case) is
            // also accepted without a lookup.
            if (submissionConfig.fileFormatProfile == null || submissionConfig.fileFormatProfile.Equals("") || submissionConfig.fileFormatProfile.Equals("Non-Parsable"))
            {
                found = true;
                if (submissionConfig.mimeType == null || submissionConfig.mimeType.Equals("") || submissionConfig.mimeType.ToLower().Equals("application/octet-stream"))
                {
                    mimefound = true;
                }
            }
            // Profile names must match exactly. The mime check is a substring test on the
            // profile's mimeType string: "text/html" is accepted by a profile whose mimeType is
            // "text/html;text/xml".
            foreach (FileFormatProfile ffp in profiles)
            {
                if (ffp.profileName.Equals(submissionConfig.fileFormatProfile))
                {
                    found = true;
                    if (ffp.mimeType.Contains(submissionConfig.mimeType))
                    {
                        mimefound = true;
                    }
                }
            }
            if (!found)
            {
                throw new Exception("Invalid file format profile: " + submissionConfig.fileFormatProfile);
            }
            if (!mimefound)
            {
                throw new Exception("Invalid mimetype: " + submissionConfig.mimeType);
            }
        }

        /// <summary>
        /// Requires a non-null config and a project code that is not blank after trimming. The code
        /// is resolved on the server, and the file format is checked against that project.
        /// </summary>
        private void ValidateSubmissionConfig()
        {
            if (submissionConfig == null)
            {
                throw new Exception("Empty or null submission configuration");
            }

            if (submissionConfig.project == null || submissionConfig.project.Trim().Equals(""))
            {
                throw new Exception("Empty project code");
            }
            
            Project proj=null;
            try
            {
                proj = FindProjectByShortcode(submissionConfig.project);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            ValidateFileFormat(proj, submissionConfig.mimeType, submissionConfig.fileFormatProfile);
            // The current project changes only after every check has passed, so a failed
            // validation leaves the earlier project in place.
            this.project = proj;
        }
    }
}
