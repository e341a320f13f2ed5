using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Model;
using TalbeRio.Connect.RestClient.Operation;
using TalbeRio.Connect.RestClient.Request;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace TalbeRio.Connect.RestClient
{
    /// <summary>
    /// All method which requests any rest API endpoint.
    /// 
    /// <para> Note: This class doesn't handle exceptions of any kind, so it's required to handle any kind of exception returned. </para>
    /// </summary>
    public class GCExchange : GCExchangeBase
    {
        /// <summary>
        /// Holds the normalized config. init rewrites apiUrl and login fills bearerToken, and every
        /// operation is built from this object.
        /// </summary>
        private GCConfig config;
        /// <summary>
        /// Created once in init, after the URL is normalized, using the proxy and connection-check
        /// settings.
        /// </summary>
        private APiUtils api;
        /// <summary>
        /// Overwritten by every call, so it only describes the most recent request made through
        /// this instance. For parameter requests it holds placeholder text instead of JSON.
        /// </summary>
        private string RequestJson;
        /// <summary>
        /// Overwritten by every call. For downloads it holds placeholder text instead of JSON.
        /// </summary>
        private string ResponseJson;

        /// <summary>
        /// Constructor of GCExchange.
        /// </summary>
        /// <param name="config">GCConfig object containing: Language cloud url, Connector API user and password, Connector Key and a User Agent (optional)</param>
        public GCExchange(GCConfig config) 
        {
            // init validates the config, normalizes the URL and contacts the server, so
            // construction throws if credentials or connectivity fail.
            init(config);
        }

        /// <summary>
        /// Returns the config as rewritten by init and login, which may differ from what was passed
        /// in.
        /// </summary>
        public GCConfig getConfig()
        {
            return config;
        }

        /// <summary>
        /// Starts the GCExchange object
        /// </summary>
        /// <param name="conf"></param>
        private void init(GCConfig conf)
        {
            // Checked first because the URL rewriting below reads apiUrl.
            if (string.IsNullOrEmpty(conf.apiUrl))
            {
                throw new ArgumentException("API Url is empty");
            }
            // A bearer token or an API key is enough on its own. Only when both are missing are a
            // username and password required, because login needs them.
            if (String.IsNullOrWhiteSpace(conf.bearerToken) && String.IsNullOrWhiteSpace(conf.apiKey))
            {
                if (String.IsNullOrWhiteSpace(conf.userName))
                {
                    throw new Exception("Username is required");
                }

                if (String.IsNullOrWhiteSpace(conf.password))
                {
                    throw new Exception("Password is required");
                }
            }
            
            config = conf;

            if (config.apiUrl.IndexOf("/v2") > 0)
            {
                config.apiUrl = config.apiUrl.Substring(0, config.apiUrl.IndexOf("/v2"));
            }
            
            // Same cut for "/v3".
            if (config.apiUrl.IndexOf("/v3") > 0)
            {
                config.apiUrl = config.apiUrl.Substring(0, config.apiUrl.IndexOf("/v3"));
            }
            
            int apiIndex = config.apiUrl.IndexOf("/api", config.apiUrl.IndexOf("//") + 2);
            if (apiIndex > 0)
            {
                config.apiUrl = config.apiUrl.Substring(0, apiIndex);
            }
            
            // Cuts "/rest-api" and anything after it.
            if (config.apiUrl.IndexOf("/rest-api") > 0)
            {
                config.apiUrl = config.apiUrl.Substring(0, config.apiUrl.IndexOf("/rest-api"));
            }

            if (!config.apiUrl.EndsWith("/"))
            {
                config.apiUrl = config.apiUrl + "/";
            }

            // Must come after the URL rewriting and before any request is sent, including the
            // login below.
            api = new APiUtils(config.proxyConfigs, config.checkConnectionOnEachRequest);

            // With neither a token nor an API key, the check above guarantees that username and
            // password are present, so login can run.
            if (string.IsNullOrWhiteSpace(conf.bearerToken) && string.IsNullOrWhiteSpace(conf.apiKey))
            {
                login();
            }
            else
            {
                // Serves only as a connection check. The result is discarded, and any exception
                // propagates out of the constructor.
                getConnectors(); /// check connection
            }
        }

        /// <summary>
        /// gets only the body json from the last request.
        /// Note: This method isn't serializable so it's not included on the object itself (like RequestJson and ResponseJson)
        /// </summary>
        /// <returns>string</returns>
        public string getLastRequestJson() => RequestJson;

        /// <summary>
        /// gets all the body json from the last requested json.
        /// Note: This method isn't serializable so it's not included on the object itself (like RequestJson and ResponseJson)
        /// </summary>
        /// <returns>string</returns>
        public string getLastResponseJson() => ResponseJson;

        private void login() 
        {
            // Calls api.doRequest directly rather than this class's doRequest, so a failed login
            // is neither retried nor answered with another login.
            Login.SessionStartResponseData login = (Login.SessionStartResponseData)api.doRequest(new Login(config), out RequestJson, out ResponseJson);
            
            // A response without a session key counts as a failed login.
            if (login.UserSessionKey != null)
            {
                // Later operations read the token from config, so storing it here is what
                // authenticates them.
                config.bearerToken = login.UserSessionKey;
            }
            else
            {
                throw new Exception("JWT Login failed");
            }
        }

        /// <summary>
        /// Sends one operation, choosing the route by operation type. Two failures are handled:
        /// UnauthorizedAccessException triggers one new login, and OverflowException triggers a
        /// retry. forceParameters sends non-GET operations by the parameter route, which the upload
        /// and data store calls use.
        /// </summary>
        private object doRequest(Operation.GCOperation operation, bool forceParameters = false, int retriesCount = 0)
        {
            try
            {
                try
                {
                    // Downloads return raw bytes, not a parsed response, so ResponseJson gets
                    // placeholder text.
                    if (operation is TasksDownload || operation is DownloadDeliverable)
                    {
                        ResponseJson = "Downloaded data";
                        return api.doDownload(operation, out RequestJson);
                    }
                    else if (operation.GetRequestMethod().Equals(RestSharp.Method.Get) || forceParameters)
                    {
                        // The parameter route records no request body, so RequestJson gets
                        // placeholder text.
                        RequestJson = "Parameters operation";
                        return api.doRequestWithParameters(operation, out ResponseJson);
                    }
                    else
                    { 
                        // All other operations send the request object and record both bodies.
                        return api.doRequest(operation, out RequestJson, out ResponseJson);
                    }
                }
                catch (UnauthorizedAccessException e)
                {
                    // A new login needs a username and password. With only a token or API key, the
                    // original error is rethrown.
                    if (String.IsNullOrWhiteSpace(config.userName) || String.IsNullOrWhiteSpace(config.password))
                    {
                        throw e;
                    }

                    // Refreshes config.bearerToken. The operation is then given config again so
                    // the second attempt uses the new token.
                    login();
                    operation.config = config;

                    // Same routing as above. An UnauthorizedAccessException from this second
                    // attempt is not caught again, so each call gets at most one new login.
                    if (operation is TasksDownload || operation is DownloadDeliverable)
                    {
                        ResponseJson = "Downloaded data";
                        return api.doDownload(operation, out RequestJson);
                    }
                    else if (operation.GetRequestMethod().Equals(RestSharp.Method.Get) || forceParameters)
                    {
                        RequestJson = "Parameters operation";
                        return api.doRequestWithParameters(operation, out ResponseJson);
                    } 
                    else
                    {
                        return api.doRequest(operation, out RequestJson, out ResponseJson);
                    }
                }
            } 
            catch (OverflowException ex)
            {
                // Retries on OverflowException up to 4 times after the first attempt: 5 attempts
                // in total, 1 second apart. No other exception type is retried.
                if (retriesCount >= 4)
                {
                    throw ex;
                }

                // Blocks the calling thread for the whole wait.
                System.Threading.Thread.Sleep(1000);
                // The retry reruns the whole method, so it also gets the new-login handling.
                return doRequest(operation, forceParameters, retriesCount + 1);
            }
        }

        /// <summary>
        /// Gets the JWT (JSON Web Token) after login.
        /// 
        /// Required: you must be logged in before invoking this method.
        /// </summary>
        /// <returns>JWT token</returns>
        public string getToken()
        {
            // Returns the cached token without contacting the server. login runs only when no
            // token is cached, and it needs a username and password.
            if (!string.IsNullOrEmpty(config.bearerToken))
            {
                return config.bearerToken;
            }
            login();
            return config.bearerToken;
        }

        /// <summary>
        /// Cancels a job (or a list of jobs - if supported by service)
        /// 
        /// Required: bearer token OR basic authentication (username and password)
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: Empty, 
        /// Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an InvalidOperationException when job does not exist or can not be cancelled in its current state</exception>
        public GCBasicResponse cancelJob(JobRequest request) => (GCBasicResponse)doRequest(new JobsCancel(config, request));
        
        /// <summary>
        /// Cancels a job (or a list of jobs - if supported by service)
        /// 
        /// Required: bearer token OR basic authentication (username and password)
        /// </summary>
        /// <param name="jobId"></param>
        /// <returns>
        /// ResponseData: Empty, 
        /// Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an InvalidOperationException when job does not exist or can not be cancelled in its current state</exception>
        public GCBasicResponse cancelJob(long jobId) => (GCBasicResponse)doRequest(new JobsCancel(config, new JobRequest(jobId)));

        /// <summary>
        /// Cancels a task
        /// 
        /// Required: bearer token OR basic authentication (username and password)
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: Empty, 
        /// Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an InvalidOperationException when task does not exist or can not be cancelled in its current state</exception>
        public MessageResponse cancelTask(TaskRequest request) => (MessageResponse)doRequest(new TasksCancel(config, request));

        /// <summary>
        /// Cancels a submission
        /// 
        /// Required: bearer token OR basic authentication (username and password)
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: Empty, 
        /// Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an InvalidOperationException when task does not exist or can not be cancelled in its current state</exception>
        public GCBasicResponse cancelSubmission(SubmissionRequest request) => (GCBasicResponse)doRequest(new SubmissionsCancel(config, request));

        /// <summary>
        /// Cancels a submission
        /// 
        /// Required: bearer token OR basic authentication (username and password)
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: Empty, 
        /// Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an InvalidOperationException when task does not exist or can not be cancelled in its current state</exception>
        public GCBasicResponse cancelSubmission(long submissionId) => (GCBasicResponse)doRequest(new SubmissionsCancel(config, new SubmissionRequest(submissionId)));

        /// <summary>
        /// Obtains basic configuration for a connector. 
        /// 
        /// Provides supported locales and native Java object types. Native types may help with object serialization. 
        /// The Locale class and underlying lanuage support additonal operations available in most modern languages.
        /// Note: Per-Connector configurations are well suited for upgrades and may include, e.g. a list of supported 
        /// file types, which may change over time. Alternatively, parameters used to create Connector instantiation 
        /// may be well suited for values that would not change over the lifetime of a Connector implementation.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <returns>
        /// ResponseData: 
        ///     FileTypes: A list of supported file types named with the standard file type extension, 
        ///     SupportedLocales: a list containing the language name, 
        ///     country code, and region code, 
        ///     defaultResourceBundle: various general use keys, 
        ///     Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public List<Connector> getConnectors() => ((Connectors.ConectorsResponse)doRequest(new Connectors(config))).Connectors;

        /// <summary>
        /// Obtains basic configuration for a connector. 
        /// 
        /// Provides supported locales and native Java object types. Native types may help with object serialization. 
        /// The Locale class and underlying lanuage support additonal operations available in most modern languages.
        /// Note: Per-Connector configurations are well suited for upgrades and may include, e.g. a list of supported 
        /// file types, which may change over time. Alternatively, parameters used to create Connector instantiation 
        /// may be well suited for values that would not change over the lifetime of a Connector implementation.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <returns>
        /// ResponseData: 
        ///     FileTypes: A list of supported file types named with the standard file type extension, 
        ///     SupportedLocales: a list containing the language name, 
        ///     country code, and region code, 
        ///     defaultResourceBundle: various general use keys, 
        ///     Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public ConnectorsConfig.ConnectorsConfigResponseData getConnectorConfig() => ((ConnectorsConfig.ConnectorsConfigResponse)doRequest(new ConnectorsConfig(config))).ResponseData;

        /// <summary>
        /// Obtains a list of supported file types
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <returns>A list of supported file types named with the standard file type extension</returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public List<string> getFileTypes() => getConnectorConfig().FileTypes;

        /// <summary>
        /// Obtains a list of supported locales
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <returns>A list containing the language name, country code, and region code</returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public List<LocaleConfig> getLocaleConfig() => getConnectorConfig().SupportedLocales;

        /// <summary>
        /// Obtains a list of supported xslt contexts
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <returns>A list containing the xslt contextx supported by the connector</returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public List<string> getXsltContextConfig() => ((ContextConfig.ContextConfigResponse)doRequest(new ContextConfig(config))).ResponseData.xsltConfigs;

        /// <summary>
        /// Uploads the necessary context required in content definitions.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <remarks>
        /// Supported file types: .xliff, .tmx, .tbx, .txt
        /// </remarks>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     contextUrl: containig the URL linking to the file context that was uploaded.,
        ///     Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public string uploadContext(UploadFileContextRequest request) => ((Operation.Context.ContextResponse)doRequest(new Operation.Context(config, request), true)).ResponseData.contextUrl;
        
        /// <summary>
        /// Uploads the necessary context required in content definitions.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <remarks>
        /// Supported file types: .xliff, .tmx, .tbx, .txt
        /// </remarks>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     referenceId: containig the Content Reference identifier associated with the uploaded reference content.  This identifier can then be used in the submit content request.,
        ///     Messages: A list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public string uploadContentReference(UploadContentReferenceRequest request) => ((ContentReference.ContentReferenceResponse)doRequest(new ContentReference(config, request), true)).ResponseData.referenceId;

        /// <summary>
        /// Uploads a content payload, but expects the file data to be embedded within the request instead of it being a URL to the source content. 
        /// The content should be base64 encoded. (Not for be confused with MIME base64 encoding, in many languages depending on the library all 
        /// Base64 encoding schemes may be lumped into MIME Base64.)
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <remarks>
        /// Supported file types: .xliff, .tmx, .tbx, .txt
        /// </remarks>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     contentId: The content Id of the uploaded file
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public ContentData.ContentDataResponseData uploadContent(UploadContentRequest request) => ((ContentData.ContentDataResponse)doRequest(new ContentData(config, request), true)).ResponseData;
        
        /// <summary>
        /// Uploads a content payload, but expects the file data to be embedded within the request instead of it being a URL to the source content. 
        /// The content should be base64 encoded. (Not for be confused with MIME base64 encoding, in many languages depending on the library all 
        /// Base64 encoding schemes may be lumped into MIME Base64.)
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <remarks>
        /// Supported file types: .xliff, .tmx, .tbx, .txt
        /// </remarks>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     contentId: The content Id of the uploaded file
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public ContentFile.ContentFileResponseData uploadFile(UploadContentFileRequest request) => ((ContentFile.ContentFileResponse)doRequest(new ContentFile(config, request), true)).ResponseData;
        
        /// <summary>
        /// Retrieves a list of available content. Contents are identified by a unique content Id and made available to the Connector by their 
        /// service. Content may have been deposited by the service itself, a Local LIon instance or other system communicating directly with the service.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     NextOffset: indicates whether there are more results. To request the next group of results, pass this value in the offset query parameter in the next request.
        ///     TotalResults: The total number of results.
        ///     ResultCount: The number of results in this response.
        ///     ResultOffset: The current offset in overall result set.
        ///     Results: List containing the Summary info returned by the search
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public Content.ContentResponseData getContents(Content.ContentRequest request = null) => ((Content.ContentResponse)doRequest(new Content(config, request))).ResponseData;

        /// <summary>
        /// Searches for jobs accessible to the Connector. The primary identifier of a job is the jobUid. The job may have been created directly by 
        /// the user or directly by the Connector through the use of the Submissions interface.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     NextOffset: indicates whether there are more results. To request the next group of results, pass this value in the offset query parameter in the next request.
        ///     TotalResults: The total number of results.
        ///     ResultCount: The number of results in this response.
        ///     ResultOffset: The current offset in overall result set.
        ///     Results: List containing the Summary info returned by the search
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public Operation.Jobs.JobsResponseData searchJobs(JobSearchRequest request) => ((Jobs.JobsResponse)doRequest(new Jobs(config, request))).ResponseData;

        /// <summary>
        /// Returns a list of all tasks associated with a Job. For Jobs created through a connector, these will be the tasks that were created 
        /// through the API. Results are currently sorted by the status of the task, making it easy to scan for active translation tasks.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     NextOffset: indicates whether there are more results. To request the next group of results, pass this value in the offset query parameter in the next request.
        ///     TotalResults: The total number of results.
        ///     ResultCount: The number of results in this response.
        ///     ResultOffset: The current offset in overall result set.
        ///     Results: List containing the Summary info returned by the search
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public JobsTasks.JobsTasksResponseData getJobTasks(Operation.JobsTasks.JobsTasksRequest request) => ((JobsTasks.JobsTasksResponse)doRequest(new JobsTasks(config, request))).ResponseData;

        /// <summary>
        /// Obtains general information about the current overall status of the job, which is a Hub job.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: job percent complete, status, job link, job Uid
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public GCState getJobStatus(JobRequest request = null) => ((JobsStatus.JobsStatusResponse)doRequest(new JobsStatus(config, request))).ResponseData;
        
        /// <summary>
        /// Obtains general information about the current overall status of the job, which is a Hub job.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: job percent complete, status, job link, job Uid
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public GCState getJobStatus(long jobId) => ((JobsStatus.JobsStatusResponse)doRequest(new JobsStatus(config, jobId))).ResponseData;

        /// <summary>
        /// obtains a breakdown of total (unit) counts for a job. These are typically words but not necessarily, depending on the type of file translated 
        /// (such as audio or binary files). Wordcounts are organized by language (language pair, format or codeset) and task complete event. This is equivalent 
        /// to the workflow step, but calculated separately in a more dynamic manner.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: List containing each task step summary and his record (count)
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public List<WordcountSummary> getJobWordcount(JobRequest request = null) => ((JobsWordcount.JobsWordcountResponse)doRequest(new JobsWordcount(config, request))).ResponseData;

        /// <summary>
        /// obtains a breakdown of total (unit) counts for a job. These are typically words but not necessarily, depending on the type of file translated 
        /// (such as audio or binary files). Wordcounts are organized by language (language pair, format or codeset) and task complete event. This is equivalent 
        /// to the workflow step, but calculated separately in a more dynamic manner.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: List containing each task step summary and his record (count)
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public List<WordcountSummary> getJobWordcount(long jobId) => ((JobsWordcount.JobsWordcountResponse)doRequest(new JobsWordcount(config, jobId))).ResponseData;

        /// <summary>
        /// Lists submissions.
        /// 
        /// Note: if no query parameters are passed the response will include all submissions for this connector
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: List containing all the Submissions Ids found
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public Operation.Submissions.SubmissionsResponseData searchSubmissions(SubmissionSearchRequest request) => ((Submissions.SubmissionsResponse)doRequest(new Submissions(config, request))).ResponseData;

        /// <summary>
        /// List all Jobs for a given submission.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: List containing all the Job Ids found
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public Operation.SubmissionsJobs.SubmissionsJobsResponseData getSubmissionJobs(Operation.SubmissionsJobs.SubmissionsJobsRequest request) => ((SubmissionsJobs.SubmissionsJobsResponse)doRequest(new SubmissionsJobs(config, request))).ResponseData;

        /// <summary>
        /// List all Tasks for a given submission.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: List containing all the Task Ids found
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public Operation.SubmissionsTasks.SubmissionsTasksResponseData getSubmissionTasks(Operation.SubmissionsTasks.SubmissionsTasksRequest request) => ((SubmissionsTasks.SubmissionsTasksResponse)doRequest(new SubmissionsTasks(config, request))).ResponseData;

        /// <summary>
        /// Obtains general information about the current overall status of a submission processed on the Connector side, typically before 
        /// creating a job on Language Cloud.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: submission percent complete, status, submission link, job Uid
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public GCState getSubmissionStatus(SubmissionRequest request = null) => ((SubmissionsStatus.SubmissionsStatusResponse)doRequest(new SubmissionsStatus(config, request))).ResponseData;

        /// <summary>
        /// Obtains general information about the current overall status of a submission processed on the Connector side, typically before 
        /// creating a job on Language Cloud.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: submission percent complete, status, submission link, job Uid
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public GCState getSubmissionStatus(long submissionId) => ((SubmissionsStatus.SubmissionsStatusResponse)doRequest(new SubmissionsStatus(config, submissionId))).ResponseData;

        /// <summary>
        /// Sets a Task as error if an internal connector error occurs that would prevent a translation successfully completing. 
        /// A task left open may cause a job to become stuck with no progress. This method informs the Blackbird hub of the issue, 
        /// so it can close out the translation task.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: Empty,
        /// Messages: a list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an InvalidOperationException when task does not exist or the task state is invalid (eg: cancelled)</exception>
        public GCBasicResponse setTaskError(TaskErrorRequest request) => (GCBasicResponse)doRequest(new TasksError(config, request));

        /// <summary>
        /// Sends an XML submission to be processed and uploaded to the Language Cloud. The submission object consists of content references and 
        /// language matches to files which the Connector can access. Submission XML allows for users and tools to specify fine tuned translation, 
        /// plus workflow and notification requirements, which would not be available through the Language Cloud web user interface normally.
        /// 
        /// The Connector will return back a submission Uid, a global identifier for the submission which the API user can use to track back jobs and tasks 
        /// respectively to the file submitted here and the Connector will also provide this identifier to the Hub. This facilitates tracking errors and 
        /// reporting back to the service, particularly when a job is created.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: Empty,
        /// Messages: a list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an BadRequestException when one or more fields contained invalid data</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public ContentSubmit.SubmissionsSubmitResponseData submitContent(ContentSubmit.SubmissionsSubmitRequest request) => ((ContentSubmit.SubmissionsSubmitResponse)doRequest(new ContentSubmit(config, request))).ResponseData;

        /// <summary>
        /// obtains a breakdown of total (unit) counts for a submission. These are typically words but not necessarily, depending on the type of file 
        /// translated (such as audio or binary files). Wordcounts are organized by language (language pair, format or codeset), component type and file.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: List containing each task step summary and his record (count),
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public List<Wordcount> getSubmissionWordcount(SubmissionRequest request = null) => ((SubmissionsWordcount.SubmissionsWordcountResponse)doRequest(new SubmissionsWordcount(config, request))).ResponseData.wordcounts;

        /// <summary>
        /// Confirms that a task has been received and properly stored by the connector.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: whether the task was confirmed to be downloaded or not (could be `false` if it had already been confirmed before),
        /// Messages: a list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public bool confirmTaskDelivery(TaskRequest request) => ((TasksConfirm.TasksConfirmResponse)doRequest(new TasksConfirm(config, request))).ResponseData.isSuccess;

        /// <summary>
        /// Confirms that a task has been received and properly stored by the connector.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: Empty,
        /// Messages: a list of messages
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public MessageResponse confirmTaskCancellation(TaskRequest request) => (MessageResponse)doRequest(new TasksConfirmCancellation(config, request));

        /// <summary>
        /// Downloads an existing task. Most commonly, this will be the translated Blackbird Native Format (BNF) file, which is a hub format that 
        /// originates from the connector. The connector then translates from the submission format to the BNF. The BNF, when sent back tothe connector, 
        /// then needs to be converted back to the target formats, being done with the help of a converter class.
        /// 
        /// RestSharp: you may use this response as a byte array and pass to the converter class 
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// A byte array of the file downloaded
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public byte[] taskDownload(TaskRequest request) => (byte[])doRequest(new TasksDownload(config, request));

        /// <summary>
        /// Searches user or internal tasks that are accessible to the Connector. Jobs may have been directly created by a user person through 
        /// Language Cloud's web interface, or through the Connector's Submissions interface. This interface supports query parameters which can 
        /// help find the most applicable tasks for the Connector. This API is geared towards non-web browser type interfaces, including Connector 
        /// development and unit tests.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: 
        ///     NextOffset: indicates whether there are more results. To request the next group of results, pass this value in the offset query parameter in the next request.
        ///     TotalResults: The total number of results.
        ///     ResultCount: The number of results in this response.
        ///     ResultOffset: The current offset in overall result set.
        ///     Results: List containing the Summary info returned by the search
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        /// <exception cref="">Throws an NotFoundException when no elements are found for search query</exception>
        public Operation.Tasks.TasksSearchResponseData searchTasks(TaskSearchRequest request) => ((Operation.Tasks.TasksSearchResponse)doRequest(new Operation.Tasks(config, request))).ResponseData;

        /// <summary>
        /// Downloads the deliverables from a completed or in progress submission, in various formats.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// A byte array of the file downloaded
        /// </returns>
        /// <exception cref="">Throws an AuthenticationException when authentication fails</exception>
        /// <exception cref="">Throws an PermissionDeniedException when authorization fails</exception>
        /// <exception cref="">Throws an ForbiddenException when call not allowed for connector</exception>
        public byte[] downloadDeliverable(SubmissionRequest request) => (byte[])doRequest(new DownloadDeliverable(config, request));

        /// <summary>
        /// Retrieves the value for a specific key stored in the Device or Server DataStore.
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <typeparam name="T">Type of the return value.</typeparam>
        /// <param name="key">Key which is related to the stored value which will be retrieved.</param>
        /// <returns>
        /// ResponseData: The value stored as type T.
        /// If the value is not found, or the key is invalid. null.
        /// </returns>
        public T getDataStoreEntry<T>(string key)
        {
            // forceParameters sends this by the parameter route.
            var ret = ((DataStoreGetEntry<T>.ConnectorsDataStoreGetEntryResponse)doRequest(new DataStoreGetEntry<T>(config, key), true));
            
            // A missing level anywhere in the response yields default(T), the same result as a key
            // that is not found.
            if (ret != null && ret.ResponseData != null && ret.ResponseData.datastore != null && ret.ResponseData.datastore.Count > 0)
            {
                var keys = ret.ResponseData.datastore;
                foreach (DataStoreGetEntry<T>.DataStoreGetEntryKey dsKey in keys)
                {
                    // The first datastore entry that contains the key wins; later entries are not
                    // examined.
                    if (dsKey.keyValues != null && dsKey.keyValues.ContainsKey(key))
                    {
                        if (typeof(T) == typeof(string))
                        {
                            JToken.Parse(dsKey.keyValues[key].ToString()); // Fail Fast
                        }
                        // The value passes through its string form and JToken.Parse, so it must be
                        // valid JSON text. Otherwise JsonReaderException is thrown instead of
                        // default(T) being returned.
                        return JToken.Parse(dsKey.keyValues[key].ToString()).ToObject<T>();
                    }
                }
            }

            // For value types default(T) is 0 or false, so a missing key cannot be told apart from
            // a stored zero.
            return default(T);
        }

        /// <summary>
        /// Retrieves the full Datastore from Connect and the full server persisted data for a given Service or Connector.
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <returns>
        /// ResponseData: Json representing the full Datastore
        /// If the Datastore is empty, null.
        /// </returns>
        public string getDataStoreJson()
        {
            var ret = (DataStoreGet.ConnectorsDataStoreGetResponse)doRequest(new DataStoreGet(config));
            // Null when the response or its data is missing.
            return ret != null && ret.ResponseData != null ? ret.ResponseData.Datastore : null;
        }

        /// <summary>
        /// Adds or updates an entry in the Datastore. If an entry already exists for the given key, the entry will be altered, otherwise, a new 
        /// entry will be created.
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="json">Json value to be set into the datastore (minimum size should be 2 bytes - "{}"). Max individual value size = 128 KB</param>
        /// <returns>
        /// ResponseData: Empty,
        /// Messages: A list of message
        /// </returns>
        public MessageResponse updateDataStore(string json) => (MessageResponse)doRequest(new DataStorePost(config, json));

        /// <summary>
        /// retrieves all the entries keys in the Datastore for a given Service or Connector.
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <returns>
        /// ResponseData: A list containing all the entries keys.
        /// </returns>
        public List<string> getDataStoreKeys()
        {
            DataStoreKeys.DataStoreKeysResponse ret = (DataStoreKeys.DataStoreKeysResponse)doRequest(new DataStoreKeys(config));
            // Null when the response or its data is missing.
            return ret != null && ret.responseData != null ? ret.responseData.Keys : null;
        }

        /// <summary>
        /// Deletes entries associated with the given keys from the Datastore. If an entry does not exist for a given key, the entry will be 
        /// ignored.
        /// 
        /// WARNING: This will delete the entry forever! Make sure to double check the key before deleting it!
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="keys">List with the keys which the entries to be deleted are related</param>
        /// <returns>
        /// ResponseData: Empty,
        /// Messages: A list of message
        /// </returns>
        public MessageResponse deleteDataStoreKeys(List<string> keys) => (MessageResponse)doRequest(new DataStoreDelete(config, keys));

        /// <summary>
        /// Adds or updates an entry in the Datastore. If an entry already exists for the given key, the entry will be altered, otherwise, a new 
        /// entry will be created.
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="key">Key of the entry which will be entered or updated</param>
        /// <param name="data">
        /// Object of any kind of value to be passed into the datastore ({ "key": [...], "value": {.......} })
        /// Max individual value size = 128 KB
        /// </param>
        /// <returns>
        /// ResponseData: Empty,
        /// Messages: A list of message
        /// </returns>
        public MessageResponse addOrUpdateDataStore(string key, object data) => (MessageResponse)doRequest(new DataStorePut(config, new DataStoreEntry(key, data)));

        /// <summary>
        /// Logs messages for a specific Connector. The response to this interface informs the caller of any entries that Connect failed to log.
        /// The units for timestamps are in milliseconds from the epoch(UTC) [1970,1,1]
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="logEntries">Objects containing the log entry</param>
        /// <returns>
        /// ResponseData: A list which contains all the failed entries.
        /// Messages: A list of message
        /// </returns>
        public MessageResponse addLog(List<LogEntry> logEntries) => (MessageResponse)doRequest(new ConnectorsLog(config, logEntries));

        /// <summary>
        /// The notify interface gives users the ability to POST into the Language Cloud, which allows users to either retrigger their own 
        /// projects(Webhooks Projects), and/or trigger manual run projects(Manual Run Projects).
        /// 
        /// Required: token OR JWT or ApiKey in header
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request">Request model which contains all the parameters as text</param>
        /// <returns>
        /// ResponseData: Response message, relating the outcome of the notify request
        /// Messages: A list of message
        /// </returns>
        public MessageResponse notify(NotifyRequest request) => (MessageResponse)doRequest(new Notify(config, request));

        /// <summary>
        /// The Check History interface returns a connectors’ content history’ that was uploaded to support Translation Memory Leverage(TM Leverage).
        /// 
        /// This interface should be used to fetch what content history is related to content ids that were uploaded for a given connector.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: A list containing objects with the response parameters.
        /// </returns>
        public List<ContentHistory> checkHistory(CheckHistoryRequest request) => ((CheckHistory.CheckHistoryResponse)doRequest(new CheckHistory(config, request))).ResponseData?.ContentHistory;

        /// <summary>
        /// The Update Submission Attributes interface allows connectors to add or update submission attributes, which are an optional key/value 
        /// LQA function in the web service.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request">request including all parameters</param>
        /// <returns>
        /// ResponseData: Empty
        /// Messages: A list of messages
        /// </returns>
        public MessageResponse updateSubmissionAttributes(UpdateSubmissionAttributeRequest request) => (MessageResponse)doRequest(new UpdateSubmissionAttributes(config, request));

        /// <summary>
        /// The Update Submission Attributes interface allows connectors to add or update submission attributes, which are an optional key/value 
        /// LQA function in the web service.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="submissionId">Submission identification value</param>
        /// <param name="attributes">Dictionary containing all the submission attributes</param>
        /// <returns>
        /// ResponseData: Empty
        /// Messages: A list of messages
        /// </returns>
        public MessageResponse updateSubmissionAttributes(long submissionId, Dictionary<string, object> attributes) => (MessageResponse)doRequest(new UpdateSubmissionAttributes(config, new UpdateSubmissionAttributeRequest(submissionId, attributes)));

        /// <summary>
        /// The Update Task Metadata customer endpiont is used to add additional information to tasks. This information is available to end users so 
        /// they understand the work being performed through the Connect Manager web application. Examples of fields which may be stored in task 
        /// metadata includes the line count of data translated, the word count totals and other information specific to the connector.
        /// 
        /// The API accepts a single or array of up to 50 tasks per request. 
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns>
        /// ResponseData: List of failed tasks containing their ids and reasons.
        /// </returns>
        public List<FailedTask> updateTaskMetadata(UpdateTasksMetadataRequest request)
        {
            UpdateTasksMetadata.UpdateTasksMetadataResponse ret = (UpdateTasksMetadata.UpdateTasksMetadataResponse)doRequest(new UpdateTasksMetadata(config, request));
            // A missing ResponseData gives an empty list, so callers can iterate without a null
            // check. A null FailedTasks inside ResponseData is still returned as is.
            return ret.ResponseData != null ? ret.ResponseData.FailedTasks : new List<FailedTask>();
        }

        /// <summary>
        /// A customer endpoint allowing customer connectors to signal to Connect that a submission they created programmatically has been finished 
        /// creating.
        /// 
        /// This end point allows connectors to set, via connect and its API, a completion state for the connector, with options such as 
        /// “completed” or “failed”. If a job is created through connect and is still in progress, connect will refuse the request, but a connector 
        /// application can use this end point to set the aforementioned completion state.This works in conjunction with other customer endpoints. 
        /// This endpoint is not meant to be used alone, as by itself it will simply mark submission that was created with no linked startedtime as 
        /// completed. It must be used in conjunction with the submission creation endpoint passing the flags for external creation and a flag 
        /// isComplete as false during submission creation, and then this endpoint POSTED to as a notification by the customer endpoint to connect 
        /// once the submission is completed.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public MessageResponse submissionCreated(SubmissionCreatedRequest request) => (MessageResponse)doRequest(new SubmissionCreated(config, request));

        /// <summary>
        /// Uploads a task to a submission as a chained dependant job or as a chained initial job, as done by most connectors.
        /// 
        /// Required: bearer token OR basic authentication (username and password) 
        /// 
        /// Required: connectorKey set in configuration 
        /// 
        /// Optional: org, orgId
        /// </summary>
        /// <param name="request">file task, the file in a array of byte</param>
        /// <returns>
        /// ResponseData: Empty
        /// Messages: A list of messages
        /// </returns>
        public MessageResponse taskUpload(TaskRequest request) => (MessageResponse)doRequest(new TaskUpload(config, request));

        /// <summary>
        /// Sets connector key
        /// </summary>
        /// <param name="connectorKey"></param>
        public void setConnectorId(string connectorKey) 
        {
            // Whitespace-only keys are rejected as well. Operations built after this call use the
            // new key, but ContentSubmit only takes the config key when its request has none.
            if (!String.IsNullOrWhiteSpace(connectorKey))
            {
                config.connectorKey = connectorKey;
            } else
            {
                throw new ArgumentNullException("ConnectorKey is null or empty: [" + connectorKey + "]");
            }
        }
    }
}
